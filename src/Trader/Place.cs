/*
 * Builds a map place from its ID by reading the TraderGlobals tables: the towns row gives the
 * message ids and prefab name, placeTypes gives the type, and the buildings table for that type
 * sets the Has flags. Name and Description are looked up through the current localization on each
 * read.
 */
using System;
using VelroNor;

namespace Trader
{
	/// <summary>
	/// A place of the map; its ID is the row of every TraderGlobals place table and the index of
	/// its map button.
	/// </summary>
	public class Place
	{
		public readonly int ID;
		public readonly string prefabName;
		public readonly PlaceType Type;
		public readonly bool isMineOrRuins;
		public readonly bool HasMarket;
		public readonly bool HasBar;
		public readonly bool HasExchange;
		public readonly Building Market;
		public readonly Building Exchange;
		public readonly Building Bar;

		internal Place(int id)
		{
			ID = id;
			prefabName = TraderGlobals.towns[id, 2];
			Type = TraderGlobals.placeTypes[id];
			isMineOrRuins = Type == PlaceType.Mine || Type == PlaceType.Ruins;
			HasBar = TraderGlobals.buildings[(int)Type, (int)BuildingType.Bar];
			HasMarket = TraderGlobals.buildings[(int)Type, (int)BuildingType.Market];
			HasExchange = TraderGlobals.buildings[(int)Type, (int)BuildingType.Exchange];
			// All three buildings are created even when a Has flag is false, so they are never
			// null; the flags tell whether the place really has one.
			Market = new Building(this, BuildingType.Market);
			Exchange = new Building(this, BuildingType.Exchange);
			Bar = new Building(this, BuildingType.Bar);
		}

		public string Name
		{
			// Read on each access, so a language change shows at once.
			get { return Localization.current[TraderGlobals.towns[ID, 0]]; }
		}

		public string Description
		{
			get { return Localization.current[TraderGlobals.towns[ID, 1]]; }
		}
	}
}
