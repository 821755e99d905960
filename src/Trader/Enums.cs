/*
 * Shared definitions for the trading code: a two-int cash callback signature, plus enums for
 * goods, places, buildings, quests, travel events, player titles and operation results. Most enums
 * number their members from 0 in declaration order. The result enums list failure reasons first
 * and OK last, and Tutorials uses separate bits.
 */
using System;

namespace Trader
{
	#region Events definition

	/// <summary>
	/// Receives cash and delta; the shown code does not say whether cash is the value before or
	/// after delta.
	/// </summary>
	public delegate void CashChangedEventHandler(int cash, int delta);
	#endregion

	public enum DrinkType
	{
		SmallBeer = 0,
		MiddleBeer,
		BigBeer
	}

	public enum QuestType
	{
		Nothing = 0,
		Start,
		End,
	}

	public enum GoodsArr
	{
		MinPrice = 0,
		MaxPrice,
		Diff,
		Weight
	}

	public enum PricesArray
	{
		Price = 0,
		Trend,
		Percentage,
		Availability
	}

	public enum PlaceType
	{
		City = 0,
		Village,
		Port,
		Ruins,
		Mine
	}
		
	/// <summary>
	/// Eleven goods, numbered 0 (Food) to 10 (Diamonds).
	/// </summary>
	public enum Goods
	{
		Food = 0,
		Clothes,
		Leather,
		Tools,
		OliveOil,
		Carpets,
		Porcelain,
		Spices,
		Arms,
		Jewelry,
		Diamonds
	}

	public enum Bag
	{
		Qty = 0,
		PriceSum,
		AvgPrice
	}

	public enum EventType
	{
		NoEvent = 0,
		BridgeEvent,
		LandEvent,
		SeaEvent
	}

	public enum PlaceConnectionType
	{
		Land = 0,
		Bridge,
		Sea
	}
		
	public enum BuildingType
	{
		Bar = 0,
		Market,
		Exchange,
	}

	public enum QuestArray
	{
		PlaceId = 0,
		BuildingType,
		TextId,
		ReqQuest,
		GoldRew,
		PersonId,
		Type
	}

	public enum BeerManOffer
	{
		Info = 0,
		SpecialOffer,
		Map,
		Drunk,
		Default
	}
		
	public enum PlayerTitle
	{
		Beggar = 0,
		Hawker,
		Trader,
		RegisteredTrader,
		Citizen,
		GuildsMan,
		Merchant,
		Bourgeois,
		Nobleman,
		Aristocrat,
		/// <summary>
		/// WIN is 10, one past Aristocrat.
		/// </summary>
		WIN
	}

	public enum SpecialOfferArr
	{
		Town = 0,
		Good,
		UpDown
	}

	public enum TravelMessage
	{
		BridgeEvent = 0,
		BanditsEvent,
		ArmyEvent,
		BearEvent,
		WetRoadEvent,
		TreeEvent,
		WheelEvent,
		KrakenEvent,
		StormEvent,
		SandBankEvent,
		DiseaseEvent,
		NotEnoughCash,
		OK,
	}

	public enum CanBuyMessage
	{
		NoMoney = 0,
		NotEnoughSpace,
		NotAvailable,
		OK
	}

	public enum SellCartsMessage
	{
		NotEnoughCarts = 0,
		OK
	}

	public enum SellPeopleMessage
	{
		MinimalCount = 0,
		SellCartsFirst,
		OK
	}

	public enum SellItemMessage
	{
		NotEnoughInBag = 0,
		OK
	}

	public enum BuyCartMessage
	{
		NotEnoughGold = 0,
		NotEnoughPeople,
		OK
	}

	public enum BuyItemMessage
	{
		NotEnoughGold = 0,
		BeyondCartCapacity,
		NotEnoughGoodsInPlace,
		OK
	}

	public enum BuyPeopleMessage
	{
		NotEnoughGold = 0,
		OK
	}

	// The tutorials
	public enum Tutorials
	{
		/// <summary>
		/// Each value is a single power of two, so values combine bitwise: Tavern | Map gives 10.
		/// </summary>
		None = 0,
		Cantor = 1,
		Tavern = 2,
		Market = 4,
		Map = 8,
		MapTown = 16,

		/// <summary>
		/// Start values use bits 8 to 11, clear of the lower tutorial bits, so Cantor | CantorStart
		/// is 257.
		/// </summary>
		CantorStart = 256,
		TavernStart = 512,
		MarketStart = 1024,
		MapStart = 2048,
	}
}
