/*
 * Three Tilebar sprite slots: Date is 0, Name 1, Cash 2.
 */
namespace VelroNor
{
	public enum TilebarSprite
	{
		Date,
		Name,
		Cash
	}

}
