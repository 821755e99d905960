namespace VelroNor
{
	/// <summary>
	/// The dialog a tutorial popup returns to; the values are GameDialogs ids.
	/// </summary>
	public enum TutorialPopupTypes
	{
		Map = 0,
		Town = 1,
		Tavern = 2
	}
}
