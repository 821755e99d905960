/*
 * Holds a camera's projection and view-projection matrices and draws the objects it has collected
 * into render queues. Objects whose layer bit is set in the culling mask are filed by their
 * material's render-queue number. Before any drawing, UpdateMatrix must run so that
 * worldToCameraMatrix reflects the camera's current world matrix and projection. OnCameraRender
 * publishes that matrix to the object manager, clears the screen, and walks the queues in
 * ascending order. For each queue, SetRenderQueue sets blend, depth and cull state and sorts the
 * objects before they are drawn. The remaining methods map points between world, screen-pixel and
 * touch spaces using the same matrix.
 */
using System;
using Sce.PlayStation.Core;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
    public class Camera : GameObject
    {
        public static Camera instance;
        public ClearMask clearMask;
        public float fov;
        public float near = 0.3f;
        public float far = 60f;
        public float orthographicSize = 15.0f;
        public bool orthographic;
        public float depth = 0f;
        public int cullingMask;
        public Vector4 backgroundColor;
        public float aspectRatio;
        public float horizontalWidth;
        public Matrix4 worldToCameraMatrix;
        public Matrix4 cameraProj;

        public static bool wantClearScreen = false;

		/// <summary>
		/// Shared render states selected by SetRenderQueue: the opaque and overlay depth states
		/// write depth, while the transparent depth state tests depth without writing it.
		/// Transparent blending uses source alpha; overlay blending is additive (One, One).
		/// </summary>
		public static DepthFunc opaqueDepthFunc = new DepthFunc (DepthFuncMode.Less, true);
		public static DepthFunc transparentDepthFunc = new DepthFunc (DepthFuncMode.Less, false);
		public static DepthFunc overlayDepthFunc = new DepthFunc (DepthFuncMode.Always, true);
		public static BlendFunc transparentBlendFunc = new BlendFunc (BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
		public static BlendFunc overlayBlendFunc = new BlendFunc (BlendFuncMode.Add, BlendFuncFactor.One, BlendFuncFactor.One);
		
        /// <summary>
        /// Keyed by material renderQueue number, with one RenderQueue per distinct number;
        /// internalQueue caches the same queues sorted by key and is rebuilt only when queueDirty
        /// is set.
        /// </summary>
        public Dictionary<int, RenderQueue> renderQueues;
        bool queueDirty = false;
        List<RenderQueue> internalQueue = new List<RenderQueue>();
        
		public Camera (string name): base (name)
		{
			graphics = Game.graphics;
			CalculateCameraProjection ();
			renderQueues = new Dictionary<int, RenderQueue> ();

            instance = this;
            
		}

		/// <summary>
		/// Fields are read in a fixed order that must match the serialized stream. The projection
		/// is built last because it needs aspectRatio, which comes from the current frame buffer.
		/// </summary>
		public Camera (PSSBinaryReader reader): base (reader)
		{
            objectManager.AddCamera(this);
			orthographicSize = reader.ReadSingle ();
			near = reader.ReadSingle ();
			far = reader.ReadSingle ();
			depth = reader.ReadSingle ();
			clearMask = (ClearMask)reader.ReadInt32 ();
			// Converts the stored angle from degrees to radians, for example 60 becomes about
			// 1.047.
			fov = reader.ReadSingle () * 0.017453292f;
			orthographic = reader.ReadBoolean ();
			cullingMask = reader.ReadInt32 ();
			backgroundColor = reader.ReadVector4 ();
			renderQueues = new Dictionary<int, RenderQueue> ();

			FrameBuffer buf = graphics.GetFrameBuffer ();
			aspectRatio = buf.AspectRatio;
            
			CalculateCameraProjection ();
		}

        /// <summary>
        /// Must be called again after changing fov, near, far, orthographicSize or aspectRatio.
        /// worldToCameraMatrix only picks up the new projection on the next UpdateMatrix. In
        /// orthographic mode, orthographicSize is the half-height, so 15 with aspect 16:9 gives a
        /// half-width of about 26.67.
        /// </summary>
        public void CalculateCameraProjection()
        {
            if (orthographic) {
				horizontalWidth = orthographicSize * aspectRatio;
                Matrix4.Ortho(-horizontalWidth, horizontalWidth, -orthographicSize, orthographicSize, near, far, out cameraProj);
            } else 
                Matrix4.Perspective(fov, aspectRatio, near, far, out cameraProj);
        }

        public void SetOrthographicsSize(float ortho)
        {
            orthographicSize = ortho;
            CalculateCameraProjection();
        }
        
        public bool TryAddRenderableGameObject (GameObject gameObject)
        {
            // Each layer is one bit of the mask: layer 3 tests bit value 8, so a cullingMask of 8
            // accepts it and a mask of 0 accepts nothing.
            if ((cullingMask & (1 << gameObject.layer)) != 0) {
                AddRenderableGameObject (gameObject);
                return true;
            }

            return false;
        }
        
        public bool TryRemoveRenderableGameObject (GameObject gameObject)
        {
            if ((cullingMask & (1 << gameObject.layer)) != 0) {
                RemoveRenderableGameObject (gameObject);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the queue the first time a render-queue number is seen and flags the sorted
        /// cache for rebuild. The Contains check keeps an object from being listed twice in a
        /// queue.
        /// </summary>
        public void AddRenderableGameObject(GameObject gameObject)
        {
            RenderQueue queue = null;
            if (!renderQueues.TryGetValue (gameObject.material.renderQueue, out queue)) {
                queue = new RenderQueue (gameObject.material.renderQueue);
                renderQueues.Add (gameObject.material.renderQueue, queue);
                queueDirty = true;
            }

            if (!queue.objects.Contains(gameObject))
                queue.objects.Add (gameObject);
        }

        /// <summary>
        /// Finds the queue through the object's current material, so the object must still carry
        /// the material it was added with. Emptied queues stay in the dictionary.
        /// </summary>
        public void RemoveRenderableGameObject (GameObject gameObject)
        {
            RenderQueue queue = null;
            if (!renderQueues.TryGetValue (gameObject.material.renderQueue, out queue)) {
                return;
            }

            queue.objects.Remove (gameObject);
        }

        public override void Update ()
        {
        }

        public Matrix4 _camInverse;

        /// <summary>
        /// The view matrix is the inverse of the camera's world matrix, and worldToCameraMatrix is
        /// projection times view, so it maps world positions straight to clip space.
        /// </summary>
        public override void UpdateMatrix (ref Matrix4 parent)
        {
            base.UpdateMatrix (ref parent);
            matrix.Inverse (out _camInverse);
            cameraProj.Multiply (ref _camInverse, out worldToCameraMatrix);

        }
		
        void SetRenderQueue(RenderQueue queue)
        {
            // Queue numbers below RQ_TRANSPARENT_BORDER are drawn as opaque. Numbers from there up
            // to RQ_OVERLAY are drawn as alpha-blended transparent, and everything else as
            // additive overlay.
            if (queue.renderQueue < Helpers.RQ_TRANSPARENT_BORDER) {
                graphics.SetDepthFunc (opaqueDepthFunc);
                graphics.Enable (EnableMode.DepthTest);
                graphics.Enable (EnableMode.CullFace);
                graphics.Disable (EnableMode.Blend);
                // Groups objects that share a material by ordering on material id, highest first,
                // and within one material orders by world Z, highest first.
                queue.objects.Sort ((GameObject g1, GameObject g2) => {
                    if (g1.material.id == g2.material.id)
                        return g2.matrix.M43.CompareTo(g1.matrix.M43);
                    return g2.material.id.CompareTo(g1.material.id);
                });
            } else if (queue.renderQueue < Helpers.RQ_OVERLAY) {
                graphics.SetBlendFunc (transparentBlendFunc);
                graphics.SetDepthFunc (transparentDepthFunc);
				graphics.Enable (EnableMode.DepthTest, true);
				graphics.Enable (EnableMode.Blend);
                graphics.Enable (EnableMode.CullFace);
                // Orders by world Z, lowest first, as the M43 translation of each object's world
                // matrix.
                queue.objects.Sort ((GameObject g1, GameObject g2) => {
                    return g1.matrix.M43.CompareTo(g2.matrix.M43);
                });

            } else {
                graphics.SetBlendFunc (overlayBlendFunc);
                graphics.SetDepthFunc (overlayDepthFunc);
                graphics.Disable (EnableMode.CullFace);
                graphics.Enable (EnableMode.DepthTest);
                graphics.Enable (EnableMode.Blend);
                queue.objects.Sort ((GameObject g1, GameObject g2) => {
                    return g1.matrix.M43.CompareTo(g2.matrix.M43);
                });
            }
        }

        public virtual void OnCameraRender(ClearMask mask)
        {
			// Published before drawing, because GameObject.Render multiplies each object's world
			// matrix by this shared value.
			objectManager.currentWorldToCameraMatrix = worldToCameraMatrix;
            // A non-zero mask forces a clear of clearMask combined with mask. When scissors are in
            // use, the whole screen is first cleared to black with scissoring off, and then
            // scissoring is re-enabled for the background clear.
            if(mask!=0){
				graphics.Enable(EnableMode.ScissorTest, false);
				if(Game.NeedScissors)
				{
					// clear whole screen
					graphics.SetClearColor(Color.Black);
					graphics.Clear(ClearMask.Color);
					graphics.Enable(EnableMode.ScissorTest, true);
				}
                graphics.SetClearColor(backgroundColor);
                graphics.Clear(clearMask|mask);
            } else if(wantClearScreen){
                graphics.SetClearColor(backgroundColor);
                graphics.Clear(clearMask);
            }
            
            // Rebuilds the sorted queue list only after a new queue was created, so queues are
            // drawn in ascending render-queue number.
            if (queueDirty) {
                queueDirty = false;
                internalQueue.Clear ();
                foreach (var item in renderQueues) {
                    internalQueue.Add (item.Value);
                }
                internalQueue.Sort ((RenderQueue q1, RenderQueue q2) => {
                    return q1.renderQueue.CompareTo(q2.renderQueue);
                });
            }

            foreach (var queue in internalQueue) {
                SetRenderQueue (queue);
                foreach (var gameObject in queue.objects) {
                    // Switches clipping to each object's layer before drawing it.
                    objectManager.UseLayerClip (gameObject.layer);
                    gameObject.Render ();
                }
            }
        }

        public void ScreenPointToRay(ref Vector3 point) {
            Matrix4 p = worldToCameraMatrix;

            Matrix4 mvpInv = p.Inverse ();

            float x = point.X / Game.screenRect.Width;
            float y = point.Y / Game.screenRect.Height;

            // Maps pixels to normalized device coordinates with Y flipped: on a 960-wide screen, x
            // 480 becomes 0 and x 0 becomes -1.
            x = 2.0f * x - 1.0f;
            y = 1.0f - 2.0f * y;

            Vector3 start = new Vector3(x, y, near);
            Vector3 end = new Vector3(x, y, far);

            Vector3 worldStart = mvpInv.TransformPoint (start);
            Vector3 worldEnd = mvpInv.TransformPoint (end);

            Vector3 dir = (worldEnd - worldStart).Normalize ();
        }

        /// <summary>
        /// Builds two unprojected points through the same screen position and interpolates where
        /// the line between them crosses world Z = 0.
        /// </summary>
        public void ScreenToWorldPoint(ref Vector3 point, out Vector3 worldPoint) {
            Matrix4 p = worldToCameraMatrix;

            Matrix4 mvpInv = p.Inverse ();
            
            Vector3 start;
            Vector3 end;

            var start_point = point;
            var end_point = point;

            start_point.Z = near;
            end_point.Z = far;

            unproject(ref start_point, ref mvpInv, ref Game.screenRect, out start);
            unproject(ref end_point, ref mvpInv, ref Game.screenRect, out end);

            worldPoint.Z = 0;
            // Parameter along the line is (0 - start.Z) / (end.Z - start.Z): with start.Z 10 and
            // end.Z -10 it is 0.5, halfway between the two points.
            worldPoint.X = (worldPoint.Z - start.Z) * (end.X - start.X) / (end.Z - start.Z) + start.X;
            worldPoint.Y = (worldPoint.Z - start.Z) * (end.Y - start.Y) / (end.Z - start.Z) + start.Y;
        }
        
        /// <summary>
        /// Turns window coordinates into normalized device coordinates, with Y measured from the
        /// bottom and Z taken from 0..1 to -1..1. It then applies the inverse matrix and divides by
        /// W to undo the perspective divide.
        /// </summary>
        public void unproject(ref Vector3 win, ref Matrix4 mvpInv, ref Sce.PlayStation.Core.Imaging.ImageRect viewport, out Vector3 outPos) {
            Vector4 tmp = new Vector4(win.X, win.Y, win.Z, 1.0f);
            
            tmp.X = (tmp.X - viewport.X) / viewport.Width;
            tmp.Y = (viewport.Height - tmp.Y - viewport.Y) / viewport.Height;
            
            tmp.X = tmp.X * 2 - 1.0f;
            tmp.Y = tmp.Y * 2 - 1.0f;
            tmp.Z = tmp.Z * 2 - 1.0f;
            
            tmp = mvpInv.Transform (tmp);
            
            outPos.X = tmp.X / tmp.W;
            outPos.Y = tmp.Y / tmp.W;
            outPos.Z = tmp.Z / tmp.W;
        }

        /// <summary>
        /// Perspective-divides the clip position and maps -1..1 to pixels with Y pointing down. The
        /// result is floored and Z is always 0: an NDC x of 0 on a 960-wide screen gives 480.
        /// </summary>
        public Vector3 WorldToScreenPoint (Vector3 pos) {
            Vector4 tmp = new Vector4 (pos, 1);

            tmp = worldToCameraMatrix.Transform (tmp);
            
            tmp.W = 1.0f / tmp.W;
            
            tmp.X = tmp.X * tmp.W;
            tmp.Y = tmp.Y * tmp.W;
            tmp.Z = tmp.Z * tmp.W;
            
            Vector3 ret;
            
            ret.X = FMath.Floor((tmp.X * 0.5f + 0.5f) * (float)Game.screenRect.Width);
            ret.Y = FMath.Floor(Game.screenRect.Height - (tmp.Y * 0.5f + 0.5f) * (float)Game.screenRect.Height);
            ret.Z = 0;
            
            return ret;
        }

	/// <summary>
	/// Returns the normalized position halved into -0.5..0.5 with Y negated so that down is
	/// positive, the range that TouchToScreen converts back to pixels.
	/// </summary>
	public Vector3 WorldToTouchPoint (Vector3 pos) {
		Vector4 tmp = new Vector4 (pos, 1);

		tmp = worldToCameraMatrix.Transform (tmp);
		tmp.W = 1.0f / tmp.W;
		
		tmp.X = tmp.X * tmp.W;
		tmp.Y = tmp.Y * tmp.W;
		tmp.Z = tmp.Z * tmp.W;
		
		Vector3 ret;
		
		ret.X = tmp.X * 0.5f;
		ret.Y = tmp.Y * -0.5f;
		ret.Z = 0;
		
		return ret;
	}


        /// <summary>
        /// Recomputes the view from the camera matrix instead of using the cached
        /// worldToCameraMatrix. It returns X and Y in pixels with Y pointing down, and Z as depth
        /// mapped to 0..1.
        /// </summary>
        public Vector3 LorvevoWorldToTouchPoint(Vector3 pos)
        {

            Vector4 worldPos = new Vector4(pos.X, pos.Y, pos.Z, 1.0f);

            Vector4 cameraPos = matrix.Inverse().Transform(worldPos);

            Vector4 projectedPos = cameraProj.Transform(cameraPos);

            projectedPos.X = projectedPos.X * 0.5f / projectedPos.W + 0.5f;
            projectedPos.Y = -projectedPos.Y * 0.5f / projectedPos.W + 0.5f;
            projectedPos.Z = projectedPos.Z * 0.5f / projectedPos.W + 0.5f;

            projectedPos.X = projectedPos.X * Game.screenRect.Width;
            projectedPos.Y = projectedPos.Y * Game.screenRect.Height;

            return new Vector3(projectedPos.X, projectedPos.Y, projectedPos.Z);
        }

        public static Vector2 TouchToScreen(Vector3 pos) {
            Vector2 screenPos;

            // Shifts -0.5..0.5 to 0..1 and scales by the screen size: -0.5 becomes pixel 0 and 0
            // becomes the screen centre.
            screenPos.X = (pos.X + 0.5f) * (float)Game.screenRect.Width;
            screenPos.Y = (pos.Y + 0.5f) * (float)Game.screenRect.Height;

            return screenPos;
        }

        /// <summary>
        /// Orders render queues by ascending render-queue number.
        /// </summary>
        static int CompareRenderQueues(RenderQueue left, RenderQueue right) {
            return left.renderQueue.CompareTo(right.renderQueue);
        }
    }
}
