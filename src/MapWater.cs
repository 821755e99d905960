/*
 * Animates water tiles on a map mesh by swapping their UVs. Update turns accumulated time into a
 * frame counter at ten steps per second and writes each tile's current frame UVs into the mesh. It
 * also marks them dirty, so Render uploads the UV stream to the vertex buffer once.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace VelroNor
{
	public class MapWater : GameObject
	{
		public int[][]			frames;
		public int[]			waters;
		public float			time;

		public SpriteAsset		mapAsset;
		int						lastFrame = -1;
		bool					isdirty = true;

		public MapWater( PSSBinaryReader reader ) : base(reader)
		{
			mapAsset = ObjectManager.Instance.GetObject<SpriteAsset>(reader.ReadInt32());
			frames = reader.ReadInt32ArrayArray();
			waters = reader.ReadInt32Array();
		}
		
		public override void Update()
		{
			time += Time.deltaTime;
			int		t;
			
			t = (int)(time * 10.0f);
			if (t == lastFrame)
				return;
			
			isdirty = true;
			// Each water entry owns a block of six UV slots, hence k += 6. Example: time 1.25
			// gives t = 12; a four-frame sequence then shows its entry 12 % 4 = 0.
			for ( int i = 0, k = 0; i < waters.Length; ++i, k += 6 )
			{
				int		m;
				int		f;
				
				m = t % frames[waters[i]].Length;
				f = frames[waters[i]][m];
				mesh.SetUVsFlipped(mapAsset.frames[f].uvRect, k);
			}
		}
		
		public override void Render()
		{
			if (isdirty)
			{
				isdirty = false;
				vertexBuffer.SetVertices(1, mesh.uvs);
			}
			base.Render();
		}
	}
}
