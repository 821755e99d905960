namespace VelroNor
{
	/// <summary>
	/// Specifies whether the animation has to be pingponged or should it just loop.
	/// </summary>
	public enum WrapMode
	{
		/// <summary>
		/// Once and Clamp share value 1, so they cannot be told apart. The values are powers of
		/// two, but no combination of them has a name of its own.
		/// </summary>
		Default = 0,        //	When calling CrossFade, the animation is played once
		Once = 1,           //	or .Clamp - identical to .Once
		Clamp = 1,
		Loop = 2,           //	When calling CrossFade, the animation is played in loop
		PingPong = 4,       //	When calling CrossFade, the animation is played in PingPong
		ClampForever = 8    //	Plays back the animation. When it reaches the end, it will keep playing the last frame and never stop.
	}	
}
