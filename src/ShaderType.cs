/*
 * Ten shader kinds, numbered 0 to 9 in declaration order.
 */
namespace VelroNor
{
	public enum ShaderType
	{
		Unlit,
		UnlitAlpha,
		UnlitAlphaOpacity,
		Texture,
		VertexLit,
		Trail,
		VertexLightningColor,
		Font,
		FontOutline,
		FontClipped
	}

}
