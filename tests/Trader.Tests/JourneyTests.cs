using System;
using System.Collections.Generic;
using VelroNor;
using Xunit;

namespace Trader.Tests
{
	/// <summary>
	/// A Random whose draws are scripted: the given samples first, then the fallback for ever.
	/// Next(n) is then (int)(sample × n), so 0.0 is the lowest outcome of every draw and 0.99 the
	/// highest.
	/// </summary>
	internal class ScriptedRandom : Random
	{
		private readonly Queue<double> samples;
		private readonly double fallback;

		public ScriptedRandom(double fallback, params double[] first)
		{
			this.fallback = fallback;
			samples = new Queue<double>(first);
		}

		protected override double Sample()
		{
			return samples.Count > 0 ? samples.Dequeue() : fallback;
		}
	}

	public class JourneyTests
	{
		private TraderManager tm;
		private List<int> deltas = new List<int>();

		public JourneyTests()
		{
			tm = NewGame();
			tm.CurrentPlayer.CashChanged += delegate(int cash, int delta) { deltas.Add(delta); };
		}

		/// <summary>
		/// A new game in Valdor (0) with the real texts: 500 gold, one man, one cart.
		/// </summary>
		internal static TraderManager NewGame()
		{
			PlayerPrefs.Load();
			new Localization();
			TraderManager.ReleaseInstance();
			TraderManager.Instance.StartNewGame(0);
			return TraderManager.Instance;
		}

		[Fact]
		public void Travel_PaysLivesEachDayAndArrives()
		{
			// Valdor to Brenna (1): by land, 2 days, toll 5 + 2 days × (one man 2 + one cart 1).
			tm.random = new ScriptedRandom(0.99);		// no event
			tm.dug = true;
			tm.SetBeerManDrunk(0);
			BeerMan patron = tm.GetBeerman(0);
			int[,,] before = (int[,,])tm.prices.Clone();
			PlayerPrefs.achievements[2] = 0;

			Assert.False(tm.CanTravelTo(2));			// no road to Saltmere
			Assert.True(tm.CanTravelTo(1));
			Assert.Equal("The journey to Brenna takes 2 days and costs 11 gold. Do you want to go?", tm.GetTravelCostString(1));
			TravelEvent evt = tm.TravelTo(1);

			Assert.Equal(TravelMessage.OK, evt.msgType);
			Assert.Equal(EventType.LandEvent, evt.evtType);
			Assert.Equal("You reach Brenna after 2 days on the road.", evt.text);
			Assert.Equal(new int[] { -11 }, deltas.ToArray());
			Assert.Equal(new int[] { 489, 3, 1 }, new int[] { tm.CurrentPlayer.Cash, tm.CurrentPlayer.Day, tm.CurrentPlace.ID });
			Assert.False(tm.dug);
			Assert.False(tm.IsBeerManDrunk(0));
			Assert.NotSame(patron, tm.GetBeerman(0));

			// The world lived the same two days.
			int[,,] after = tm.prices;
			tm.prices = before;
			tm.AdvanceDay();
			tm.AdvanceDay();
			Assert.Equal(tm.prices, after);

			// The first trip's achievement is finished and written to the prefs file.
			PlayerPrefs.achievements[2] = 0;
			PlayerPrefs.Load();
			Assert.True(PlayerPrefs.IsAchievementFinished(2));
		}

		[Fact]
		public void Travel_BeyondTheCash_IsRefusedAndChangesNothing()
		{
			tm.player.ChangeCash(-490);					// 10 left; Brenna costs 11
			deltas.Clear();
			BeerMan patron = tm.GetBeerman(0);

			Assert.False(tm.CanTravelTo(1));
			TravelEvent evt = tm.TravelTo(1);

			Assert.Equal(TravelMessage.NotEnoughCash, evt.msgType);
			Assert.Equal(EventType.NoEvent, evt.evtType);
			Assert.Equal("The journey costs 11 gold. You cannot afford it.", evt.text);
			Assert.Equal(new int[] { 10, 1, 0 }, new int[] { tm.CurrentPlayer.Cash, tm.CurrentPlayer.Day, tm.CurrentPlace.ID });
			Assert.Empty(deltas);
			Assert.Same(patron, tm.GetBeerman(0));
		}

		[Fact]
		public void Travel_EventsTakeTheirShareOfTheRoutesKind_OneWithNothingToTakeDoesNotHappen()
		{
			// Saltmere (2) to Marisport (5) by sea: 5 days, 40 + 5 × 3 = 55. The first sea event is
			// the kraken: half the largest stack.
			tm.currentPlaceId = 2;
			tm.player.AddGoods(Goods.Spices, 10, 100);
			tm.player.AddGoods(Goods.Food, 4, 5);
			tm.random = new ScriptedRandom(0.5, 0.0, 0.0);
			TravelEvent evt = tm.TravelTo(5);

			Assert.Equal(TravelMessage.KrakenEvent, evt.msgType);
			Assert.Equal(EventType.SeaEvent, evt.evtType);
			Assert.Equal("A kraken attacked the ship and dragged 5 Spices into the deep.\nYou reach Marisport after 5 days.", evt.text);
			Assert.Equal(new int[] { 5, 4 }, new int[] { tm.player.GetQuantityOf(Goods.Spices), tm.player.GetQuantityOf(Goods.Food) });

			// The last sea event, a fever, finds only the one man it may not take.
			tm.random = new ScriptedRandom(0.5, 0.0, 0.99);
			evt = tm.TravelTo(2);
			Assert.Equal(TravelMessage.OK, evt.msgType);
			Assert.Equal(1, tm.player.People);

			// On the bridge to Brenna (15 + 2 × 3) the fourth event of land and bridge: a wet road,
			// one more day.
			tm.random = new ScriptedRandom(0.5, 0.0, 0.5);
			evt = tm.TravelTo(1);
			Assert.Equal(TravelMessage.WetRoadEvent, evt.msgType);
			Assert.Equal(EventType.LandEvent, evt.evtType);
			Assert.Equal(new int[] { -55, -55, -21 }, deltas.ToArray());
			Assert.Equal(1 + 5 + 5 + 3, tm.player.Day);
		}

		[Fact]
		public void GameOver_WhenNothingHereCanPayTheCheapestRoute_WonAtTheWinAmount()
		{
			// The cheapest way on from Valdor is Brenna: 11 with one man and one cart.
			tm.prices[0, (int)Goods.Food, (int)PricesArray.Price] = 5;		// sells for 4
			tm.player.AddGoods(Goods.Food, 1, 5);
			tm.player.ChangeCash(-494);
			Assert.True(tm.IsGameOver);						// 6 + 4
			tm.player.ChangeCash(1);
			tm.player.People = 3;
			Assert.False(tm.IsGameOver);					// 7 + 4, once two men are sacked

			// Brenna has no exchange to sell the second cart at, and each cart keeps its man: 2 < 17.
			tm.player.RemoveGoods(Goods.Food, 1);
			tm.player.ChangeCash(2 - tm.player.Cash);
			tm.player.People = tm.player.Carts = 2;
			tm.currentPlaceId = 1;
			Assert.True(tm.IsGameOver);
			tm.currentPlaceId = 0;
			Assert.False(tm.IsGameOver);					// 2 + 100 for a cart at Valdor's exchange

			// Greyrock Mine has no tavern to dismiss 15 of 16 men at: 69 < 10 + 3 × (2 × 16 + 1).
			tm.player.ChangeCash(69 - tm.player.Cash);
			tm.player.People = 16;
			tm.player.Carts = 1;
			tm.currentPlaceId = 6;
			Assert.True(tm.IsGameOver);
			tm.currentPlaceId = 3;
			Assert.False(tm.IsGameOver);					// Karvik's tavern: 5 + 2 × 3 to Olden

			PlayerPrefs.achievements[15] = 0;
			Assert.False(tm.HaveWon);
			tm.player.ChangeCash(TraderGlobals.WIN_AMOUNT - tm.player.ValueOfCashAndBag);
			Assert.True(tm.HaveWon);
			Assert.False(tm.IsGameOver);
			Assert.True(PlayerPrefs.IsAchievementFinished(15));
			Assert.Equal(TraderGlobals.WIN_AMOUNT, tm.GetWinCashAmount());
		}

		[Fact]
		public void TitleRise_IsReportedOnce_AFallSilently()
		{
			Assert.False(tm.HasPlayerLevelChanged());
			tm.player.ChangeCash(4500);					// 5000: Registered trader
			Assert.True(tm.HasPlayerLevelChanged());
			Assert.Equal("Registered trader", tm.PlayerLevelName);
			Assert.False(tm.HasPlayerLevelChanged());
			tm.player.ChangeCash(-4000);				// Hawker
			Assert.False(tm.HasPlayerLevelChanged());
			tm.player.ChangeCash(4000);
			Assert.True(tm.HasPlayerLevelChanged());
		}

		[Fact]
		public void SaveAndLoad_KeepTutorialsQuestsTheAnnouncedTitleTheDigAndThePlacesSeen()
		{
			tm.SetTutorialFinished(Tutorials.CantorStart);
			tm.SetTutorialFinished(Tutorials.Map);
			tm.CurrentPlace.Bar.OnEnter();
			tm.CurrentPlace.Bar.GetQuest().AcceptQuest();
			tm.player.ChangeCash(4500);
			tm.HasPlayerLevelChanged();
			tm.dug = true;
			tm.visited[5] = true;
			tm.SaveGame(2);

			tm.StartNewGame(0);
			Assert.False(tm.IsTutorialFinished(Tutorials.Map));
			Assert.Empty(tm.AllActiveQuests);
			tm.LoadGame(2);

			Assert.True(tm.IsTutorialFinished(Tutorials.CantorStart | Tutorials.Map));
			Assert.False(tm.IsTutorialFinished(Tutorials.Cantor));
			Assert.Single(tm.AllActiveQuests);
			Assert.False(tm.HasPlayerLevelChanged());
			Assert.True(tm.dug);
			Assert.Equal(new bool[] { true, false, false, false, false, true, false, false }, tm.visited);
		}
	}
}
