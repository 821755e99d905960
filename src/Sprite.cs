using System;
using Sce.PlayStation.Core;

namespace VelroNor
{
	/// <summary>
	/// A quad showing one frame of a SpriteAsset. Reads, after the GameObject record, int32
	/// spriteAssetId and int32 initial frame (-1 keeps the mesh's UVs). It copies its mesh and
	/// vertex buffer, so changing its frame leaves other sprites on the same mesh alone.
	/// </summary>
	public class Sprite : GameObject
	{
		public SpriteAsset spriteAsset;
		public int frameIdx = -1;
		
		int uvStream;
		
		public Sprite(PSSBinaryReader reader) : base(reader)
		{
			spriteAsset = objectManager.GetObject<SpriteAsset>(reader.ReadInt32());
			int frame = reader.ReadInt32();
			
			if (vertexBuffer != null)
			{
				Mesh source = mesh;
				mesh = new Mesh(name);
				mesh.Clear(source.vertexCount, source.triangleCount, source.drawMode);
				mesh.vertices = source.vertices;
				mesh.triangles = source.triangles;
				mesh.normals = source.normals;
				mesh.uvs = source.uvs == null ? null : (float[])source.uvs.Clone();
				
				Geometry[] geometry = shader.GetRequiredGeometry();
				vertexBuffer = mesh.CreateBuffer(geometry);
				uvStream = Array.IndexOf(geometry, Geometry.Uv);
				
				if (frame >= 0)
					ChangeFrame(frame, true);
			}
		}
		
		/// <summary>
		/// Writes the frame's UVs into the sprite's mesh and vertex buffer. Without force, showing
		/// the frame already shown does nothing.
		/// </summary>
		public void ChangeFrame(int index, bool force)
		{
			if (!force && index == frameIdx)
				return;
			
			frameIdx = index;
			mesh.SetUVsFlipped(spriteAsset.frames[index].uvRect);
			vertexBuffer.SetVertices(uvStream, mesh.uvs);
		}
		
		public void ChangeFrame2(float index)
		{
			ChangeFrame((int)index, false);
		}
		
		public void ChangeFrame3(float index)
		{
			ChangeFrame((int)index, false);
		}
		
		/// <summary>
		/// An unknown frame name leaves the sprite as it is.
		/// </summary>
		public void ChangeFrame3(string frameName)
		{
			int index = spriteAsset.FindFrame(frameName);
			if (index != -1)
				ChangeFrame(index, false);
		}
	}
}
