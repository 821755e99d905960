/*
 * Holds the frames of a sprite sheet read from a binary stream, each with its texture rectangle,
 * UVs and trim data. Frames can be looked up by name or by index.
 */
using System;

using Sce.PlayStation.Core;

namespace VelroNor
{
	public class SpriteAsset : BaseObject
	{
		public SpriteAssetFrame[] frames;
		
		public SpriteAsset(PSSBinaryReader reader) : base(reader)
		{
			// A count comes before the frames, and each frame reads its own fields in order, so
			// the stream layout must match SpriteAssetFrame's constructor.
			int numFrames = reader.ReadInt32();
			
			frames = new SpriteAssetFrame[numFrames];
			
			for(int i=0; i<numFrames; i++)
				frames[i] = new SpriteAssetFrame(reader);
		}
		
		/// <summary>
		/// Linear search by exact name. It returns the first match's index, or -1 when no frame has
		/// that name.
		/// </summary>
		public int FindFrame(string name)
		{
			for(int i=0; i<frames.Length; i++)
			{
				if(frames[i].name.Equals(name))
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// There is no range check, so an index outside the array throws from the array access.
		/// </summary>
		public SpriteAssetFrame FindFrame(int index)
		{
			return frames[index];
		}
	}
	
	public class SpriteAssetFrame
	{
		public string name;
		
		public Rect	textureRect;
		public Vector2[]	uvRect;
		
		public bool	rotated;
		public bool	trimmed;
		
		public Rect	spriteSouceUvRect;
		public Vector2	sourceSize;
		
		public SpriteAssetFrame(PSSBinaryReader reader)
		{
			name = reader.ReadString();
			textureRect = new Rect(reader);
			uvRect = reader.ReadVector2Array();
			rotated = reader.ReadBoolean();
			trimmed = reader.ReadBoolean();
			spriteSouceUvRect = new Rect(reader);
			sourceSize = reader.ReadVector2();
		}
	}
}
