using System;

namespace Trader
{
	/// <summary>
	/// A patron of the tavern: the portrait is frame 8 + imageId, dialog the story shown after a
	/// drink, mapCost the price of the map he offers.
	/// </summary>
	public class BeerMan
	{
		public string name;
		public string dialog;
		public int imageId;
		public int mapCost;
		public BeerManOffer offerType;
	}
}
