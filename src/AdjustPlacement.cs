/*
 * Fits an orthographic camera and a set of objects to the screen's aspect ratio once the scene has
 * loaded. The constructor reads the object ids, AwakeFromLoad resolves them through ObjectManager,
 * and Recalculate then resizes the camera and rescales each object's height to match.
 */
using Sce.PlayStation.Core;

namespace VelroNor
{
	public class AdjustPlacement : MonoBehaviour
	{
		public int _cameraId;
		
		public int[] _yposIds;
		
		public Camera camera;
		
		public GameObject[] ypos;
		
		public AdjustPlacement()
		{
			
		}
		
		public AdjustPlacement(PSSBinaryReader reader) : base(reader)
		{
			_cameraId = reader.ReadInt32();
			
			_yposIds = reader.ReadInt32Array();
		}
		
		public override void AwakeFromLoad ()
		{
			base.AwakeFromLoad ();
			
			camera = ObjectManager.Instance.GetObject<Camera>(_cameraId);
			
			ObjectManager.Instance.GetObjects<GameObject>(ref ypos, ref _yposIds);
			
			Recalculate();
		}
		
		public void Recalculate()
		{
			float fovy = camera.orthographicSize;
			float aspect = camera.aspectRatio;
			
			// Worked example: an aspect of 1.6 gives f = 12.5, so the camera's orthographic size
			// and its Y position both become 12.5. The clamp caps wide screens at
			// Game.MAX_ASPECT_RATIO.
			float f = 20.0f / FMath.Clamp(aspect, 0.0f, Game.MAX_ASPECT_RATIO);
			
			camera.SetOrthographicsSize(f);
			camera.localPosition.Y = f;
			camera.RecalcMatrix();
			
			// Each object's Y is scaled by f / 15. With f = 12.5, div is 1.2, so an object at Y 6
			// moves to 5. A second call to Recalculate scales the objects again.
			float div = 15.0f / f;
			
			for(int i=0; i<ypos.Length; i++)
			{
				// adjust dialog's position to camera's size
				ypos[i].localPosition.Y /= div;
				ypos[i].RecalcMatrix();
			}
		}
	}
}
