// Stand-in for the handheld SDK's Sce.PlayStation.Core.Graphics: there is no GPU, so nothing is
// drawn. The context keeps the state the game reads back through its getters (other Set calls are
// dropped) and reports a 960x544 screen; a texture from a file takes its size from the PNG header.
using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	public class GraphicsContext
	{
		public static ImageSize[] ScreenSizes = new ImageSize[] { new ImageSize { Width = 960, Height = 544 } };

		private FrameBuffer screen;
		private Dictionary<EnableMode, bool> enabled = new Dictionary<EnableMode, bool>();
		private DepthFunc depthFunc;
		private BlendFunc blendFunc;
		private CullFace cullFace;
		private ShaderProgram shaderProgram;
		private Texture2D[] textures = new Texture2D[2];

		// A width or height of 0 means the screen's.
		public GraphicsContext(int width, int height, PixelFormat colorFormat, PixelFormat depthFormat, MultiSampleMode multiSampleMode)
		{
			screen = new FrameBuffer(width == 0 ? ScreenSizes[0].Width : width, height == 0 ? ScreenSizes[0].Height : height);
		}

		public FrameBuffer Screen { get { return screen; } }

		public FrameBuffer GetFrameBuffer()
		{
			return screen;
		}

		public void Enable(EnableMode mode)
		{
			enabled[mode] = true;
		}

		public void Enable(EnableMode mode, bool state)
		{
			enabled[mode] = state;
		}

		public void Disable(EnableMode mode)
		{
			enabled[mode] = false;
		}

		public bool IsEnabled(EnableMode mode)
		{
			bool state;
			enabled.TryGetValue(mode, out state);
			return state;
		}

		public void SetDepthFunc(DepthFunc func)
		{
			depthFunc = func;
		}

		public DepthFunc GetDepthFunc()
		{
			return depthFunc;
		}

		public void SetBlendFunc(BlendFunc func)
		{
			blendFunc = func;
		}

		public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor)
		{
			blendFunc = new BlendFunc(mode, srcFactor, dstFactor);
		}

		public BlendFunc GetBlendFunc()
		{
			return blendFunc;
		}

		public void SetCullFace(CullFace face)
		{
			cullFace = face;
		}

		public CullFace GetCullFace()
		{
			return cullFace;
		}

		public void SetColorMask(ColorMask mask)
		{
		}

		public void SetClearColor(Vector4 color)
		{
		}

		/// <summary>
		/// Leaves the frame untouched, unlike the SDK, whose Clear fills the frame buffer with the
		/// clear colour and depth.
		/// </summary>
		public void Clear()
		{
		}

		public void Clear(ClearMask mask)
		{
		}

		public void SetScissor(ImageRect rect)
		{
		}

		public void SetViewport(ImageRect rect)
		{
		}

		public void SetShaderProgram(ShaderProgram program)
		{
			shaderProgram = program;
		}

		public ShaderProgram GetShaderProgram()
		{
			return shaderProgram;
		}

		public void SetTexture(int unit, Texture2D texture)
		{
			textures[unit] = texture;
		}

		public Texture2D GetTexture(int unit)
		{
			return textures[unit];
		}

		public void SetVertexBuffer(int index, VertexBuffer buffer)
		{
		}

		/// <summary>
		/// Draws nothing, unlike the SDK, which renders the bound vertex buffer with the current
		/// shader and textures.
		/// </summary>
		public void DrawArrays(DrawMode mode, int first, int count)
		{
		}

		/// <summary>
		/// Presents nothing, unlike the SDK, which shows the finished frame on screen.
		/// </summary>
		public void SwapBuffers()
		{
		}
	}

	public class FrameBuffer
	{
		private int width;
		private int height;

		internal FrameBuffer(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int Width { get { return width; } }
		public int Height { get { return height; } }
		public float AspectRatio { get { return (float)width / (float)height; } }
	}

	public class ShaderProgram
	{
		public ShaderProgram(string path)
		{
		}

		public void SetUniformBinding(int index, string name)
		{
		}

		public void SetAttributeBinding(int index, string name)
		{
		}

		public void SetUniformValue(int index, ref Matrix4 value)
		{
		}

		public void SetUniformValue(int index, ref Vector4 value)
		{
		}

		public void SetUniformValue(int index, ref Vector3 value)
		{
		}

		public void SetUniformValue(int index, ref Vector2 value)
		{
		}

		public void SetUniformValue(int index, float[] value)
		{
		}

		public void Dispose()
		{
		}
	}

	public class VertexBuffer
	{
		public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats)
		{
		}

		public void SetVertices(int stream, Array vertices)
		{
		}

		public void SetVertices(int stream, float[] vertices, int to, int from, int count)
		{
		}

		public void SetIndices(ushort[] indices)
		{
		}

		public void Dispose()
		{
		}
	}

	public class Texture2D
	{
		private int width;
		private int height;
		private TextureWrap wrap;

		// Reads only the PNG header: width and height are the big-endian ints at bytes 16..23 (IHDR).
		public Texture2D(string path, bool mipmap, PixelFormat format)
		{
			if (!File.Exists(path))
				throw new FileNotFoundException("Texture not found", path);
			byte[] header = new byte[24];
			using (FileStream stream = File.OpenRead(path))
				stream.ReadExactly(header, 0, 24);
			width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
			height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
		}

		public Texture2D(int width, int height, bool mipmap, PixelFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public int Width { get { return width; } }
		public int Height { get { return height; } }

		/// <summary>
		/// The pixels are dropped, unlike the SDK, which uploads them to the texture.
		/// </summary>
		public void SetPixels(int level, uint[] pixels)
		{
		}

		public void SetWrap(TextureWrapMode mode)
		{
			wrap.S = mode;
		}

		/// <summary>
		/// Only s is kept and t is ignored, since the wrap here has no T field, unlike the SDK,
		/// where t sets wrapping along the texture's T axis.
		/// </summary>
		public void SetWrap(TextureWrapMode s, TextureWrapMode t)
		{
			wrap.S = s;
		}

		public TextureWrap GetWrap()
		{
			return wrap;
		}

		public void SetFilter(TextureFilterMode mag, TextureFilterMode min, TextureFilterMode mip)
		{
		}

		public void Dispose()
		{
		}
	}

	public struct TextureWrap
	{
		public TextureWrapMode S;
	}

	public struct CullFace
	{
		public CullFaceMode Mode;
		public CullFaceDirection Direction;

		public CullFace(CullFaceMode mode, CullFaceDirection direction)
		{
			Mode = mode;
			Direction = direction;
		}
	}

	public struct DepthFunc
	{
		public DepthFuncMode Mode;
		public bool WriteMask;

		public DepthFunc(DepthFuncMode mode, bool writeMask)
		{
			Mode = mode;
			WriteMask = writeMask;
		}
	}

	public struct BlendFunc
	{
		public BlendFuncMode Mode;
		public BlendFuncFactor SrcFactor;
		public BlendFuncFactor DstFactor;

		public BlendFunc(BlendFuncMode mode, BlendFuncFactor srcFactor, BlendFuncFactor dstFactor)
		{
			Mode = mode;
			SrcFactor = srcFactor;
			DstFactor = dstFactor;
		}
	}

	// Declared only because ObjectManager.cs aliases them.
	public class Camera
	{
	}

	public struct BlendEquation
	{
	}

	public enum VertexFormat
	{
		Float2,
		Float3,
		Float4,
		UByte4N,
	}

	public enum DrawMode
	{
		Triangles = 0,
		TriangleStrip = 1,
	}

	public enum EnableMode
	{
		Blend,
		CullFace,
		DepthTest,
		ScissorTest,
	}

	[Flags]
	public enum ClearMask
	{
		Color = 1,
		Depth = 2,
	}

	[Flags]
	public enum ColorMask
	{
		R = 1,
		G = 2,
		B = 4,
		Rgb = 7,
		Rgba = 15,
	}

	public enum CullFaceMode
	{
		Back,
	}

	public enum CullFaceDirection
	{
		Cw,
		Ccw,
	}

	public enum DepthFuncMode
	{
		Less,
		Always,
	}

	public enum BlendFuncMode
	{
		Add,
	}

	public enum BlendFuncFactor
	{
		One,
		SrcAlpha,
		OneMinusSrcAlpha,
	}

	public enum PixelFormat
	{
		Rgba,
		Rgba4444,
		Rgb565,
		Depth16,
	}

	public enum MultiSampleMode
	{
		Msaa4x,
	}

	public enum TextureWrapMode
	{
		Repeat,
		ClampToEdge,
	}

	public enum TextureFilterMode
	{
		Linear,
	}
}
