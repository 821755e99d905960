/*
 * Holds a snapshot of the current player's progress copied from TraderManager.Instance. The fields
 * change only when Update is called, so readers such as StatsPopup see the values from the last
 * Update.
 */
using Trader;

namespace VelroNor
{
	public class GameStatistics
	{
		public int Cash;
		public int Day;
		public int FinishedQuests;
		public int TotalQuests;
		public int Maps;
		public int People;
		public int Carts;
		public int AmountOfDiamonds;
		public int Points;
	
		public GameStatistics () { }

		public void Update()
		{
			Cash = TraderManager.Instance.CurrentPlayer.Cash;
			Day = TraderManager.Instance.CurrentPlayer.Day;
			FinishedQuests = TraderManager.Instance.FinishedQuests;
			TotalQuests = TraderManager.Instance.TotalQuests;
			Maps = TraderManager.Instance.CurrentPlayer.Maps;
			People = TraderManager.Instance.CurrentPlayer.People;
			Carts = TraderManager.Instance.CurrentPlayer.Carts;
			AmountOfDiamonds = TraderManager.Instance.CurrentPlayer.AmountOfDiamonds;
			Points = TraderManager.Instance.TotalPoints;
		}
	}
}
