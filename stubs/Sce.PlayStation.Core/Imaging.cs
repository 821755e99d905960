// Stand-in for the handheld SDK's Sce.PlayStation.Core.Imaging: plain pixel rectangle and size.
namespace Sce.PlayStation.Core.Imaging
{
	public struct ImageRect
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public ImageRect(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	public struct ImageSize
	{
		public int Width;
		public int Height;
	}
}
