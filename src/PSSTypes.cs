/*
 * Shared enums and one easing delegate for behaviours, dialogs, cameras, alignment, music and
 * player preferences.
 */
using System;

namespace VelroNor {

	/// <summary>
	/// The members are single bits, so 3 means both Finished and Shown. Without the Flags
	/// attribute, ToString of 3 prints the number.
	/// </summary>
	public enum AchFlags
	{
		Finished = 1 << 0,
		Shown = 1 << 1
	}

	
	public enum ExecuteMode
	{
		Game,
		MovieOnly,
		SingleScene
	}
	
	public enum Geometry
	{
		Position,
		Normal,
		Uv,
		Uv2,
		Color,
		ColorByte
	}
	
	public enum PSSMonoBehaviourType
	{
		/// <summary>
		/// Every member has an explicit value, so reordering the members changes no number.
		/// </summary>
		AdjustPlacement = 0,
		ScreenCollider = 1,
		Button = 2,
		CreditsPopup = 3,
		MainButtons = 4,
		LevelOptions = 5,
		Map = 6,
		Town = 7,
		Tavern = 8,
		Market = 9,
		Cantor = 10,
		Tilebar = 11,
		Calculator = 12,
		SellDiamonds = 13,
		BuyCartPopup = 14,
		SellCartPopup = 15,
		FireManPopup = 16,
		HireManPopup = 17,
		BuyBeerPopup = 18,
		BeerBoughtPopup = 19,
		QuestLogPopup = 20,
		SaveGamePopup = 21,
		QuestPopup = 22,
		TileAchievementPopup = 23,
		TravelPopup = 24,
		SearchPopup = 25,
		SellBuyGoodsPopup = 26,
		TraderSlideShow = 27,
		LanguagePopup = 28,
		LoadGamePopup = 29,
		NewGamePopup = 30,
		NoGoodsPopup = 31,
		TutorialPopup = 32,
		HelpPopup = 33,
		ScoreEmitter = 34,
		StatsPopup = 35,
		TraderMenu = 36,
		TraderGame = 37,
	}

	public enum GameObjectType
	{	
		GameObject,
		Camera,
		SpriteText,
		Sprite,
		MapWater
	}

	public enum ResourceObjectType : int
	{
		Texture,
		AudioClip,
		VertexBuffer,
		Other
	}

	public enum Anchor_Pos : int
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	/// <summary>
	/// Skybox is 1, SolidColor 2, Color also 2, Depth 3 and Nothing 4. Color and SolidColor are the
	/// same value, so a switch cannot hold cases for both.
	/// </summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor,
		Color = 2,
		Depth,
		Nothing,
	}

	public enum FadeMode
	{
		In,
		Out
	}

	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}
	
	public enum CalculatorMode
	{
		Sell,
		Buy
	}

	public enum CalculatorText
	{
		Amount,
		Weight,
		Price
	}
	
	public enum MenuDialog
	{
		/// <summary>
		/// None is -1, so MainButtons is 0 and HelpPopup is 5.
		/// </summary>
		None = -1,
		MainButtons,
		CreditsPopup,
		LoadGamePopup,
		LanguageSelect,
		NewGamePopup,
		HelpPopup,
	}
	
	public enum GameDialogs
	{
		/// <summary>
		/// None is -1, Map is 0 and Scroll is 23. These numbers do not line up with
		/// PSSMonoBehaviourType: Market is 4 here but 9 there.
		/// </summary>
		None = -1,
		Map,
		Town,
		Tavern,
		Cantor,
		Market,
		Calculator,
		SellDiamonds,
		BuyCartPopup,
		SellCartPopup,
		FireManPopup,
		HireManPopup,
		BuyBeerPopup,
		BeerBoughtPopup,
		QuestLogPopup,
		SaveGamePopup,
		QuestPopup,
		TravelPopup,
		TitleAchievementPopup,
		SearchMineRuins,
		SellBuyGoodsPopup,
		NoGoodsPopup,
		TutorialPopup,
		Popup,
		Scroll
	}

	public enum Ease
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseOutInQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCubic,
		EaseOutInCubic,
		EaseInQuart,
		EaseOutQuart,
		EaseInOutQuart,
		EaseOutInQuart,
		EaseInQuint,
		EaseOutQuint,
		EaseInOutQuint,
		EaseOutInQuint,
		EaseInSine,
		EaseOutSine,
		EaseInOutSine,
		EaseOutInSine,
		EaseInExpo,
		EaseOutExpo,
		EaseInOutExpo,
		EaseOutInExpo,
		EaseInCirc,
		EaseOutCirc,
		EaseInOutCirc,
		EaseOutInCirc,
		EaseInElastic,
		EaseOutElastic,
		EaseInOutElastic,
		EaseOutInElastic,
		EaseInBack,
		EaseOutBack,
		EaseInOutBack,
		EaseOutInBack,
		EaseInBounce,
		EaseOutBounce,
		EaseInOutBounce,
		EaseOutInBounce,
	}

	/// <summary>
	/// Represents an Ease function, which can be used for easing calculations.
	/// </summary>
	public delegate float EaseFloat (float time, float valueStart, float valueEnd, float duration);

	/// <summary>
	/// Game.Update acts only on FadeIn; Nothing and FadeOut leave the volume unchanged.
	/// </summary>
	public enum BgmState
	{
		Nothing,
		FadeIn,
		FadeOut,
	}
	
	public enum MarketScenery
	{
		Bkg
	}
	
	public enum CantorScenery
	{
		Body,
		Head,
		Bkg
	}
	
	public enum CantorButtonType
	{
		Back,
		Dimonds,
		BuyCart,
		SellCart,
	}

	/// <summary>
	/// AudioEnabled is read when SoundSystem is constructed; both bits together make 3.
	/// </summary>
	[Flags]
	public enum PlayerPrefsFlags
	{
		LanguageForced	= 1 << 0,
		AudioEnabled = 1 << 1,
	}
}
