using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	/// <summary>
	/// Text drawn as one quad per glyph of a SpriteFont. Reads, after the GameObject record, int32
	/// spriteFontId, string text, bool localized (the text is a message id), int32 Anchor_Pos,
	/// int32 Alignment_Type, float lineSpacing and float characterSize (local units per font
	/// unit). Lines split on '\n'; characters the font lacks are skipped.
	/// </summary>
	public class SpriteText : GameObject
	{
		public SpriteFont font;
		public Anchor_Pos anchor;
		public Alignment_Type alignment;
		public float lineSpacing;
		public float characterSize;
		
		float totalWidth;
		Bounds aabb;
		
		public SpriteText(PSSBinaryReader reader) : base(reader)
		{
			font = objectManager.GetObject<SpriteFont>(reader.ReadInt32());
			string text = reader.ReadString();
			bool localized = reader.ReadBoolean();
			anchor = (Anchor_Pos)reader.ReadInt32();
			alignment = (Alignment_Type)reader.ReadInt32();
			lineSpacing = reader.ReadSingle();
			characterSize = reader.ReadSingle();
			
			mesh = new Mesh(name);
			Text = localized ? Localization.current[text] : text;
		}
		
		/// <summary>
		/// Width of the widest line, in local units.
		/// </summary>
		public float TotalWidth
		{
			get { return totalWidth; }
		}
		
		public string Text
		{
			set
			{
				string[] lines = value.Split('\n');
				float[] widths = new float[lines.Length];
				int glyphCount = 0;
				
				totalWidth = 0;
				for (int i = 0; i < lines.Length; i++)
				{
					foreach (char c in lines[i])
					{
						SpriteFontGlyph glyph;
						if (font.glyphs.TryGetValue(c, out glyph))
						{
							widths[i] += glyph.advance * characterSize;
							glyphCount++;
						}
					}
					totalWidth = Math.Max(totalWidth, widths[i]);
				}
				
				// The anchor places the block around the object's origin: its column picks left,
				// centre or right, its row top, middle or bottom.
				float left = -totalWidth * ((int)anchor % 3) * 0.5f;
				float top = lines.Length * lineSpacing * ((int)anchor / 3) * 0.5f;
				aabb = new Bounds(new Vector2(left, top - lines.Length * lineSpacing), new Vector2(left + totalWidth, top));
				
				float[] vertices = new float[glyphCount * 12];
				float[] uvs = new float[glyphCount * 8];
				ushort[] triangles = new ushort[glyphCount * 6];
				int n = 0;
				
				for (int i = 0; i < lines.Length; i++)
				{
					float x = left + (totalWidth - widths[i]) * (int)alignment * 0.5f;
					float y = top - i * lineSpacing;
					
					foreach (char c in lines[i])
					{
						SpriteFontGlyph glyph;
						if (!font.glyphs.TryGetValue(c, out glyph))
							continue;
						
						float x0 = x + glyph.quad.x * characterSize;
						float y0 = y - glyph.quad.y * characterSize;
						float x1 = x0 + glyph.quad.width * characterSize;
						float y1 = y0 - glyph.quad.height * characterSize;
						
						// Corners in the order top-left, top-right, bottom-left, bottom-right;
						// V is flipped as in Mesh.SetUVsFlipped.
						float[] corners = { x0, y0, x1, y0, x0, y1, x1, y1 };
						float u0 = glyph.uv.x, u1 = glyph.uv.x + glyph.uv.width;
						float v0 = 1f - glyph.uv.y, v1 = 1f - (glyph.uv.y + glyph.uv.height);
						float[] cornerUvs = { u0, v0, u1, v0, u0, v1, u1, v1 };
						for (int k = 0; k < 4; k++)
						{
							vertices[n * 12 + k * 3] = corners[k * 2];
							vertices[n * 12 + k * 3 + 1] = corners[k * 2 + 1];
							uvs[n * 8 + k * 2] = cornerUvs[k * 2];
							uvs[n * 8 + k * 2 + 1] = cornerUvs[k * 2 + 1];
						}
						
						ushort b = (ushort)(n * 4);
						triangles[n * 6] = b;
						triangles[n * 6 + 1] = (ushort)(b + 1);
						triangles[n * 6 + 2] = (ushort)(b + 2);
						triangles[n * 6 + 3] = (ushort)(b + 2);
						triangles[n * 6 + 4] = (ushort)(b + 1);
						triangles[n * 6 + 5] = (ushort)(b + 3);
						
						x += glyph.advance * characterSize;
						n++;
					}
				}
				
				mesh.vertices = vertices;
				mesh.uvs = uvs;
				mesh.triangles = triangles;
				mesh.Clear(glyphCount * 4, glyphCount * 6, DrawMode.Triangles);
				
				if (material == null)
					return;
				
				// Built from the constructor on, so the object is renderable when the scene's
				// cameras collect their objects.
				mesh.ClearBuffers();
				vertexBuffer = mesh.CreateBuffer(shader.GetRequiredGeometry());
			}
		}
		
		/// <summary>
		/// The local XY box of all lines, also for empty text.
		/// </summary>
		public Bounds GetLocalAABB()
		{
			return aabb;
		}
	}
}
