/*
 * Builds and caches shader programs per ShaderType behind a lazily created singleton. Callers ask
 * by ShaderType or by a material shader name. The name overload maps the string to a ShaderType
 * and defers to the type overload, which returns the cached program or builds one through
 * CreateShaderProgram and a Create* builder. Each builder loads a compiled .cgx file, binds
 * uniform and attribute names to fixed indices and sets default uniform values. ReleaseFactory
 * disposes the cached programs and drops the singleton, so the next Instance access starts with an
 * empty cache.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;


namespace VelroNor
{
	public class ShaderFactory
	{
		private static ShaderFactory instance;
		/// <summary>
		/// Holds at most one program per ShaderType key, added on the first request for that type
		/// and kept until ReleaseFactory.
		/// </summary>
		private Dictionary<ShaderType, ShaderProgram> shaders;
		public static ShaderFactory Instance {
			get {
				if (instance == null)
					instance = new ShaderFactory ();
				return instance;
			}
		}
		private	ShaderFactory ()
		{
			shaders = new Dictionary<ShaderType, ShaderProgram> ();
		}

		/// <summary>
		/// Reads instance directly, so Instance must have been used at least once before this is
		/// called; programs are disposed before the map is cleared.
		/// </summary>
		public static void ReleaseFactory ()
		{
			foreach (KeyValuePair<ShaderType, ShaderProgram> shader in instance.shaders)
				shader.Value.Dispose ();
			instance.shaders.Clear ();
			instance = null;
		}

		/// <summary>
		/// Requests each type once so that every program is built and cached now instead of on
		/// first use; the returned programs are discarded because the cache keeps them.
		/// </summary>
		public void WarmupAllShaders ()
		{
			FindShaderProgram (ShaderType.Unlit);
			FindShaderProgram (ShaderType.UnlitAlpha);
			FindShaderProgram (ShaderType.UnlitAlphaOpacity);
			FindShaderProgram (ShaderType.Texture);
			FindShaderProgram (ShaderType.VertexLit);
			FindShaderProgram (ShaderType.Trail);
			FindShaderProgram (ShaderType.VertexLightningColor);
			FindShaderProgram (ShaderType.Font);
			FindShaderProgram (ShaderType.FontOutline);
			FindShaderProgram (ShaderType.FontClipped);
		}

		/// <summary>
		/// shaderName must be non-null because Equals is called on it, and matching is exact and
		/// case-sensitive. For example "Mobile/Particles/Additive" gives Texture, and any unlisted
		/// name gives UnlitAlphaOpacity, so no name reaches Unlit.
		/// </summary>
		public ShaderProgram FindShaderProgram (string shaderName, out ShaderType shaderType)
		{
			shaderType = ShaderType.Unlit;
			if (shaderName.Equals("Mobile/VertexLit"))
				shaderType = ShaderType.VertexLit;
			else if (shaderName.Equals ("2D/Zbuf/UnlitAlpha"))
				shaderType = ShaderType.UnlitAlpha;
			else if (shaderName.Equals ("Unlit/Texture") || shaderName.Equals ("Mobile/Particles/Additive"))
				shaderType = ShaderType.Texture;
			else if (shaderName.Equals ("Trail"))
				shaderType = ShaderType.Trail;
			else if (shaderName.Equals ("PSSExporter/VertexLightningColor"))
				shaderType = ShaderType.VertexLightningColor;
			else if (shaderName.Equals ("PSSExporter/Font Shader"))
				shaderType = ShaderType.Font;
			else if (shaderName.Equals ("PSSExporter/Font Shader Outline"))
				shaderType = ShaderType.FontOutline;
			else if (shaderName.Equals ("PSSExporter/Font Shader Clipped"))
				shaderType = ShaderType.FontClipped;
			else
				shaderType = ShaderType.UnlitAlphaOpacity;
			return FindShaderProgram (shaderType);
		}

		/// <summary>
		/// Builds and stores a program only on a cache miss, so every caller asking for the same
		/// type gets the same ShaderProgram instance.
		/// </summary>
		public ShaderProgram FindShaderProgram (ShaderType shaderType)
		{
			ShaderProgram result = null;
			if (shaders.TryGetValue (shaderType, out result))
				return result;

			result = CreateShaderProgram (shaderType);
			shaders.Add (shaderType, result);
			return result;
		}

		/// <summary>
		/// Unlit and UnlitAlpha share one builder but are separate cache keys, so each gets its own
		/// program.
		/// </summary>
		private ShaderProgram CreateShaderProgram (ShaderType shaderType)
		{
			switch(shaderType)
			{
			case ShaderType.Unlit:
			case ShaderType.UnlitAlpha:
				return CreateUnlitAlphaShader ();
			case ShaderType.UnlitAlphaOpacity:
				return CreateUnlitAlphaOpacityShader ();
			case ShaderType.Texture:
				return CreateTextureShader ();
			case ShaderType.VertexLit:
				return CreateVertexLitShader ();
			case ShaderType.VertexLightningColor:
				return CreateVertexLightningColorShader ();
			case ShaderType.Trail:
				return CreateTrailShader ();
			case ShaderType.Font:
				return CreateFontSharder ();
			case ShaderType.FontOutline:
				return CreateFontOutlineSharder ();
			case ShaderType.FontClipped:
				return CreateFontClippedSharder ();
			}
			// Any type not listed above gets the VertexLit program, fetched through the cache so
			// that it is also stored under VertexLit.
			return FindShaderProgram (ShaderType.VertexLit);
		}

		/// <summary>
		/// The binding indices set here are the ones later SetUniformValue calls must use;
		/// MaterialColor at index 2 starts as white, with all four components at 1.
		/// </summary>
		private ShaderProgram CreateVertexLightningColorShader ()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/VertexLighting.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetUniformBinding (1, "LocalLightDirection");
			prog.SetUniformBinding (2, "MaterialColor");
			prog.SetAttributeBinding(0, "a_Position");
			prog.SetAttributeBinding(1, "a_Normal");
			prog.SetUniformValue(2, new float[4] { 1.0f, 1.0f, 1.0f, 1.0f });
			return prog;
		}
		private ShaderProgram CreateVertexLitShader ()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/VertexLightingTexture.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetUniformBinding (1, "LocalLightDirection");
			prog.SetAttributeBinding(0, "a_Position");
			prog.SetAttributeBinding(1, "a_Normal");
			prog.SetAttributeBinding(2, "a_TexCoord");
			return prog;
		}
		private ShaderProgram CreateUnlitAlphaShader()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/Texture.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetAttributeBinding(0, "a_Position");
			prog.SetAttributeBinding(1, "a_TexCoord");
			return prog;
		}
		/// <summary>
		/// Uses the same file and bindings as CreateUnlitAlphaShader, but Texture is cached as its
		/// own program.
		/// </summary>
		private ShaderProgram CreateTextureShader()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/Texture.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetAttributeBinding(0, "a_Position");
			prog.SetAttributeBinding(1, "a_TexCoord");
			return prog;
		}
		private ShaderProgram CreateTrailShader()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/Trail.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetAttributeBinding(0, "a_Position");
			prog.SetAttributeBinding(1, "a_TexCoord");
			prog.SetAttributeBinding(2, "a_Color");
			return prog;
		}
		private ShaderProgram CreateUnlitAlphaOpacityShader ()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/TextureColor.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetUniformBinding (1, "MaterialColor");
			prog.SetAttributeBinding (0, "a_Position");
			prog.SetAttributeBinding (1, "a_TexCoord");
			prog.SetUniformValue(1, new float[4] { 1.0f, 1.0f, 1.0f, 1.0f });
			return prog;
		}
		/// <summary>
		/// MaterialColor is bound at index 1 and starts as white, with all four components at 1,
		/// until a caller sets another value at that index.
		/// </summary>
		private ShaderProgram CreateFontSharder ()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/Font.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetUniformBinding (1, "MaterialColor");
			prog.SetAttributeBinding (0, "a_Position");
			prog.SetAttributeBinding (1, "a_TexCoord");
			prog.SetUniformValue(1, new float[4] { 1.0f, 1.0f, 1.0f, 1.0f });
			return prog;
		}
		private ShaderProgram CreateFontOutlineSharder ()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/FontOutline.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetUniformBinding (1, "MaterialColor");
			prog.SetAttributeBinding (0, "a_Position");
			prog.SetAttributeBinding (1, "a_TexCoord");
			prog.SetUniformValue(1, new float[4] { 1.0f, 1.0f, 1.0f, 1.0f });
			return prog;
		}
		/// <summary>
		/// Also binds minPos and maxPos at indices 2 and 3 and gives them starting values; a single
		/// Vector2 is reused for both by reassigning its fields between the two calls.
		/// </summary>
		private ShaderProgram CreateFontClippedSharder ()
		{
			ShaderProgram prog = new ShaderProgram ("/Application/shaders/FontClipped.cgx");
			prog.SetUniformBinding (0, "WorldViewProj");
			prog.SetUniformBinding (1, "MaterialColor");
			prog.SetUniformBinding (2, "minPos");
			prog.SetUniformBinding (3, "maxPos");
			prog.SetAttributeBinding (0, "a_Position");
			prog.SetAttributeBinding (1, "a_TexCoord");
			Vector2 newVal = new Vector2 (0.30f, 0.35f);
			prog.SetUniformValue (2, ref newVal);
			newVal.X = 0.67f;
			newVal.Y = 0.72f;
			prog.SetUniformValue (3, ref newVal);
			prog.SetUniformValue(1, new float[4] { 1.0f, 1.0f, 1.0f, 1.0f });
			return prog;
		}
	}
}
