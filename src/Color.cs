/*
 * Supplies a fixed palette of named colors as Vector4 values whose X, Y, Z and W hold red, green,
 * blue and alpha as floats from 0 to 1, plus helpers that convert such a color for other uses.
 * Every property getter builds a new Vector4 on each read, so no state is shared and a caller may
 * alter the value it receives without changing what later reads return. AsVector3 drops the alpha
 * channel, while the two ToBytes overloads scale all four channels to bytes from 0 to 255. The
 * array-returning ToBytes allocates a four-byte array and hands it to the overload that fills a
 * caller-supplied array, so both overloads produce identical bytes.
 */
using Sce.PlayStation.Core;

namespace VelroNor
{
    /// <summary>
    /// Color helper class for known CLR colors.
    /// </summary>
	public static class Color
	{
	    /// <summary>
	    /// TransparentBlack and Transparent hold the same value: all four channels are zero.
	    /// </summary>
	    public static Vector4 TransparentBlack { get { return new Vector4(  0.000000f,  0.000000f,  0.000000f,  0.000000f); } }
		public static Vector4 Transparent { get { return new Vector4(  0.000000f,  0.000000f,  0.000000f,  0.000000f); } }
		/// <summary>
		/// Same zero alpha as Transparent, but with RGB at 1. Interpolating a color toward this one
		/// moves its RGB toward white as it fades, whereas interpolating toward Transparent moves
		/// RGB toward black.
		/// </summary>
		public static Vector4 TransparentWhite { get { return new Vector4(  1.000000f,  1.000000f,  1.000000f,  0.000000f); } }
	    /// <summary>
	    /// Each opaque entry stores a whole-byte channel value divided by 255, with alpha fixed at
	    /// 1. For example, 0.9411765 is 240/255, so ToBytes turns it back into 240.
	    /// </summary>
	    public static Vector4 AliceBlue { get { return new Vector4( 0.9411765f, 0.972549f, 1, 1); } }
	    public static Vector4 AntiqueWhite { get { return new Vector4( 0.98039216f, 0.92156863f, 0.84313726f, 1); } }
	    /// <summary>
	    /// Aqua and Cyan (below) have identical channels (0, 1, 1, 1), so either name yields the
	    /// same color.
	    /// </summary>
	    public static Vector4 Aqua { get { return new Vector4( 0, 1, 1, 1); } }
	    public static Vector4 Aquamarine { get { return new Vector4( 0.49803922f, 1, 0.83137256f, 1); } }
	    public static Vector4 Azure { get { return new Vector4( 0.9411765f, 1, 1, 1); } }
	    public static Vector4 Beige { get { return new Vector4( 0.9607843f, 0.9607843f, 0.8627451f, 1); } }
	    public static Vector4 Bisque { get { return new Vector4( 1, 0.89411765f, 0.76862746f, 1); } }
	    public static Vector4 Black { get { return new Vector4( 0, 0, 0, 1); } }
	    public static Vector4 BlanchedAlmond { get { return new Vector4( 1, 0.92156863f, 0.8039216f, 1); } }
	    public static Vector4 Blue { get { return new Vector4( 0, 0, 1, 1); } }
	    public static Vector4 BlueViolet { get { return new Vector4( 0.5411765f, 0.16862746f, 0.8862745f, 1); } }
	    public static Vector4 Brown { get { return new Vector4( 0.64705884f, 0.16470589f, 0.16470589f, 1); } }
	    public static Vector4 BurlyWood { get { return new Vector4( 0.87058824f, 0.72156864f, 0.5294118f, 1); } }
	    public static Vector4 CadetBlue { get { return new Vector4( 0.37254903f, 0.61960787f, 0.627451f, 1 ); } }
	    public static Vector4 Chartreuse { get { return new Vector4( 0.49803922f, 1, 0, 1); } }
	    public static Vector4 Chocolate { get { return new Vector4( 0.8235294f, 0.4117647f, 0.11764706f, 1); } }
	    public static Vector4 Coral { get { return new Vector4( 1, 0.49803922f, 0.3137255f, 1); } }
	    public static Vector4 CornflowerBlue { get { return new Vector4( 0.39215687f, 0.58431375f, 0.92941177f, 1); } }
	    public static Vector4 Cornsilk { get { return new Vector4( 1, 0.972549f, 0.8627451f, 1); } }
	    public static Vector4 Crimson { get { return new Vector4( 0.8627451f, 0.078431375f, 0.23529412f, 1); } }
	    public static Vector4 Cyan { get { return new Vector4( 0, 1, 1, 1); } }
	    public static Vector4 DarkBlue { get { return new Vector4( 0, 0, 0.54509807f, 1); } }
	    public static Vector4 DarkCyan { get { return new Vector4( 0, 0.54509807f, 0.54509807f, 1); } }
	    public static Vector4 DarkGoldenrod { get { return new Vector4( 0.72156864f, 0.5254902f, 0.043137256f, 1 ); } }
        /// <summary>
        /// DarkGray is 169/255 per channel, which makes it lighter than Gray (128/255). Picking a
        /// gray by its name alone therefore gives a reversed order of brightness.
        /// </summary>
        public static Vector4 DarkGray { get { return new Vector4( 0.6627451f, 0.6627451f, 0.6627451f, 1); } }
	    public static Vector4 DarkGreen { get { return new Vector4( 0, 0.39215687f, 0, 1); } }
	    public static Vector4 DarkKhaki { get { return new Vector4( 0.7411765f, 0.7176471f, 0.41960785f, 1); } }
	    public static Vector4 DarkMagenta { get { return new Vector4( 0.54509807f, 0, 0.54509807f, 1); } }
	    public static Vector4 DarkOliveGreen { get { return new Vector4( 0.33333334f, 0.41960785f, 0.18431373f, 1); } }
	    public static Vector4 DarkOrange { get { return new Vector4( 1, 0.54901963f, 0, 1); } }
	    public static Vector4 DarkOrchid { get { return new Vector4( 0.6f, 0.19607843f, 0.8f, 1); } }
	    public static Vector4 DarkRed { get { return new Vector4( 0.54509807f, 0, 0, 1); } }
	    public static Vector4 DarkSalmon { get { return new Vector4( 0.9137255f, 0.5882353f, 0.47843137f, 1); } }
	    public static Vector4 DarkSeaGreen { get { return new Vector4( 0.56078434f, 0.7372549f, 0.54509807f, 1); } }
	    public static Vector4 DarkSlateBlue { get { return new Vector4( 0.28235295f, 0.23921569f, 0.54509807f, 1 ); } }
	    public static Vector4 DarkSlateGray { get { return new Vector4( 0.18431373f, 0.30980393f, 0.30980393f, 1); } }
	    public static Vector4 DarkTurquoise { get { return new Vector4( 0, 0.80784315f, 0.81960785f, 1 ); } }
	    public static Vector4 DarkViolet { get { return new Vector4( 0.5803922f, 0, 0.827451f, 1); } }
	    public static Vector4 DeepPink { get { return new Vector4( 1, 0.078431375f, 0.5764706f, 1); } }
	    public static Vector4 DeepSkyBlue { get { return new Vector4( 0, 0.7490196f, 1, 1); } }
	    public static Vector4 DimGray { get { return new Vector4( 0.4117647f, 0.4117647f, 0.4117647f, 1 ); } }
	    public static Vector4 DodgerBlue { get { return new Vector4( 0.11764706f, 0.5647059f, 1, 1); } }
	    public static Vector4 Firebrick { get { return new Vector4( 0.69803923f, 0.13333334f, 0.13333334f, 1); } }
	    public static Vector4 FloralWhite { get { return new Vector4( 1, 0.98039216f, 0.9411765f, 1); } }
	    public static Vector4 ForestGreen { get { return new Vector4( 0.13333334f, 0.54509807f, 0.13333334f, 1 ); } }
	    /// <summary>
	    /// Fuchsia and Magenta share the value (1, 0, 1, 1).
	    /// </summary>
	    public static Vector4 Fuchsia { get { return new Vector4( 1, 0, 1, 1 ); } }
	    public static Vector4 Gainsboro { get { return new Vector4( 0.8627451f, 0.8627451f, 0.8627451f, 1); } }
	    public static Vector4 GhostWhite { get { return new Vector4( 0.972549f, 0.972549f, 1, 1); } }
	    public static Vector4 Gold { get { return new Vector4( 1, 0.84313726f, 0, 1); } }
	    public static Vector4 Goldenrod { get { return new Vector4( 0.85490197f, 0.64705884f, 0.1254902f, 1 ); } }
	    /// <summary>
	    /// 0.5019608 is 128/255. The same value appears in Green, Maroon, Navy, Olive, Purple and
	    /// Teal, so those entries map back to exactly 128 in ToBytes.
	    /// </summary>
	    public static Vector4 Gray { get { return new Vector4( 0.5019608f, 0.5019608f, 0.5019608f, 1 ); } }
	    /// <summary>
	    /// Green is only half-intensity on the green channel. The full-intensity pure green is
	    /// Lime.
	    /// </summary>
	    public static Vector4 Green { get { return new Vector4( 0, 0.5019608f, 0, 1 ); } }
	    public static Vector4 GreenYellow { get { return new Vector4( 0.6784314f, 1, 0.18431373f, 1); } }
	    public static Vector4 Honeydew { get { return new Vector4( 0.9411765f, 1, 0.9411765f, 1); } }
	    public static Vector4 HotPink { get { return new Vector4( 1, 0.4117647f, 0.7058824f, 1); } }
	    public static Vector4 IndianRed { get { return new Vector4( 0.8039216f, 0.36078432f, 0.36078432f, 1); } }
	    public static Vector4 Indigo { get { return new Vector4( 0.29411766f, 0, 0.50980395f, 1); } }
	    public static Vector4 Ivory { get { return new Vector4( 1, 1, 0.9411765f, 1); } }
	    public static Vector4 Khaki { get { return new Vector4( 0.9411765f, 0.9019608f, 0.54901963f, 1); } }
	    public static Vector4 Lavender { get { return new Vector4( 0.9019608f, 0.9019608f, 0.98039216f, 1); } }
	    public static Vector4 LavenderBlush { get { return new Vector4( 1, 0.9411765f, 0.9607843f, 1); } }
	    public static Vector4 LawnGreen { get { return new Vector4( 0.4862745f, 0.9882353f, 0, 1); } }
	    public static Vector4 LemonChiffon { get { return new Vector4( 1, 0.98039216f, 0.8039216f, 1); } }
	    public static Vector4 LightBlue { get { return new Vector4( 0.6784314f, 0.84705883f, 0.9019608f, 1); } }
	    public static Vector4 LightCoral { get { return new Vector4( 0.9411765f, 0.5019608f, 0.5019608f, 1); } }
	    public static Vector4 LightCyan { get { return new Vector4( 0.8784314f, 1, 1, 1); } }
	    public static Vector4 LightGoldenrodYellow { get { return new Vector4( 0.98039216f, 0.98039216f, 0.8235294f, 1); } }
	    public static Vector4 LightGreen { get { return new Vector4( 0.5647059f, 0.93333334f, 0.5647059f, 1); } }
	    public static Vector4 LightGray { get { return new Vector4( 0.827451f, 0.827451f, 0.827451f, 1); } }
	    public static Vector4 LightPink { get { return new Vector4( 1, 0.7137255f, 0.75686276f, 1); } }
	    public static Vector4 LightSalmon { get { return new Vector4( 1, 0.627451f, 0.47843137f, 1); } }
	    public static Vector4 LightSeaGreen { get { return new Vector4( 0.1254902f, 0.69803923f, 0.6666667f, 1); } }
	    public static Vector4 LightSkyBlue { get { return new Vector4( 0.5294118f, 0.80784315f, 0.98039216f, 1); } }
	    public static Vector4 LightSlateGray { get { return new Vector4( 0.46666667f, 0.53333336f, 0.6f, 1 ); } }
	    public static Vector4 LightSteelBlue { get { return new Vector4( 0.6901961f, 0.76862746f, 0.87058824f, 1 ); } }
	    public static Vector4 LightYellow { get { return new Vector4( 1, 1, 0.8784314f, 1); } }
	    public static Vector4 Lime { get { return new Vector4( 0, 1, 0, 1 ); } }
	    public static Vector4 LimeGreen { get { return new Vector4( 0.19607843f, 0.8039216f, 0.19607843f, 1 ); } }
	    public static Vector4 Linen { get { return new Vector4( 0.98039216f, 0.9411765f, 0.9019608f, 1); } }
	    public static Vector4 Magenta { get { return new Vector4( 1, 0, 1, 1 ); } }
	    public static Vector4 Maroon { get { return new Vector4( 0.5019608f, 0, 0, 1 ); } }
	    public static Vector4 MediumAquamarine { get { return new Vector4( 0.4f, 0.8039216f, 0.6666667f, 1); } }
	    public static Vector4 MediumBlue { get { return new Vector4( 0, 0, 0.8039216f, 1 ); } }
	    public static Vector4 MediumOrchid { get { return new Vector4( 0.7294118f, 0.33333334f, 0.827451f, 1); } }
	    public static Vector4 MediumPurple { get { return new Vector4( 0.5764706f, 0.4392157f, 0.85882354f, 1); } }
	    public static Vector4 MediumSeaGreen { get { return new Vector4( 0.23529412f, 0.7019608f, 0.44313726f, 1); } }
	    public static Vector4 MediumSlateBlue { get { return new Vector4( 0.48235294f, 0.40784314f, 0.93333334f, 1 ); } }
	    public static Vector4 MediumSpringGreen { get { return new Vector4( 0, 0.98039216f, 0.6039216f, 1 ); } }
	    public static Vector4 MediumTurquoise { get { return new Vector4( 0.28235295f, 0.81960785f, 0.8f, 1); } }
	    public static Vector4 MediumVioletRed { get { return new Vector4( 0.78039217f, 0.08235294f, 0.52156866f, 1 ); } }
	    public static Vector4 MidnightBlue { get { return new Vector4( 0.09803922f, 0.09803922f, 0.4392157f, 1 ); } }
	    public static Vector4 MintCream { get { return new Vector4( 0.9607843f, 1, 0.98039216f, 1); } }
	    public static Vector4 MistyRose { get { return new Vector4( 1, 0.89411765f, 0.88235295f, 1); } }
	    public static Vector4 Moccasin { get { return new Vector4( 1, 0.89411765f, 0.70980394f, 1); } }
	    public static Vector4 NavajoWhite { get { return new Vector4( 1, 0.87058824f, 0.6784314f, 1); } }
	    public static Vector4 Navy { get { return new Vector4( 0, 0, 0.5019608f, 1 ); } }
	    public static Vector4 OldLace { get { return new Vector4( 0.99215686f, 0.9607843f, 0.9019608f, 1); } }
	    public static Vector4 Olive { get { return new Vector4( 0.5019608f, 0.5019608f, 0, 1 ); } }
	    public static Vector4 OliveDrab { get { return new Vector4( 0.41960785f, 0.5568628f, 0.13725491f, 1 ); } }
	    public static Vector4 Orange { get { return new Vector4( 1, 0.64705884f, 0, 1); } }
	    public static Vector4 OrangeRed { get { return new Vector4( 1, 0.27058825f, 0, 1 ); } }
	    public static Vector4 Orchid { get { return new Vector4( 0.85490197f, 0.4392157f, 0.8392157f, 1); } }
	    public static Vector4 PaleGoldenrod { get { return new Vector4( 0.93333334f, 0.9098039f, 0.6666667f, 1 ); } }
	    public static Vector4 PaleGreen { get { return new Vector4( 0.59607846f, 0.9843137f, 0.59607846f, 1 ); } }
	    public static Vector4 PaleTurquoise { get { return new Vector4( 0.6862745f, 0.93333334f, 0.93333334f, 1); } }
	    public static Vector4 PaleVioletRed { get { return new Vector4( 0.85882354f, 0.4392157f, 0.5764706f, 1); } }
	    public static Vector4 PapayaWhip { get { return new Vector4( 1, 0.9372549f, 0.8352941f, 1); } }
	    public static Vector4 PeachPuff { get { return new Vector4( 1, 0.85490197f, 0.7254902f, 1); } }
	    public static Vector4 Peru { get { return new Vector4( 0.8039216f, 0.52156866f, 0.24705882f, 1); } }
	    public static Vector4 Pink { get { return new Vector4( 1, 0.7529412f, 0.79607844f, 1); } }
	    public static Vector4 Plum { get { return new Vector4( 0.8666667f, 0.627451f, 0.8666667f, 1); } }
	    public static Vector4 PowderBlue { get { return new Vector4( 0.6901961f, 0.8784314f, 0.9019608f, 1); } }
	    public static Vector4 Purple { get { return new Vector4( 0.5019608f, 0, 0.5019608f, 1 ); } }
	    public static Vector4 Red { get { return new Vector4( 1, 0, 0, 1 ); } }
	    public static Vector4 RosyBrown { get { return new Vector4( 0.7372549f, 0.56078434f, 0.56078434f, 1); } }
	    public static Vector4 RoyalBlue { get { return new Vector4( 0.25490198f, 0.4117647f, 0.88235295f, 1 ); } }
	    public static Vector4 SaddleBrown { get { return new Vector4( 0.54509807f, 0.27058825f, 0.07450981f, 1 ); } }
	    public static Vector4 Salmon { get { return new Vector4( 0.98039216f, 0.5019608f, 0.44705883f, 1); } }
	    public static Vector4 SandyBrown { get { return new Vector4( 0.95686275f, 0.6431373f, 0.3764706f, 1); } }
	    public static Vector4 SeaGreen { get { return new Vector4( 0.18039216f, 0.54509807f, 0.34117648f, 1 ); } }
	    public static Vector4 SeaShell { get { return new Vector4( 1, 0.9607843f, 0.93333334f, 1); } }
	    public static Vector4 Sienna { get { return new Vector4( 0.627451f, 0.32156864f, 0.1764706f, 1); } }
	    public static Vector4 Silver { get { return new Vector4( 0.7529412f, 0.7529412f, 0.7529412f, 1); } }
	    public static Vector4 SkyBlue { get { return new Vector4( 0.5294118f, 0.80784315f, 0.92156863f, 1); } }
	    public static Vector4 SlateBlue { get { return new Vector4( 0.41568628f, 0.3529412f, 0.8039216f, 1 ); } }
	    public static Vector4 SlateGray { get { return new Vector4( 0.4392157f, 0.5019608f, 0.5647059f, 1); } }
	    public static Vector4 Snow { get { return new Vector4( 1, 0.98039216f, 0.98039216f, 1); } }
	    public static Vector4 SpringGreen { get { return new Vector4( 0, 1, 0.49803922f, 1 ); } }
	    public static Vector4 SteelBlue { get { return new Vector4( 0.27450982f, 0.50980395f, 0.7058824f, 1 ); } }
	    public static Vector4 Tan { get { return new Vector4( 0.8235294f, 0.7058824f, 0.54901963f, 1); } }
	    public static Vector4 Teal { get { return new Vector4( 0, 0.5019608f, 0.5019608f, 1 ); } }
	    public static Vector4 Thistle { get { return new Vector4( 0.84705883f, 0.7490196f, 0.84705883f, 1); } }
	    public static Vector4 Tomato { get { return new Vector4( 1, 0.3882353f, 0.2784314f, 1); } }
	    public static Vector4 Turquoise { get { return new Vector4( 0.2509804f, 0.8784314f, 0.8156863f, 1); } }
	    public static Vector4 Violet { get { return new Vector4( 0.93333334f, 0.50980395f, 0.93333334f, 1); } }
	    public static Vector4 Wheat { get { return new Vector4( 0.9607843f, 0.87058824f, 0.7019608f, 1); } }
	    /// <summary>
	    /// White and Black are the only entries whose channels are all 1 or, apart from alpha, all
	    /// 0. Transparent and TransparentWhite differ from them only in alpha.
	    /// </summary>
	    public static Vector4 White { get { return new Vector4( 1, 1, 1, 1 ); } }
	    public static Vector4 WhiteSmoke { get { return new Vector4( 0.9607843f, 0.9607843f, 0.9607843f, 1); } }
	    public static Vector4 Yellow { get { return new Vector4( 1, 1, 0, 1 ); } }
	    public static Vector4 YellowGreen { get { return new Vector4( 0.6039216f, 0.8039216f, 0.19607843f, 1 ); } }

	    /// <summary>
	    /// Returns the red, green and blue channels and discards W. The ref parameter only reads
	    /// the value, but C# does not let a property be passed by ref, so the caller must first
	    /// copy one of the properties above into a local variable.
	    /// </summary>
	    public static Vector3 AsVector3(ref Vector4 color)
	    {
	        // Alpha is lost here, so converting a color back to Vector4 afterwards needs an alpha
	        // value supplied by the caller.
	        return new Vector3( color.X, color.Y, color.Z );
	    }

		/// <summary>
		/// Writes the color into the first four slots of an existing array in R, G, B, A order and
		/// leaves any further slots as they were. The array must be non-null with a length of at
		/// least 4, or the indexing throws. The array reference itself is never reassigned, so the
		/// caller's array is the one that receives the bytes.
		/// </summary>
		public static void ToBytes( ref Vector4 color, ref byte[] byteColor )
		{
			// The cast truncates instead of rounding. For example, 0.5019608f * 255 is about
			// 128.0000004 and becomes 128, while a channel of 0.5f gives 127.5 and becomes 127.
			// Only values from 0 to 1 are guaranteed to land in 0 to 255. For values outside that
			// range, the result of this cast is not defined.
			byteColor[0] = (byte)( color.X * 255.0f );
			byteColor[1] = (byte)( color.Y * 255.0f );
			byteColor[2] = (byte)( color.Z * 255.0f );
			// Alpha uses the same scaling, so an opaque color (W = 1) gives 255 and any of the
			// transparent entries gives 0.
			byteColor[3] = (byte)( color.W * 255.0f );
		}

		/// <summary>
		/// Convenience form that returns a new array on every call. Repeated per-frame use
		/// therefore allocates each time, whereas the other overload can refill one reused array.
		/// </summary>
		public static byte[] ToBytes( ref Vector4 color )
		{
			// Exactly four bytes, which matches the four indexes the filling overload writes.
			byte[] byteColor = new byte[ 4 ];
			// Delegates to the filling overload so that both forms share one conversion and its
			// truncation behavior.
			ToBytes( ref color, ref byteColor );
			return byteColor;
		}
	}
}
