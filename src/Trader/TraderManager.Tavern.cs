using System;
using System.Collections.Generic;
using VelroNor;

namespace Trader
{
	/// <summary>
	/// The tavern's three patrons, treasure maps and digging at mines and ruins.
	/// </summary>
	public partial class TraderManager
	{
		/// <summary>
		/// Patron k has the name BM_NAME_k, the portrait k and the story BM_DEFAULT_k.
		/// </summary>
		private const int PATRONS = 4;
		private const int MIN_MAP_COST = 50;
		private const int MAX_MAP_COST = 150;
		private const int DIG_CHANCE = 15;

		/// <summary>
		/// Price of each DrinkType; the popup enables the drinks at these amounts of cash.
		/// </summary>
		private static readonly int[] beerPrices = { 1, 10, 20 };

		internal BeerMan[] beerMen;
		internal bool[] drunk;

		/// <summary>
		/// Set by the first dig of a stay, cleared by travel.
		/// </summary>
		internal bool dug;

		/// <summary>
		/// Three different patrons for the stay, with nothing told yet.
		/// </summary>
		private void GenerateBeerMen()
		{
			beerMen = new BeerMan[3];
			drunk = new bool[3];
			int first = random.Next(PATRONS);
			for (int i = 0; i < beerMen.Length; i++)
			{
				BeerMan b = new BeerMan();
				b.imageId = (first + i) % PATRONS;
				b.name = Localization.current["BM_NAME_" + b.imageId];
				b.mapCost = random.Next(MIN_MAP_COST, MAX_MAP_COST + 1);
				SetOffer(b, BeerManOffer.Default);
				beerMen[i] = b;
			}
		}

		public BeerMan GetBeerman(int i)
		{
			return beerMen[i];
		}

		/// <summary>
		/// Pays the drink; the bigger it is, the better the story: a small beer gets chatter or a
		/// price elsewhere, a middle one a price or a tip, a big one a tip or a map (if the player
		/// can pay for it), unless he falls asleep.
		/// </summary>
		public BeerMan BuyBeer(DrinkType d, int i)
		{
			player.ChangeCash(-beerPrices[(int)d]);
			ReachAchievement(6);
			BeerMan b = beerMen[i];
			int roll = random.Next(100);
			BeerManOffer offer;
			if (d == DrinkType.SmallBeer)
				offer = roll < 60 ? BeerManOffer.Default : BeerManOffer.Info;
			else if (d == DrinkType.MiddleBeer)
				offer = roll < 50 ? BeerManOffer.Info : BeerManOffer.SpecialOffer;
			else if (roll < 10)
				offer = BeerManOffer.Drunk;
			else if (roll < 55 || player.Cash < b.mapCost)
				offer = BeerManOffer.SpecialOffer;
			else
				offer = BeerManOffer.Map;
			SetOffer(b, offer);
			return b;
		}

		/// <summary>
		/// Info tells a real price of a good elsewhere; SpecialOffer sets a price elsewhere to its
		/// highest or lowest, from where it drifts back day by day.
		/// </summary>
		private void SetOffer(BeerMan b, BeerManOffer offer)
		{
			b.offerType = offer;
			if (offer == BeerManOffer.Default)
				b.dialog = Localization.current["BM_DEFAULT_" + b.imageId];
			else if (offer == BeerManOffer.Drunk)
				b.dialog = Localization.current["BM_DRUNK"];
			else if (offer == BeerManOffer.Map)
				b.dialog = string.Format(Localization.current["BM_MAP"], b.mapCost);
			else
			{
				// A good traded at another place; a tip to buy there names a good that place sells.
				bool down = offer == BeerManOffer.SpecialOffer && random.Next(2) != 0;
				List<int> tips = new List<int>();
				for (int p = 0; p < places.Length; p++)
					for (int g = 0; g < (int)Goods.Diamonds; g++)
						if (p != currentPlaceId && prices[p, g, (int)PricesArray.Availability] >= 0 && (!down || TraderGlobals.stock[p, g] > 0))
							tips.Add(p * TraderGlobals.goods.GetLength(0) + g);
				int tip = tips[random.Next(tips.Count)];
				int place = tip / TraderGlobals.goods.GetLength(0);
				int good = tip % TraderGlobals.goods.GetLength(0);
				string placeName = places[place].Name;
				string goodName = Localization.current["I_" + good];
				if (offer == BeerManOffer.Info)
				{
					b.dialog = string.Format(Localization.current["BM_INFO"], placeName, goodName, prices[place, good, (int)PricesArray.Price]);
				}
				else if (!down)
				{
					prices[place, good, (int)PricesArray.Price] = TraderGlobals.goods[good, (int)GoodsArr.MaxPrice];
					prices[place, good, (int)PricesArray.Trend] = -1;
					b.dialog = string.Format(Localization.current["BM_OFFER_UP"], placeName, goodName);
				}
				else
				{
					prices[place, good, (int)PricesArray.Price] = TraderGlobals.goods[good, (int)GoodsArr.MinPrice];
					prices[place, good, (int)PricesArray.Trend] = 1;
					b.dialog = string.Format(Localization.current["BM_OFFER_DOWN"], placeName, goodName);
				}
			}
		}

		/// <summary>
		/// A drunk patron is served no more; his story is shown again instead.
		/// </summary>
		public bool IsBeerManDrunk(int i)
		{
			return drunk[i];
		}

		public void SetBeerManDrunk(int i)
		{
			drunk[i] = true;
		}

		/// <summary>
		/// Buys the map of the patron offering one at that price, if the cash allows; he has no
		/// second one to sell.
		/// </summary>
		public void BuyMap(int cost)
		{
			if (player.Cash < cost)
				return;
			player.ChangeCash(-cost);
			player.Maps++;
			ReachAchievement(7);
			foreach (BeerMan b in beerMen)
			{
				if (b.offerType == BeerManOffer.Map && b.mapCost == cost)
				{
					b.offerType = BeerManOffer.Drunk;
					b.dialog = Localization.current["BM_NOMAP"];
					break;
				}
			}
		}

		/// <summary>
		/// Once per stay. With a map the find is sure: 1 to 3 diamonds in a mine; 1 diamond or 100
		/// to 300 gold in ruins. Without one, a diamond now and then.
		/// </summary>
		public string Dig(out bool usedMap, out bool gotSomething)
		{
			usedMap = false;
			gotSomething = false;
			if (dug)
				return Localization.current["M_DigAlready"];
			dug = true;
			int diamonds = 0;
			int gold = 0;
			if (player.Maps > 0)
			{
				player.Maps--;
				usedMap = true;
				if (CurrentPlace.Type == PlaceType.Mine)
					diamonds = random.Next(1, 4);
				else if (random.Next(2) == 0)
					diamonds = 1;
				else
					gold = random.Next(100, 301);
			}
			else if (random.Next(100) < DIG_CHANCE)
				diamonds = 1;

			if (diamonds > 0)
			{
				player.AddGoods(Goods.Diamonds, diamonds, 0);
				ReachAchievement(8);
				gotSomething = true;
				return string.Format(Localization.current["M_DigDiamondsX"], diamonds);
			}
			if (gold > 0)
			{
				player.ChangeCash(gold);
				gotSomething = true;
				return string.Format(Localization.current["M_DigGoldX"], gold);
			}
			return Localization.current["M_DigNothing"];
		}
	}
}
