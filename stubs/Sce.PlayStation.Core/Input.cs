// Stand-in for the handheld SDK's Sce.PlayStation.Core.Input: there is no touch screen, so every
// poll returns a new empty list.
using System.Collections.Generic;

namespace Sce.PlayStation.Core.Input
{
	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex)
		{
			return new List<TouchData>();
		}
	}

	// X and Y are in touch space: centre (0,0), range -0.5..0.5, +Y down.
	public struct TouchData
	{
		public int ID;
		public float X;
		public float Y;
		public TouchStatus Status;
		public bool Skip;
	}

	public enum TouchStatus
	{
		Down,
		Move,
		Up,
		Canceled,
	}
}
