using System;
using System.Collections.Generic;
using System.IO;
using VelroNor;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Trader.Tests")]

namespace Trader
{
	/// <summary>
	/// The game's rules and state. A fresh instance holds no game until StartNewGame or LoadGame.
	/// This part: the world, the player, the market, carts and men, the exchange and save slots.
	/// </summary>
	public partial class TraderManager
	{
		/// <summary>
		/// First int of a save slot; a file with another value is not read, so bump it whenever the
		/// layout changes.
		/// </summary>
		private const int SAVE_VERSION = 1;

		private static TraderManager instance;

		internal Random random;
		internal Player player;
		internal int currentPlaceId;
		internal Place[] places;

		/// <summary>
		/// [place, good, PricesArray]: price, trend (+1/-1), daily change in percent, stock (-1 = not
		/// traded there).
		/// </summary>
		internal int[,,] prices;

		partial void ResetJourneyState();
		partial void SaveJourneyState(BinaryWriter writer);
		partial void LoadJourneyState(BinaryReader reader);

		private TraderManager()
		{
			random = new Random();
			places = new Place[TraderGlobals.towns.GetLength(0)];
			for (int i = 0; i < places.Length; i++)
				places[i] = new Place(i);
		}

		public static TraderManager Instance
		{
			get
			{
				if (instance == null)
					instance = new TraderManager();
				return instance;
			}
		}

		public static void ReleaseInstance()
		{
			instance = null;
		}

		#region Game, save, load
		public void StartNewGame(int slot)
		{
			player = new Player(TraderGlobals.START_CASH);
			player.Day = 1;
			player.People = 1;
			player.Carts = 1;
			currentPlaceId = TraderGlobals.START_PLACE;
			prices = new int[places.Length, TraderGlobals.goods.GetLength(0), 4];
			for (int p = 0; p < places.Length; p++)
			{
				for (int g = 0; g < TraderGlobals.goods.GetLength(0); g++)
				{
					prices[p, g, (int)PricesArray.Price] = random.Next(TraderGlobals.goods[g, (int)GoodsArr.MinPrice], TraderGlobals.goods[g, (int)GoodsArr.MaxPrice] + 1);
					prices[p, g, (int)PricesArray.Trend] = random.Next(2) == 0 ? -1 : 1;
					prices[p, g, (int)PricesArray.Percentage] = random.Next(1, 6);
					prices[p, g, (int)PricesArray.Availability] = TraderGlobals.stock[p, g];
				}
			}
			ResetJourneyState();
		}

		public void SaveGame(int slot)
		{
			string path = string.Format(PlayerPrefs.SlotPathTemplate, slot);
			string temp = path + ".temp";
			// Written to a temp file and renamed, so a failed write never spoils the slot; errors
			// are swallowed as the UI has no error path.
			try
			{
				using (BinaryWriter writer = new BinaryWriter(File.Open(temp, FileMode.Create)))
				{
					writer.Write(SAVE_VERSION);
					writer.Write(DateTime.Now.ToBinary());
					writer.Write(currentPlaceId);
					writer.Write(player.Day);
					writer.Write(player.Cash);
					writer.Write(player.People);
					writer.Write(player.Carts);
					writer.Write(player.Maps);
					foreach (int value in player.bag)
						writer.Write(value);
					foreach (int value in prices)
						writer.Write(value);
					SaveJourneyState(writer);
				}
				if (File.Exists(path))
					File.Delete(path);
				File.Move(temp, path);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// A missing, unreadable or other-version slot starts a new game instead.
		/// </summary>
		public void LoadGame(int slot)
		{
			bool loaded = false;
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(string.Format(PlayerPrefs.SlotPathTemplate, slot))))
				{
					if (reader.ReadInt32() == SAVE_VERSION)
					{
						reader.ReadInt64();
						int place = reader.ReadInt32();
						int day = reader.ReadInt32();
						Player p = new Player(reader.ReadInt32());
						p.Day = day;
						p.People = reader.ReadInt32();
						p.Carts = reader.ReadInt32();
						p.Maps = reader.ReadInt32();
						for (int g = 0; g < p.bag.GetLength(0); g++)
							for (int c = 0; c < p.bag.GetLength(1); c++)
								p.bag[g, c] = reader.ReadInt32();
						int[,,] table = new int[places.Length, TraderGlobals.goods.GetLength(0), 4];
						for (int i = 0; i < table.GetLength(0); i++)
							for (int g = 0; g < table.GetLength(1); g++)
								for (int c = 0; c < table.GetLength(2); c++)
									table[i, g, c] = reader.ReadInt32();
						player = p;
						currentPlaceId = place;
						prices = table;
						LoadJourneyState(reader);
						loaded = true;
					}
				}
			}
			catch (Exception)
			{
				loaded = false;
			}
			if (!loaded)
				StartNewGame(slot);
		}

		/// <summary>
		/// Reads only the slot's header; needs no game. An unreadable slot reads as now, place 0,
		/// day 0, gold 0.
		/// </summary>
		public SaveGameInfo GetSaveGameInfo(int slot)
		{
			SaveGameInfo info = new SaveGameInfo();
			info.time = DateTime.Now.ToBinary();
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(string.Format(PlayerPrefs.SlotPathTemplate, slot))))
				{
					if (reader.ReadInt32() == SAVE_VERSION)
					{
						info.time = reader.ReadInt64();
						info.place = reader.ReadInt32();
						info.day = reader.ReadInt32();
						info.gold = reader.ReadInt32();
					}
				}
			}
			catch (Exception)
			{
			}
			return info;
		}
		#endregion

		#region World
		public Player CurrentPlayer
		{
			get { return player; }
		}

		public Place CurrentPlace
		{
			get { return places[currentPlaceId]; }
		}

		public Place GetPlaceById(int id)
		{
			return places[id];
		}

		public List<Connection> CurrentPlaceConnections
		{
			get { return GetConnections(currentPlaceId); }
		}

		internal List<Connection> GetConnections(int placeId)
		{
			List<Connection> list = new List<Connection>();
			for (int i = 0; i < TraderGlobals.routes.GetLength(0); i++)
			{
				int target;
				if (TraderGlobals.routes[i, 0] == placeId)
					target = TraderGlobals.routes[i, 1];
				else if (TraderGlobals.routes[i, 1] == placeId)
					target = TraderGlobals.routes[i, 0];
				else
					continue;
				Connection c = new Connection();
				c.targetID = target;
				c.type = (PlaceConnectionType)TraderGlobals.routes[i, 2];
				c.days = TraderGlobals.routes[i, 3];
				c.cost = TraderGlobals.routes[i, 4];
				list.Add(c);
			}
			return list;
		}

		/// <summary>
		/// One day of the world: each price moves by its percentage along its trend, turning at the
		/// price bounds and by chance (1 in 10); each stock moves a quarter of the way back to the
		/// market's usual stock.
		/// </summary>
		internal void AdvanceDay()
		{
			for (int p = 0; p < places.Length; p++)
			{
				for (int g = 0; g < TraderGlobals.goods.GetLength(0); g++)
				{
					int min = TraderGlobals.goods[g, (int)GoodsArr.MinPrice];
					int max = TraderGlobals.goods[g, (int)GoodsArr.MaxPrice];
					int price = prices[p, g, (int)PricesArray.Price];
					int trend = prices[p, g, (int)PricesArray.Trend];
					price += Math.Max(1, price * prices[p, g, (int)PricesArray.Percentage] / 100) * trend;
					if (price >= max)
					{
						price = max;
						trend = -1;
					}
					else if (price <= min)
					{
						price = min;
						trend = 1;
					}
					else if (random.Next(10) == 0)
						trend = -trend;
					prices[p, g, (int)PricesArray.Price] = price;
					prices[p, g, (int)PricesArray.Trend] = trend;

					int usual = TraderGlobals.stock[p, g];
					int stock = prices[p, g, (int)PricesArray.Availability];
					if (stock < usual)
						stock += Math.Max(1, (usual - stock) / 4);
					else if (stock > usual)
						stock -= Math.Max(1, (stock - usual) / 4);
					prices[p, g, (int)PricesArray.Availability] = stock;
				}
			}
		}

		internal void ReachAchievement(int id)
		{
			if (PlayerPrefs.IsAchievementFinished(id))
				return;
			PlayerPrefs.SetAchFinished(id);
			PlayerPrefs.Commit();
		}
		#endregion

		#region Market
		/// <summary>
		/// Food..Jewelry; diamonds are sold at the exchange.
		/// </summary>
		public List<PriceListItem> PriceList
		{
			get
			{
				List<PriceListItem> list = new List<PriceListItem>();
				for (int i = 0; i < (int)Goods.Diamonds; i++)
				{
					PriceListItem item = new PriceListItem();
					item.name = Localization.current["I_" + i];
					item.isAvailable = isGoodAvailable((Goods)i);
					item.price = GetPrice((Goods)i);
					item.sellPrice = GetSellPrice((Goods)i);
					item.youHave = player.bag[i, (int)Bag.Qty];
					item.avgPrice = player.bag[i, (int)Bag.AvgPrice];
					list.Add(item);
				}
				return list;
			}
		}

		private int Stock(Goods g)
		{
			return prices[currentPlaceId, (int)g, (int)PricesArray.Availability];
		}

		/// <summary>
		/// On sale here: traded and in stock.
		/// </summary>
		public bool isGoodAvailable(Goods g)
		{
			return Stock(g) > 0;
		}

		/// <summary>
		/// Quoted by this market, which then buys it even when it has none to sell.
		/// </summary>
		public bool isGoodAvailablePL(Goods g)
		{
			return Stock(g) >= 0;
		}

		public CanBuyMessage CanBuy(Goods g)
		{
			if (!isGoodAvailable(g))
				return CanBuyMessage.NotAvailable;
			if (player.Cash < GetPrice(g))
				return CanBuyMessage.NoMoney;
			if (player.GetMaximumLoad() - player.Load < GetWeight(g))
				return CanBuyMessage.NotEnoughSpace;
			return CanBuyMessage.OK;
		}

		/// <summary>
		/// The most the cash and the free load allow, whatever the stock here.
		/// </summary>
		public int GetMaxBuy(Goods g)
		{
			int max = player.Cash / GetPrice(g);
			if (GetWeight(g) > 0)
				max = Math.Min(max, (player.GetMaximumLoad() - player.Load) / GetWeight(g));
			return max;
		}

		public int GetMaxSell(Goods g)
		{
			return isGoodAvailablePL(g) ? player.GetQuantityOf(g) : 0;
		}

		public int GetPrice(Goods g)
		{
			return prices[currentPlaceId, (int)g, (int)PricesArray.Price];
		}

		public int GetSellPrice(Goods g)
		{
			return Math.Max(1, GetPrice(g) - TraderGlobals.goods[(int)g, (int)GoodsArr.Diff]);
		}

		public int GetWeight(Goods g)
		{
			return TraderGlobals.goods[(int)g, (int)GoodsArr.Weight];
		}

		public int GetQuanLimitOfGood(Goods g)
		{
			return Math.Max(0, Stock(g));
		}

		/// <summary>
		/// Buys nothing unless all n can be had here, paid and carried.
		/// </summary>
		public BuyItemMessage BuyGoods(Goods g, int n)
		{
			if (n > GetQuanLimitOfGood(g))
				return BuyItemMessage.NotEnoughGoodsInPlace;
			if (player.Cash < n * GetPrice(g))
				return BuyItemMessage.NotEnoughGold;
			if (player.GetMaximumLoad() - player.Load < n * GetWeight(g))
				return BuyItemMessage.BeyondCartCapacity;
			player.ChangeCash(-n * GetPrice(g));
			player.AddGoods(g, n, GetPrice(g));
			prices[currentPlaceId, (int)g, (int)PricesArray.Availability] -= n;
			ReachAchievement(0);
			return BuyItemMessage.OK;
		}

		/// <summary>
		/// Sells n from the bag to this market, which adds them to its stock.
		/// </summary>
		public SellItemMessage SellGoods(Goods g, int n)
		{
			if (n > GetMaxSell(g))
				return SellItemMessage.NotEnoughInBag;
			int price = GetSellPrice(g);
			if (price > player.bag[(int)g, (int)Bag.AvgPrice])
				ReachAchievement(1);
			player.ChangeCash(n * price);
			player.RemoveGoods(g, n);
			prices[currentPlaceId, (int)g, (int)PricesArray.Availability] += n;
			return SellItemMessage.OK;
		}
		#endregion

		#region Carts and men
		public int CartBuyPrice
		{
			get { return TraderGlobals.CART_PRICE; }
		}

		/// <summary>
		/// Gold first, then a man for every cart.
		/// </summary>
		public BuyCartMessage CanBuyCarts(int n)
		{
			if (player.Cash < n * TraderGlobals.CART_PRICE)
				return BuyCartMessage.NotEnoughGold;
			if (player.People < (player.Carts + n) * TraderGlobals.PEOPLE_PER_CART)
				return BuyCartMessage.NotEnoughPeople;
			return BuyCartMessage.OK;
		}

		public BuyCartMessage BuyCarts(int n)
		{
			BuyCartMessage msg = CanBuyCarts(n);
			if (msg != BuyCartMessage.OK)
				return msg;
			player.ChangeCash(-n * TraderGlobals.CART_PRICE);
			player.Carts += n;
			ReachAchievement(4);
			return msg;
		}

		/// <summary>
		/// Never the last cart, and never so many that the load no longer fits.
		/// </summary>
		public bool CanSellCarts(int n)
		{
			return player.Carts - n >= 1 && player.Load <= (player.Carts - n) * TraderGlobals.CART_CAPACITY;
		}

		public SellCartsMessage SellCarts(int n)
		{
			if (!CanSellCarts(n))
				return SellCartsMessage.NotEnoughCarts;
			player.ChangeCash(n * TraderGlobals.CART_SELL_PRICE);
			player.Carts -= n;
			return SellCartsMessage.OK;
		}

		public bool CanBuyPeople(int n)
		{
			return player.Cash >= n * TraderGlobals.HIRE_PRICE;
		}

		public BuyPeopleMessage BuyPeople(int n)
		{
			if (!CanBuyPeople(n))
				return BuyPeopleMessage.NotEnoughGold;
			player.ChangeCash(-n * TraderGlobals.HIRE_PRICE);
			player.People += n;
			ReachAchievement(5);
			return BuyPeopleMessage.OK;
		}

		public SellPeopleMessage CanSackPeople(int n)
		{
			if (player.People - n < TraderGlobals.MIN_PEOPLE)
				return SellPeopleMessage.MinimalCount;
			if (player.People - n < player.Carts * TraderGlobals.PEOPLE_PER_CART)
				return SellPeopleMessage.SellCartsFirst;
			return SellPeopleMessage.OK;
		}

		/// <summary>
		/// Men leave with no refund.
		/// </summary>
		public SellPeopleMessage SackPeople(int n)
		{
			SellPeopleMessage msg = CanSackPeople(n);
			if (msg == SellPeopleMessage.OK)
				player.People -= n;
			return msg;
		}
		#endregion

		#region Exchange
		/// <summary>
		/// Today's price of one diamond here.
		/// </summary>
		public int DiamondPrice
		{
			get { return GetPrice(Goods.Diamonds); }
		}

		public void SellDiamonds()
		{
			int n = player.AmountOfDiamonds;
			if (n == 0)
				return;
			player.ChangeCash(n * DiamondPrice);
			player.RemoveGoods(Goods.Diamonds, n);
			ReachAchievement(9);
		}
		#endregion
	}
}
