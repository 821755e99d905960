/*
 * Four tavern button kinds, Back through HireMan, numbered 0 to 3.
 */
namespace VelroNor
{
	public enum TavernButtonType
	{
		Back,
		BuyBeer,
		FireMan,
		HireMan
	}
}
