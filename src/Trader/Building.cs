using System;

namespace Trader
{
	/// <summary>
	/// A building of a place; an inert one stands where the place has none, so it is never null.
	/// </summary>
	public partial class Building
	{
		internal readonly Place place;
		internal readonly BuildingType type;

		internal Building(Place place, BuildingType type)
		{
			this.place = place;
			this.type = type;
		}
	}
}
