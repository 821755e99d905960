/*
 * Three tavern scenery parts: Body is 0, Head 1, Bkg 2.
 */
namespace VelroNor
{
	public enum TavernScenery
	{
		Body,
		Head,
		Bkg
	}
}
