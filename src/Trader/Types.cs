using System;

namespace Trader
{
	/// <summary>
	/// One row of the market list; entry i is (Goods)i.
	/// </summary>
	public class PriceListItem
	{
		public string name;
		public bool isAvailable;
		public int price;
		public int sellPrice;
		public int youHave;
		public int avgPrice;
	}

	/// <summary>
	/// Header of a save slot: time is a DateTime.ToBinary value, place a row of TraderGlobals.towns.
	/// </summary>
	public class SaveGameInfo
	{
		public long time;
		public int place;
		public int day;
		public int gold;
	}

	/// <summary>
	/// A route from the current place; cost is the toll, paid on top of the daily wages.
	/// </summary>
	public class Connection
	{
		public int targetID;
		public PlaceConnectionType type;
		public int days;
		public int cost;
	}
}
