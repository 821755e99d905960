/*
 * Tests the trading model through the singleton manager, started as a new game with English text
 * for every test. Each test writes a day's price and stock straight into the prices array, which
 * is indexed by place, good and field. It then calls the buy, sell, cart, crew, diamond, day and
 * save operations and compares the returned messages, the player's state and the recorded cash
 * changes. An achievement flag is cleared before the step that should finish it, so the assert
 * proves that step set it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelroNor;
using Xunit;

namespace Trader.Tests
{
	public class ModelTests
	{
		private TraderManager tm;
		/// <summary>
		/// Each entry is {cash after, delta}, in call order. xUnit builds a new class instance per
		/// test, so index 0 is the first change that test makes.
		/// </summary>
		private List<int[]> cashEvents = new List<int[]>();

		public ModelTests()
		{
			Localization.current = new Language("English", null);
			// Releasing before reading Instance makes each test work on its own manager, not on
			// the one an earlier test changed.
			TraderManager.ReleaseInstance();
			tm = TraderManager.Instance;
			tm.StartNewGame(0);
			// The handler is attached after StartNewGame, so the starting 500 is not recorded.
			tm.CurrentPlayer.CashChanged += delegate(int cash, int delta) { cashEvents.Add(new int[] { cash, delta }); };
		}

		// Sets today's price and stock of a good at the current place.
		private void SetGood(Goods g, int price, int stock)
		{
			// Only the current place is written, so change currentPlaceId before calling this.
			tm.prices[tm.currentPlaceId, (int)g, (int)PricesArray.Price] = price;
			tm.prices[tm.currentPlaceId, (int)g, (int)PricesArray.Availability] = stock;
		}

		[Fact]
		public void NewGame_StartsInTheFirstCityWithOneCartOneManAndEveryPlaceReachable()
		{
			// Food is added and the place moved first, so the asserts show that StartNewGame
			// clears the bag and resets the position.
			tm.player.AddGoods(Goods.Food, 3, 10);
			tm.currentPlaceId = 5;
			tm.StartNewGame(0);
			Player p = tm.CurrentPlayer;

			// In order: cash 500, day 1, one man, one cart, no maps, empty load, 100 capacity from
			// the one cart, value 500 (cash alone), level 1.
			Assert.Equal(new int[] { 500, 1, 1, 1, 0, 0, 100, 500, 1 },
				new int[] { p.Cash, p.Day, p.People, p.Carts, p.Maps, p.Load, p.GetMaximumLoad(), p.ValueOfCashAndBag, p.Level });
			Assert.Equal(0, p.GetQuantityOf(Goods.Food));
			Assert.Equal(0, tm.CurrentPlace.ID);
			// Place, good and achievement names are checked only after prefs and localization are
			// loaded.
			PlayerPrefs.Load();
			new Localization();
			Assert.Equal("Valdor", tm.CurrentPlace.Name);
			Assert.Equal("Olive oil", tm.PriceList[(int)Goods.OliveOil].name);
			Assert.Equal("First sea voyage", TraderGlobals.Instance.achievments[3]);
			Assert.Equal(PlaceType.City, tm.CurrentPlace.Type);
			Assert.True(tm.CurrentPlace.HasMarket && tm.CurrentPlace.HasBar && tm.CurrentPlace.HasExchange);
			// Valdor (place 0) connects to places 1 and 3, in that order.
			Assert.Equal(new int[] { 1, 3 }, tm.CurrentPlaceConnections.ConvertAll(c => c.targetID).ToArray());
			for (int g = 0; g < 11; g++)
			{
				int price = tm.prices[0, g, (int)PricesArray.Price];
				Assert.InRange(price, TraderGlobals.goods[g, (int)GoodsArr.MinPrice], TraderGlobals.goods[g, (int)GoodsArr.MaxPrice]);
				// Starting stock at place 0 equals that good's entry in the stock table.
				Assert.Equal(TraderGlobals.stock[0, g], tm.prices[0, g, (int)PricesArray.Availability]);
			}

			// Every place type is on the map, mines and ruins have no buildings, and the routes
			// reach every place from the start.
			List<PlaceType> types = new List<PlaceType>();
			List<int> reached = new List<int>();
			reached.Add(0);
			// The list grows while it is walked, so checking against Count also visits ids added
			// during the loop. Contains keeps out duplicates, so cycles in the routes end the
			// walk.
			for (int i = 0; i < reached.Count; i++)
				foreach (Connection c in tm.GetConnections(reached[i]))
					if (!reached.Contains(c.targetID))
						reached.Add(c.targetID);
			for (int id = 0; id < tm.places.Length; id++)
			{
				Place place = tm.GetPlaceById(id);
				types.Add(place.Type);
				// A place has none of market, bar and exchange exactly when it is a mine or ruins,
				// yet every place still has a Market object.
				Assert.Equal(place.isMineOrRuins, !place.HasMarket && !place.HasBar && !place.HasExchange);
				Assert.NotNull(place.Market);
			}
			// Reaching as many ids as there are places means no place is cut off from the start.
			Assert.Equal(tm.places.Length, reached.Count);
			foreach (PlaceType t in Enum.GetValues(typeof(PlaceType)))
				Assert.Contains(t, types);
		}

		[Fact]
		public void BuyGoods_WithinCashAndLoad_PaysOnceStoresTheGoodsAndTakesTheStock()
		{
			SetGood(Goods.Food, 10, 20);
			// Achievement 0 is cleared so that the assert at the end proves the buy finished it.
			PlayerPrefs.achievements[0] = (AchFlags)0;

			Assert.Equal(CanBuyMessage.OK, tm.CanBuy(Goods.Food));
			Assert.Equal(10, tm.GetMaxBuy(Goods.Food));		// 100 kg free at 10 kg, though 50 affordable
			Assert.Equal(BuyItemMessage.OK, tm.BuyGoods(Goods.Food, 4));

			// A single event: 4 × 10 = 40 taken from 500 leaves 460.
			Assert.Equal(new int[] { 460, -40 }, cashEvents[0]);
			Assert.Single(cashEvents);
			Assert.Equal(4, tm.CurrentPlayer.GetQuantityOf(Goods.Food));
			Assert.Equal(40, tm.CurrentPlayer.Load);
			// The market's 20 in stock drop by the 4 bought, leaving 16.
			Assert.Equal(16, tm.GetQuanLimitOfGood(Goods.Food));
			// (100 − 40 kg) / 10 kg leaves room for 6 more.
			Assert.Equal(6, tm.GetMaxBuy(Goods.Food));
			Assert.True(PlayerPrefs.IsAchievementFinished(0));
			PriceListItem item = tm.PriceList[(int)Goods.Food];
			// Buy price 10, sell price 9, 4 held, average paid 10.
			Assert.Equal(new int[] { 10, 9, 4, 10 }, new int[] { item.price, item.sellPrice, item.youHave, item.avgPrice });
			Assert.True(item.isAvailable);
			Assert.Equal(10, tm.PriceList.Count);
		}

		[Fact]
		public void BuyGoods_Refusals_ChangeNothing()
		{
			// Too few here: the calculator still allows more, and the popup's offer of the rest
			// succeeds.
			SetGood(Goods.Food, 10, 3);
			// GetMaxBuy does not look at stock here: it gives 10 with only 3 on sale.
			Assert.Equal(10, tm.GetMaxBuy(Goods.Food));
			Assert.Equal(BuyItemMessage.NotEnoughGoodsInPlace, tm.BuyGoods(Goods.Food, 5));
			Assert.Equal(0, tm.CurrentPlayer.GetQuantityOf(Goods.Food));
			Assert.Empty(cashEvents);
			// The limit is the 3 in stock, so this buy takes all of it and leaves 470 cash.
			Assert.Equal(BuyItemMessage.OK, tm.BuyGoods(Goods.Food, tm.GetQuanLimitOfGood(Goods.Food)));
			Assert.False(tm.isGoodAvailable(Goods.Food));
			Assert.Equal(CanBuyMessage.NotAvailable, tm.CanBuy(Goods.Food));
			// The good is out of stock, but it stays available on the price list.
			Assert.True(tm.isGoodAvailablePL(Goods.Food));

			// No money.
			SetGood(Goods.Jewelry, 480, 5);
			// 480 is more than the 470 left.
			Assert.Equal(CanBuyMessage.NoMoney, tm.CanBuy(Goods.Jewelry));
			Assert.Equal(0, tm.GetMaxBuy(Goods.Jewelry));
			Assert.Equal(BuyItemMessage.NotEnoughGold, tm.BuyGoods(Goods.Jewelry, 1));

			// No space: 30 kg of food and 70 of clothes fill the one cart.
			SetGood(Goods.Tools, 30, 25);
			// 3 food at 10 kg is 30 kg, so the 14 clothes weigh the other 70.
			tm.player.AddGoods(Goods.Clothes, 14, 0);
			Assert.Equal(100, tm.CurrentPlayer.Load);
			Assert.Equal(CanBuyMessage.NotEnoughSpace, tm.CanBuy(Goods.Tools));
			Assert.Equal(BuyItemMessage.BeyondCartCapacity, tm.BuyGoods(Goods.Tools, 1));
			// Both refusals left the 470 cash untouched.
			Assert.Equal(470, tm.CurrentPlayer.Cash);
			// The quantity limit follows the 25 in stock, not the space left in the cart.
			Assert.Equal(25, tm.GetQuanLimitOfGood(Goods.Tools));
		}

		[Fact]
		public void SellGoods_PaysTheSellPriceAndKeepsTheAveragePriceOfWhatIsLeft()
		{
			SetGood(Goods.Tools, 30, 10);
			tm.BuyGoods(Goods.Tools, 2);
			SetGood(Goods.Tools, 60, 10);
			tm.BuyGoods(Goods.Tools, 2);
			// 2 bought at 30 and 2 at 60 make 180 over 4 units, an average of 45, leaving 500 −
			// 180 = 320 cash.
			Assert.Equal(45, tm.PriceList[(int)Goods.Tools].avgPrice);
			Assert.Equal(320, tm.CurrentPlayer.Cash);
			// 320 cash plus 4 × 45 is 500.
			Assert.Equal(500, tm.CurrentPlayer.ValueOfCashAndBag);
			PlayerPrefs.achievements[1] = (AchFlags)0;

			SetGood(Goods.Tools, 50, 0);
			Assert.Equal(44, tm.GetSellPrice(Goods.Tools));
			// Stock 0 still lets all 4 be sold.
			Assert.Equal(4, tm.GetMaxSell(Goods.Tools));
			Assert.Equal(SellItemMessage.NotEnoughInBag, tm.SellGoods(Goods.Tools, 5));
			Assert.Equal(SellItemMessage.OK, tm.SellGoods(Goods.Tools, 1));
			// 320 + 44 = 364.
			Assert.Equal(new int[] { 364, 44 }, cashEvents[cashEvents.Count - 1]);
			Assert.Equal(3, tm.CurrentPlayer.GetQuantityOf(Goods.Tools));
			Assert.Equal(45, tm.PriceList[(int)Goods.Tools].avgPrice);
			// The market's stock of 0 rose by the 1 sold.
			Assert.Equal(1, tm.GetQuanLimitOfGood(Goods.Tools));
			Assert.False(PlayerPrefs.IsAchievementFinished(1));		// 44 is below the 45 paid

			tm.SellGoods(Goods.Tools, 3);
			// Selling the last units resets the average to 0.
			Assert.Equal(0, tm.PriceList[(int)Goods.Tools].avgPrice);
			Assert.Equal(0, tm.CurrentPlayer.Load);

			// A market that does not quote a good buys none of it.
			tm.player.AddGoods(Goods.Tools, 2, 20);
			// Availability −1 marks a good that this market does not quote.
			SetGood(Goods.Tools, 50, -1);
			Assert.Equal(0, tm.GetMaxSell(Goods.Tools));
			Assert.Equal(SellItemMessage.NotEnoughInBag, tm.SellGoods(Goods.Tools, 1));
			SetGood(Goods.Tools, 50, 0);
			tm.SellGoods(Goods.Tools, 1);
			// With the tools added using 20 as the third argument, the same 44 sale now finishes
			// achievement 1.
			Assert.True(PlayerPrefs.IsAchievementFinished(1));
		}

		[Fact]
		public void CartsAndMen_FollowTheGoldAndCrewRules()
		{
			// One man pulls one cart; gold is checked first.
			Assert.Equal(BuyCartMessage.NotEnoughPeople, tm.CanBuyCarts(1));
			Assert.Equal(BuyCartMessage.NotEnoughPeople, tm.BuyCarts(1));
			// Five carts are too dear, and that is reported before the shortage of men.
			Assert.Equal(BuyCartMessage.NotEnoughGold, tm.CanBuyCarts(5));
			// The only man cannot be sacked.
			Assert.Equal(SellPeopleMessage.MinimalCount, tm.CanSackPeople(1));
			Assert.False(tm.CanSellCarts(1));
			Assert.Empty(cashEvents);

			Assert.Equal(BuyPeopleMessage.OK, tm.BuyPeople(2));
			Assert.Equal(3, tm.CurrentPlayer.People);
			Assert.Equal(BuyCartMessage.OK, tm.BuyCarts(2));
			// cashEvents[0] is the men's cost (500 − 460 = 40). Two carts take 400 more, 200 each,
			// leaving 60.
			Assert.Equal(new int[] { 60, -400 }, cashEvents[1]);
			Assert.Equal(3, tm.CurrentPlayer.Carts);
			Assert.Equal(300, tm.CurrentPlayer.GetMaximumLoad());
			Assert.False(tm.CanBuyPeople(5));
			Assert.Equal(BuyPeopleMessage.NotEnoughGold, tm.BuyPeople(5));
			// Sacking one would leave 2 men for 3 carts.
			Assert.Equal(SellPeopleMessage.SellCartsFirst, tm.SackPeople(1));
			Assert.Equal(3, tm.CurrentPlayer.People);

			// Never the last cart, never below the load.
			tm.player.AddGoods(Goods.Food, 15, 5);
			Assert.False(tm.CanSellCarts(3));
			// Selling 2 of the 3 carts leaves 100 capacity, below the 150 kg load.
			Assert.False(tm.CanSellCarts(2));
			Assert.Equal(SellCartsMessage.OK, tm.SellCarts(1));
			// One cart sells for 100, half its price, making 160 cash.
			Assert.Equal(new int[] { 160, 100 }, cashEvents[2]);
			// Two carts now hold 200. Selling one would leave 100, below the 150 kg load.
			Assert.Equal(SellCartsMessage.NotEnoughCarts, tm.SellCarts(1));
			Assert.Equal(2, tm.CurrentPlayer.Carts);
			// Two men for two carts frees the third man.
			Assert.Equal(SellPeopleMessage.OK, tm.SackPeople(1));
			Assert.Equal(2, tm.CurrentPlayer.People);
			Assert.Equal(3, cashEvents.Count);
		}

		[Fact]
		public void SellDiamonds_SellsThemAllAtTheDaysPrice()
		{
			tm.player.AddGoods(Goods.Diamonds, 3, 0);
			SetGood(Goods.Diamonds, 900, -1);
			// 500 cash plus 3 × 500.
			Assert.Equal(2000, tm.CurrentPlayer.ValueOfCashAndBag);		// diamonds count at 500
			Assert.Equal(2, tm.CurrentPlayer.Level);
			Assert.Equal(900, tm.DiamondPrice);
			PlayerPrefs.achievements[9] = (AchFlags)0;

			tm.SellDiamonds();

			Assert.Equal(3200, tm.CurrentPlayer.Cash);
			// 3 × 900 = 2700, sold even though availability is −1.
			Assert.Equal(new int[] { 3200, 2700 }, cashEvents[0]);
			Assert.Equal(0, tm.CurrentPlayer.AmountOfDiamonds);
			Assert.Equal(3, tm.CurrentPlayer.Level);
			Assert.True(PlayerPrefs.IsAchievementFinished(9));
		}

		[Fact]
		public void AdvanceDay_MovesPricesAlongTheTrendWithinBoundsAndStockBackToUsual()
		{
			int porcelain = (int)Goods.Porcelain, arms = (int)Goods.Arms, food = (int)Goods.Food;
			tm.prices[0, porcelain, (int)PricesArray.Price] = 195;
			tm.prices[0, porcelain, (int)PricesArray.Trend] = 1;
			tm.prices[0, porcelain, (int)PricesArray.Percentage] = 5;
			tm.prices[0, arms, (int)PricesArray.Price] = 200;
			tm.prices[0, arms, (int)PricesArray.Trend] = -1;
			tm.prices[0, arms, (int)PricesArray.Percentage] = 5;
			tm.prices[0, food, (int)PricesArray.Availability] = 0;
			tm.prices[3, food, (int)PricesArray.Availability] = 9;

			tm.AdvanceDay();

			// Index 0 is Price and index 1 is Trend. Porcelain rising 5% from 195 ends at 200 with
			// its trend turned to −1.
			Assert.Equal(new int[] { 200, -1 }, new int[] { tm.prices[0, porcelain, 0], tm.prices[0, porcelain, 1] });
			// Falling 5% from 200 gives 190.
			Assert.Equal(190, tm.prices[0, arms, (int)PricesArray.Price]);
			Assert.Equal(5, tm.prices[0, food, (int)PricesArray.Availability]);		// usual 20
			Assert.Equal(7, tm.prices[3, food, (int)PricesArray.Availability]);		// usual 0
			// Place 6 does not quote food, and its −1 is kept.
			Assert.Equal(-1, tm.prices[6, food, (int)PricesArray.Availability]);
		}

		[Fact]
		public void SaveGame_WritesASlotThatTheMenuReadsAndLoadGameRestores()
		{
			const int slot = 91;
			string path = string.Format(PlayerPrefs.SlotPathTemplate, slot);
			SetGood(Goods.Spices, 120, 4);
			// 3 spices at 120 cost 360, and one man costs 20 more, leaving 120 cash.
			tm.BuyGoods(Goods.Spices, 3);
			tm.BuyPeople(1);
			tm.currentPlaceId = 2;
			tm.player.Day = 7;
			tm.player.Maps = 2;
			// A copy taken before saving, compared with the loaded prices later.
			int[,,] prices = (int[,,])tm.prices.Clone();

			tm.SaveGame(slot);
			// The slot is read through a new manager, so the values can only come from the file.
			TraderManager.ReleaseInstance();

			Assert.True(PlayerPrefs.HasSaveGame(slot));
			SaveGameInfo info = TraderManager.Instance.GetSaveGameInfo(slot);
			Assert.Equal(new int[] { 2, 7, 120 }, new int[] { info.place, info.day, info.gold });
			// The save time is stored as DateTime binary.
			Assert.InRange(DateTime.Now - DateTime.FromBinary(info.time), TimeSpan.Zero, TimeSpan.FromMinutes(1));

			TraderManager.Instance.LoadGame(slot);
			tm = TraderManager.Instance;
			Player p = tm.CurrentPlayer;
			Assert.Equal(new int[] { 120, 7, 2, 1, 2, 3, 120, 6 },
				new int[] { p.Cash, p.Day, p.People, p.Carts, p.Maps, p.GetQuantityOf(Goods.Spices), tm.PriceList[(int)Goods.Spices].avgPrice, p.Load });
			Assert.Equal(2, tm.CurrentPlace.ID);
			Assert.Equal(prices, tm.prices);

			// A slot of another version starts a new game.
			File.WriteAllBytes(path, new byte[] { 99, 0, 0, 0, 1, 2 });
			tm.LoadGame(slot);
			Assert.Equal(500, tm.CurrentPlayer.Cash);
			Assert.Equal(0, tm.CurrentPlace.ID);
			// The rewritten slot now reads as day 0.
			Assert.Equal(0, TraderManager.Instance.GetSaveGameInfo(slot).day);
			// The slot file is deleted so no later run finds it.
			File.Delete(path);
		}
	}
}
