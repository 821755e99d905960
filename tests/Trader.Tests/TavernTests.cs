using System;
using System.Collections.Generic;
using VelroNor;
using Xunit;

namespace Trader.Tests
{
	public class TavernTests
	{
		private TraderManager tm;
		private List<int> deltas = new List<int>();

		public TavernTests()
		{
			tm = JourneyTests.NewGame();
			tm.CurrentPlayer.CashChanged += delegate(int cash, int delta) { deltas.Add(delta); };
		}

		[Fact]
		public void BeerOffers_GetBetterWithTheDrink()
		{
			// The lowest roll: chatter for a small beer, sleep for a big one.
			tm.random = new ScriptedRandom(0.0);
			BeerMan b = tm.BuyBeer(DrinkType.SmallBeer, 0);
			Assert.Same(tm.GetBeerman(0), b);
			Assert.Equal(BeerManOffer.Default, b.offerType);
			Assert.Equal(Localization.current["BM_DEFAULT_" + b.imageId], b.dialog);
			Assert.Equal(BeerManOffer.Drunk, tm.BuyBeer(DrinkType.BigBeer, 1).offerType);

			// The highest roll: a price, a tip, a map. The price names the last good traded elsewhere,
			// Jewelry in Marisport (5); the tip to buy cheap the last one sold there, Spices.
			tm.random = new ScriptedRandom(0.99);
			int price = tm.prices[5, (int)Goods.Jewelry, (int)PricesArray.Price];
			b = tm.BuyBeer(DrinkType.SmallBeer, 0);
			Assert.Equal(BeerManOffer.Info, b.offerType);
			Assert.Equal("\"I was in Marisport lately. Jewelry sold there for " + price + " gold.\"", b.dialog);
			b = tm.BuyBeer(DrinkType.MiddleBeer, 1);
			Assert.Equal(BeerManOffer.SpecialOffer, b.offerType);
			Assert.Equal(new int[] { 100, 1 }, new int[] { tm.prices[5, (int)Goods.Spices, (int)PricesArray.Price], tm.prices[5, (int)Goods.Spices, (int)PricesArray.Trend] });
			Assert.Contains("Spices is dirt cheap in Marisport", b.dialog);
			b = tm.BuyBeer(DrinkType.BigBeer, 2);
			Assert.Equal(BeerManOffer.Map, b.offerType);
			Assert.Contains(b.mapCost + " gold", b.dialog);
			Assert.Equal(new int[] { -1, -20, -1, -10, -20 }, deltas.ToArray());

			// No map for a player who could not pay it after the beer.
			tm.player.ChangeCash(b.mapCost + 19 - tm.player.Cash);
			Assert.Equal(BeerManOffer.SpecialOffer, tm.BuyBeer(DrinkType.BigBeer, 2).offerType);
		}

		[Fact]
		public void MapBoughtFromAPatron_MakesTheDigInTheMineSure_OncePerStay()
		{
			tm.random = new ScriptedRandom(0.99);
			BeerMan b = tm.BuyBeer(DrinkType.BigBeer, 0);
			tm.SetBeerManDrunk(0);
			tm.BuyMap(tm.player.Cash + 1);				// unaffordable: nothing happens
			Assert.Equal(0, tm.player.Maps);
			tm.BuyMap(b.mapCost);

			Assert.Equal(new int[] { 1, 480 - b.mapCost }, new int[] { tm.player.Maps, tm.player.Cash });
			Assert.True(tm.IsBeerManDrunk(0));
			Assert.Equal(BeerManOffer.Drunk, tm.GetBeerman(0).offerType);	// the story shown again sells no second map
			Assert.Equal(Localization.current["BM_NOMAP"], tm.GetBeerman(0).dialog);

			tm.currentPlaceId = 6;						// Greyrock Mine; the high roll finds 3
			bool usedMap, gotSomething;
			Assert.Equal("You found 3 diamond(s)!", tm.Dig(out usedMap, out gotSomething));
			Assert.True(usedMap && gotSomething);
			Assert.Equal(new int[] { 0, 3 }, new int[] { tm.player.Maps, tm.player.AmountOfDiamonds });

			Assert.Equal(Localization.current["M_DigAlready"], tm.Dig(out usedMap, out gotSomething));
			Assert.False(usedMap || gotSomething);
			Assert.Equal(3, tm.player.AmountOfDiamonds);
			Assert.Equal(1, tm.player.Day);
		}

		[Fact]
		public void Dig_InRuinsAMapFindsGoldOrADiamond_WithoutOneADiamondNowAndThen()
		{
			tm.currentPlaceId = 7;						// Old Keep Ruins
			tm.player.Maps = 1;
			bool usedMap, gotSomething;
			tm.random = new ScriptedRandom(0.99);		// gold, 100 + 0.99 × 201
			Assert.Equal("You found a buried chest with 298 gold!", tm.Dig(out usedMap, out gotSomething));
			Assert.True(usedMap && gotSomething);
			Assert.Equal(798, tm.player.Cash);

			tm.dug = false;
			Assert.Equal(Localization.current["M_DigNothing"], tm.Dig(out usedMap, out gotSomething));
			Assert.False(usedMap || gotSomething);

			tm.dug = false;
			tm.random = new ScriptedRandom(0.0);
			tm.Dig(out usedMap, out gotSomething);
			Assert.True(!usedMap && gotSomething);
			Assert.Equal(1, tm.player.AmountOfDiamonds);
		}
	}
}
