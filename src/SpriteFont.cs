using System.Collections.Generic;

namespace VelroNor
{
	/// <summary>
	/// Glyph table of a font atlas, read as: float lineHeight, int32 count, then per glyph int32
	/// character, Rect uv (top-left origin), Rect quad (offset and size in font units) and float
	/// advance.
	/// </summary>
	public class SpriteFont : BaseObject
	{
		public float lineHeight;
		public Dictionary<char, SpriteFontGlyph> glyphs;
		
		public SpriteFont(PSSBinaryReader reader) : base(reader)
		{
			lineHeight = reader.ReadSingle();
			int count = reader.ReadInt32();
			
			glyphs = new Dictionary<char, SpriteFontGlyph>(count);
			for(int i=0; i<count; i++)
			{
				char c = (char)reader.ReadInt32();
				glyphs[c] = new SpriteFontGlyph(reader);
			}
		}
	}
	
	public class SpriteFontGlyph
	{
		public Rect uv;
		public Rect quad;
		public float advance;
		
		public SpriteFontGlyph(PSSBinaryReader reader)
		{
			uv = new Rect(reader);
			quad = new Rect(reader);
			advance = reader.ReadSingle();
		}
	}
}
