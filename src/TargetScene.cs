/*
 * Two scene targets: Game is 0 and Menu is 1.
 */
namespace VelroNor
{
	public enum TargetScene
	{
		Game,
		Menu
	}
}
