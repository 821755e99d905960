using System;
using VelroNor;

namespace Trader
{
	/// <summary>
	/// The fixed tables of the world: places, routes, goods, titles and the player's rules. Every
	/// per-place table has one row per place ID.
	/// </summary>
	public class TraderGlobals
	{
		public const int WIN_AMOUNT = 100000;
		public const int START_CASH = 500;
		public const int START_PLACE = 0;
		public const int MIN_PEOPLE = 1;
		public const int PEOPLE_PER_CART = 1;
		public const int CART_CAPACITY = 100;
		public const int CART_PRICE = 200;
		public const int CART_SELL_PRICE = 100;
		public const int HIRE_PRICE = 20;

		/// <summary>
		/// Row = place ID; columns: name message id, description message id, prefab name.
		/// </summary>
		public static string[,] towns =
		{
			{ "PLACE_0", "PLACE_0_D", "City_0" },
			{ "PLACE_1", "PLACE_1_D", "Village_0" },
			{ "PLACE_2", "PLACE_2_D", "Port_0" },
			{ "PLACE_3", "PLACE_3_D", "City_1" },
			{ "PLACE_4", "PLACE_4_D", "Village_1" },
			{ "PLACE_5", "PLACE_5_D", "Port_1" },
			{ "PLACE_6", "PLACE_6_D", "Mine" },
			{ "PLACE_7", "PLACE_7_D", "Ruins" },
		};

		public static readonly PlaceType[] placeTypes =
		{
			PlaceType.City, PlaceType.Village, PlaceType.Port, PlaceType.City,
			PlaceType.Village, PlaceType.Port, PlaceType.Mine, PlaceType.Ruins
		};

		/// <summary>
		/// Buildings per place type, [PlaceType, BuildingType]: Bar, Market, Exchange.
		/// </summary>
		public static readonly bool[,] buildings =
		{
			{ true, true, true },		// City
			{ true, true, false },		// Village
			{ true, true, true },		// Port
			{ false, false, false },	// Ruins
			{ false, false, false },	// Mine
		};

		/// <summary>
		/// Routes, usable both ways: place, place, PlaceConnectionType, days, toll.
		/// </summary>
		public static readonly int[,] routes =
		{
			{ 0, 1, (int)PlaceConnectionType.Land, 2, 5 },
			{ 0, 3, (int)PlaceConnectionType.Land, 4, 10 },
			{ 1, 2, (int)PlaceConnectionType.Bridge, 2, 15 },
			{ 2, 5, (int)PlaceConnectionType.Sea, 5, 40 },
			{ 3, 4, (int)PlaceConnectionType.Land, 2, 5 },
			{ 3, 6, (int)PlaceConnectionType.Land, 3, 10 },
			{ 4, 5, (int)PlaceConnectionType.Bridge, 2, 15 },
			{ 4, 7, (int)PlaceConnectionType.Land, 3, 10 },
		};

		/// <summary>
		/// Per good (GoodsArr columns): lowest and highest price, buy/sell spread, weight in kg.
		/// </summary>
		public static readonly int[,] goods =
		{
			{ 4, 12, 1, 10 },		// Food
			{ 15, 40, 3, 5 },		// Clothes
			{ 20, 50, 4, 8 },		// Leather
			{ 30, 80, 6, 10 },		// Tools
			{ 25, 60, 5, 12 },		// OliveOil
			{ 60, 150, 12, 15 },	// Carpets
			{ 80, 200, 15, 6 },		// Porcelain
			{ 100, 260, 20, 2 },	// Spices
			{ 150, 350, 30, 12 },	// Arms
			{ 300, 800, 60, 1 },	// Jewelry
			{ 500, 1500, 0, 0 },	// Diamonds
		};

		/// <summary>
		/// The stock each market returns to, [place, good]; 0 = bought but not sold there, -1 = not
		/// traded there. Diamonds go through the exchange only.
		/// </summary>
		public static readonly int[,] stock =
		{
			{ 20, 30, 0, 25, 0, 0, 0, 0, 10, 5, -1 },
			{ 50, 10, 30, 0, 20, -1, -1, -1, -1, -1, -1 },
			{ 20, 0, 0, 0, 30, 15, 15, 20, 0, 0, -1 },
			{ 0, 20, 0, 10, 0, 10, 0, 0, 20, 10, -1 },
			{ 40, 0, 20, 10, 0, -1, -1, -1, -1, -1, -1 },
			{ 30, 0, 20, 0, 0, 0, 20, 15, 0, 0, -1 },
			{ -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
			{ -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 },
		};

		/// <summary>
		/// Lowest fortune of each PlayerTitle, in rank order; the last one wins the game.
		/// </summary>
		public static readonly int[] titleThresholds =
		{
			0, 1000, 2500, 5000, 10000, 20000, 35000, 50000, 70000, 85000, WIN_AMOUNT
		};

		private static TraderGlobals instance;

		public static TraderGlobals Instance
		{
			get
			{
				if (instance == null)
					instance = new TraderGlobals();
				return instance;
			}
		}

		/// <summary>
		/// The 16 achievement names, read on each access so a language change shows at once.
		/// </summary>
		public string[] achievments
		{
			get
			{
				string[] texts = new string[16];
				for (int i = 0; i < texts.Length; i++)
					texts[i] = Localization.current["ACH_" + i];
				return texts;
			}
		}
	}
}
