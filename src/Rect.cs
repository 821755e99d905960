namespace VelroNor
{
	/// <summary>
	/// Rectangle read as four floats: x, y, width, height.
	/// </summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;
		
		public Rect(PSSBinaryReader reader)
		{
			x = reader.ReadSingle();
			y = reader.ReadSingle();
			width = reader.ReadSingle();
			height = reader.ReadSingle();
		}
	}
}
