/*
 * Wraps a Texture2D together with its size, wrap mode and anisotropy level, built from a file
 * path, a solid color, an existing Texture2D or serialized data. The serialized form loads the
 * image through its localized path and substitutes a 4-by-4 color texture when loading throws.
 * ReleaseResources disposes the wrapped Texture2D and clears the reference.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;

namespace VelroNor {
	public class Texture : BaseObject {

		public Texture2D texture;
		public int width;
		public int height;
		public int wrapMode;
		public int anisoLevel;
		public string path;

		public Texture(string name) : base (name) {
			path = name;
			texture = new Texture2D(path, false, PixelFormat.Rgba);
			width = texture.Width;
			height = texture.Height;
			wrapMode = 0;
			anisoLevel = 1;
		}

		public Texture (int width, int height, uint color) : base("texture") {
			this.width = width;
			this.height = height;
			texture = new Texture2D (width, height, false, PixelFormat.Rgba);
			uint[] newPixels = new uint[width * height];
			for (int i = 0; i < newPixels.Length; i++) {
				newPixels[i] = color;
			}
			texture.SetPixels(0, newPixels);
			texture.SetWrap(TextureWrapMode.ClampToEdge, TextureWrapMode.ClampToEdge);
		}

		public Texture(Texture2D src) : base("texture") {
			SetTexture(src);
		}

		public void SetTexture (Texture2D src) {
			texture = src;
			width = src.Width;
			height = src.Height;
			anisoLevel = 1;
			wrapMode = (int)src.GetWrap().S;
			path = string.Empty;
		}

		/// <summary>
		/// Fields are read in a fixed order (path, width, height, wrap mode, anisotropy, pixel
		/// format) that must match the stream; the stored size is then replaced by the loaded
		/// image's real size.
		/// </summary>
		public Texture (PSSBinaryReader reader) : base(reader) {
			path = reader.ReadString();
			width = reader.ReadInt32();
			height = reader.ReadInt32();
			wrapMode = reader.ReadInt32();
			anisoLevel = reader.ReadInt32();
			PixelFormat format = (PixelFormat)reader.ReadInt32();

			// Set to true only after every loading step succeeds; an exception leaves it false,
			// and the check below then installs the fallback texture.
			bool failed = false;
			try {
				texture = new Texture2D(Localization.current.GetLocalizedPath(path), false, format);
				// A stored wrap mode of 0 means Repeat; any other value means ClampToEdge.
				texture.SetWrap(wrapMode == 0 ? TextureWrapMode.Repeat : TextureWrapMode.ClampToEdge);
				texture.SetFilter(TextureFilterMode.Linear, TextureFilterMode.Linear, TextureFilterMode.Linear);
				width = texture.Width;
				height = texture.Height;
				wrapMode = 0;
				failed = true;
			}
			catch (Exception) {
				// After a failed load, collects garbage, waits for finalizers and pauses 300 ms
				// before the fallback is created.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				System.Threading.Thread.Sleep(300);
			}

			if (!failed) {
				width = 4;
				height = 4;
				texture = Helpers.CreateColorTexture(4, 4, 0xFFFFFFFF);
			}
		}

		public override void ReleaseResources () {
			texture.Dispose();
			texture = null;
		}

	}
}
