using System;
using System.Collections.Generic;
using System.IO;
using VelroNor;

namespace Trader
{
	/// <summary>
	/// Travel and its events, the end of the game, titles, tutorials, and this part's share of
	/// the save.
	/// </summary>
	public partial class TraderManager
	{
		/// <summary>
		/// Daily cost of a man and of a cart on the road, paid with the route's toll.
		/// </summary>
		private const int WAGE = 2;
		private const int UPKEEP = 1;
		private const int EVENT_CHANCE = 30;

		// Route bits of the event table, one per PlaceConnectionType.
		private const int LAND = 1;
		private const int BRIDGE = 2;
		private const int SEA = 4;

		// Event effects: extra days, a share of the cash, gold per cart, a man, a share of the
		// largest stack, a share of every good.
		private const int EV_DAYS = 0;
		private const int EV_CASH_PCT = 1;
		private const int EV_CASH_PER_CART = 2;
		private const int EV_MAN = 3;
		private const int EV_STACK_PCT = 4;
		private const int EV_ALL_PCT = 5;

		/// <summary>
		/// TravelMessage, routes it happens on, effect, amount. The text is EV_ + the message name.
		/// </summary>
		private static readonly int[,] events =
		{
			{ (int)TravelMessage.BanditsEvent, LAND | BRIDGE, EV_CASH_PCT, 20 },
			{ (int)TravelMessage.ArmyEvent, LAND | BRIDGE, EV_STACK_PCT, 20 },
			{ (int)TravelMessage.BearEvent, LAND | BRIDGE, EV_MAN, 1 },
			{ (int)TravelMessage.WetRoadEvent, LAND | BRIDGE, EV_DAYS, 1 },
			{ (int)TravelMessage.TreeEvent, LAND | BRIDGE, EV_DAYS, 1 },
			{ (int)TravelMessage.WheelEvent, LAND | BRIDGE, EV_CASH_PER_CART, 5 },
			{ (int)TravelMessage.BridgeEvent, BRIDGE, EV_STACK_PCT, 25 },
			{ (int)TravelMessage.KrakenEvent, SEA, EV_STACK_PCT, 50 },
			{ (int)TravelMessage.StormEvent, SEA, EV_ALL_PCT, 20 },
			{ (int)TravelMessage.SandBankEvent, SEA, EV_DAYS, 2 },
			{ (int)TravelMessage.DiseaseEvent, SEA, EV_MAN, 1 },
		};

		internal Tutorials tutorials;

		/// <summary>
		/// The player's Level when last reported by HasPlayerLevelChanged.
		/// </summary>
		internal int announcedLevel;

		internal bool[] visited;

		#region Travel
		private Connection FindConnection(int id)
		{
			foreach (Connection c in CurrentPlaceConnections)
				if (c.targetID == id)
					return c;
			return null;
		}

		/// <summary>
		/// The toll plus the wages and upkeep for every day of the route.
		/// </summary>
		private static int TravelCost(Connection c, int people, int carts)
		{
			return c.cost + c.days * (WAGE * people + UPKEEP * carts);
		}

		public bool CanTravelTo(int id)
		{
			Connection c = FindConnection(id);
			return c != null && player.Cash >= TravelCost(c, player.People, player.Carts);
		}

		public string GetTravelCostString(int id)
		{
			Connection c = FindConnection(id);
			return string.Format(Localization.current["M_TravelCost"], places[id].Name, c.days, TravelCost(c, player.People, player.Carts));
		}

		/// <summary>
		/// Refused, changing nothing, when the cost is more than the cash. Otherwise pays, maybe
		/// meets one event of the route's kind, lives the days and arrives.
		/// </summary>
		public TravelEvent TravelTo(int id)
		{
			Connection c = FindConnection(id);
			int cost = TravelCost(c, player.People, player.Carts);
			if (player.Cash < cost)
				return new TravelEvent(string.Format(Localization.current["EV_NoCash"], cost), TravelMessage.NotEnoughCash, EventType.NoEvent);

			player.ChangeCash(-cost);
			int days = c.days;
			TravelMessage msg = TravelMessage.OK;
			int loss = 0;
			string goodName = "";
			if (random.Next(100) < EVENT_CHANCE)
			{
				List<int> rows = new List<int>();
				for (int row = 0; row < events.GetLength(0); row++)
					if ((events[row, 1] & (1 << (int)c.type)) != 0)
						rows.Add(row);
				int ev = rows[random.Next(rows.Count)];
				loss = ApplyEvent(ev, ref days, ref goodName);
				// An event with nothing to take does not happen.
				if (loss > 0)
					msg = (TravelMessage)events[ev, 0];
			}
			for (int d = 0; d < days; d++)
			{
				player.Day++;
				AdvanceDay();
			}
			currentPlaceId = id;
			GenerateBeerMen();
			dug = false;

			visited[id] = true;
			ReachAchievement(2);
			if (c.type == PlaceConnectionType.Sea)
				ReachAchievement(3);
			if (Array.IndexOf(visited, false) < 0)
				ReachAchievement(14);

			string text;
			if (msg == TravelMessage.OK)
				text = string.Format(Localization.current["EV_OK"], CurrentPlace.Name, days);
			else
				text = string.Format(Localization.current["EV_" + msg], loss, CurrentPlace.Name, days, goodName);
			return new TravelEvent(text, msg, c.type == PlaceConnectionType.Sea ? EventType.SeaEvent : EventType.LandEvent);
		}

		/// <summary>
		/// Applies an event row and returns what it took (days, gold, men or units); 0 if nothing.
		/// </summary>
		private int ApplyEvent(int row, ref int days, ref string goodName)
		{
			int amount = events[row, 3];
			int loss = 0;
			switch (events[row, 2])
			{
				case EV_DAYS:
					days += amount;
					return amount;
				case EV_CASH_PCT:
					loss = Percent(player.Cash, amount);
					player.ChangeCash(-loss);
					return loss;
				case EV_CASH_PER_CART:
					loss = Math.Min(player.Cash, amount * player.Carts);
					player.ChangeCash(-loss);
					return loss;
				case EV_MAN:
					if (player.People <= TraderGlobals.MIN_PEOPLE)
						return 0;
					player.People--;
					return 1;
				case EV_STACK_PCT:
					int largest = 0;
					for (int g = 1; g < player.bag.GetLength(0); g++)
						if (player.GetQuantityOf((Goods)g) > player.GetQuantityOf((Goods)largest))
							largest = g;
					loss = Percent(player.GetQuantityOf((Goods)largest), amount);
					player.RemoveGoods((Goods)largest, loss);
					goodName = Localization.current["I_" + largest];
					return loss;
				default:
					for (int g = 0; g < player.bag.GetLength(0); g++)
					{
						int n = Percent(player.GetQuantityOf((Goods)g), amount);
						player.RemoveGoods((Goods)g, n);
						loss += n;
					}
					return loss;
			}
		}

		/// <summary>
		/// pct percent of value, at least 1 unless value is 0.
		/// </summary>
		private static int Percent(int value, int pct)
		{
			return value == 0 ? 0 : Math.Max(1, value * pct / 100);
		}
		#endregion

		#region End of the game, titles
		/// <summary>
		/// Stranded: even after what this place allows (selling every good its market buys; at an
		/// exchange the diamonds and the carts that CanSellCarts then allows; at a tavern dismissing
		/// the men that CanSackPeople then allows), the cheapest route cannot be paid.
		/// </summary>
		public bool IsGameOver
		{
			get
			{
				if (HaveWon)
					return false;
				int worth = player.Cash, load = player.Load, carts = player.Carts, people = player.People;
				for (int g = 0; g < (int)Goods.Diamonds; g++)
				{
					worth += GetMaxSell((Goods)g) * GetSellPrice((Goods)g);
					load -= GetMaxSell((Goods)g) * GetWeight((Goods)g);
				}
				if (CurrentPlace.HasExchange)
				{
					while (carts > 1 && load <= (carts - 1) * TraderGlobals.CART_CAPACITY)
						carts--;
					worth += player.AmountOfDiamonds * DiamondPrice + (player.Carts - carts) * TraderGlobals.CART_SELL_PRICE;
				}
				if (CurrentPlace.HasBar)
					people = Math.Min(people, Math.Max(TraderGlobals.MIN_PEOPLE, carts * TraderGlobals.PEOPLE_PER_CART));
				int cheapest = int.MaxValue;
				foreach (Connection c in CurrentPlaceConnections)
					cheapest = Math.Min(cheapest, TravelCost(c, people, carts));
				return worth < cheapest;
			}
		}

		public bool HaveWon
		{
			get
			{
				bool won = player.ValueOfCashAndBag >= GetWinCashAmount();
				if (won)
					ReachAchievement(15);
				return won;
			}
		}

		/// <summary>
		/// Needs no game.
		/// </summary>
		public int GetWinCashAmount()
		{
			return TraderGlobals.WIN_AMOUNT;
		}

		public string PlayerLevelName
		{
			get { return Localization.current["TITLE_" + (int)player.Title]; }
		}

		/// <summary>
		/// True once for each rise of the title; a fall is noted silently.
		/// </summary>
		public bool HasPlayerLevelChanged()
		{
			int level = player.Level;
			bool rose = level > announcedLevel;
			announcedLevel = level;
			if (rose && player.Title >= PlayerTitle.Citizen)
				ReachAchievement(12);
			if (rose && player.Title >= PlayerTitle.Nobleman)
				ReachAchievement(13);
			return rose;
		}
		#endregion

		#region Tutorials
		public bool IsTutorialFinished(Tutorials t)
		{
			return (tutorials & t) == t;
		}

		public void SetTutorialFinished(Tutorials t)
		{
			tutorials |= t;
		}
		#endregion

		#region Save
		partial void ResetJourneyState()
		{
			tutorials = Tutorials.None;
			announcedLevel = player.Level;
			questStates = new int[quests.GetLength(0)];
			visited = new bool[places.Length];
			visited[currentPlaceId] = true;
			dug = false;
			GenerateBeerMen();
		}

		partial void SaveJourneyState(BinaryWriter writer)
		{
			writer.Write((int)tutorials);
			writer.Write(announcedLevel);
			writer.Write(dug);
			foreach (int state in questStates)
				writer.Write(state);
			foreach (bool v in visited)
				writer.Write(v);
		}

		/// <summary>
		/// The patrons are not saved: a loaded game meets new ones.
		/// </summary>
		partial void LoadJourneyState(BinaryReader reader)
		{
			tutorials = (Tutorials)reader.ReadInt32();
			announcedLevel = reader.ReadInt32();
			dug = reader.ReadBoolean();
			questStates = new int[quests.GetLength(0)];
			for (int i = 0; i < questStates.Length; i++)
				questStates[i] = reader.ReadInt32();
			visited = new bool[places.Length];
			for (int i = 0; i < visited.Length; i++)
				visited[i] = reader.ReadBoolean();
			GenerateBeerMen();
		}
		#endregion
	}
}
