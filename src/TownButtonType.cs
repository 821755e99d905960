/*
 * Four town button kinds, Map through Options, numbered 0 to 3.
 */
namespace VelroNor
{
	public enum TownButtonType
	{
		Map,
		Search,
		QuestLog,
		Options
	}
}
