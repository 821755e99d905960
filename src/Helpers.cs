/*
 * Static helpers shared by rendering and UI code: integer and float range mapping, a triangle-wave
 * ping-pong, a console dump of the depth, cull and blend state of Game.graphics, and a
 * scale-rotation-translation matrix built from a quaternion with the Z axis mirrored. It also
 * builds solid-colour textures and fills a two-triangle quad vertex buffer that callers keep and
 * refill by reference.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public class Helpers
	{
	    public static readonly int RQ_BACKGROUND            = 1000;
	    public static readonly int RQ_GEOMETRY              = 2000;
	    public static readonly int RQ_TRANSPARENT           = 3000;
	    public static readonly int RQ_OVERLAY               = 4000;	
	    /// <summary>
	    /// Its value lies between RQ_GEOMETRY and RQ_TRANSPARENT.
	    /// </summary>
	    public static readonly int RQ_TRANSPARENT_BORDER    = 2500;

		public static int Clamp(int x, int min, int max)
		{
			// Both bounds are inclusive, and the min test runs first, so Clamp(7, 0, 5) gives 5
			// and Clamp(-3, 0, 5) gives 0; it assumes min <= max.
			return  (x <= min) ? min : ((x >= max) ? max : x);
		}
        /// <summary>
        /// Every member is static, so instances are blocked.
        /// </summary>
        private Helpers() { }

        public static float PingPong(float t, float length)
        {
          // Repeat wraps t into one full cycle of 2*length, and the upper half is mirrored down,
          // giving a triangle wave: with length 1, t = 1.5 gives 0.5 and t = 2.5 wraps to 0.5.
          float triLength = FMath.Repeat(t, 0.0f, length * 2);
          if (triLength > length)
            triLength = 2.0f * length - triLength;
        
          return triLength;
        }

        public static void DumpOpenGLSettings(string msg)
        {
			bool depthTest = Game.graphics.IsEnabled(EnableMode.DepthTest);
			bool cullFace = Game.graphics.IsEnabled(EnableMode.CullFace);
			bool blend = Game.graphics.IsEnabled(EnableMode.Blend);
			DepthFunc depthFunc = Game.graphics.GetDepthFunc();
			BlendFunc blendFunc = Game.graphics.GetBlendFunc();
			
			Console.WriteLine (string.Format("{0}: depth {1} cull {2} blend {3}, depthFunc {4},{5} blendFunc {6},{7},{8}", 
							msg, 
							depthTest,
							cullFace,
							blend,
							depthFunc.Mode,	depthFunc.WriteMask,
							blendFunc.Mode,	blendFunc.SrcFactor, blendFunc.DstFactor));
        }		
        public static void Transformation(ref Vector3 translation, ref Quaternion rotation, ref Vector3 scale, out Matrix4 result)
        {
            // The rotation is expanded first, and the scale and translation are then written into
            // it in place.
            rotation.ToMatrix4(out result);

             // Negating exactly the entries with one index equal to 3 equals S·R·S with S =
             // diag(1,1,-1), which mirrors the rotation through the XY plane to match the negated
             // Z translation below.
             result.M13 *= -1;
             result.M23 *= -1;

             result.M31 *= -1;
             result.M32 *= -1;

            // Each of the first three rows is scaled by its own axis factor (row 1 by X, row 2 by
            // Y, row 3 by Z), and the fourth column is left as ToMatrix4 produced it.
            result.M11 *= scale.X;
            result.M12 *= scale.X;
            result.M13 *= scale.X;
            
            result.M21 *= scale.Y;
            result.M22 *= scale.Y;
            result.M23 *= scale.Y;
            
            result.M31 *= scale.Z;
            result.M32 *= scale.Z;
            result.M33 *= scale.Z;

            // The translation goes into M41–M43, with Z negated for the same mirroring.
            result.M41 = translation.X;
            result.M42 = translation.Y;
            result.M43 = -translation.Z;
        }

        /// <summary>
        /// Takes the absolute value of each of the sixteen entries into a new matrix, and m itself
        /// is left unchanged.
        /// </summary>
        public static Matrix4 MatrixAbs(ref Matrix4 m)
        {
            Matrix4 result;
            result.M11 = FMath.Abs(m.M11); result.M12 = FMath.Abs(m.M12); result.M13 = FMath.Abs(m.M13); result.M14 = FMath.Abs(m.M14);
            result.M21 = FMath.Abs(m.M21); result.M22 = FMath.Abs(m.M22); result.M23 = FMath.Abs(m.M23); result.M24 = FMath.Abs(m.M24);
            result.M31 = FMath.Abs(m.M31); result.M32 = FMath.Abs(m.M32); result.M33 = FMath.Abs(m.M33); result.M34 = FMath.Abs(m.M34);
            result.M41 = FMath.Abs(m.M41); result.M42 = FMath.Abs(m.M42); result.M43 = FMath.Abs(m.M43); result.M44 = FMath.Abs(m.M44);
            return result;
        }

        public static Texture2D CreateColorTexture(int width, int height, uint color)
        {
            Texture2D colorView = new Texture2D(width, height, false, PixelFormat.Rgba);
            // One packed uint per pixel, all set to the same colour and uploaded to mip level 0.
            uint[] clearColor = new uint[width * height];
            for (int i = 0; i < clearColor.Length; i++)
                clearColor[i] = color;
            colorView.SetPixels(0, clearColor);

            return colorView;
        }
        public static void UpdateQuad(Rectangle verts, Rectangle uvs, float posZ, ref VertexBuffer buffer)
        {
            // Progress (1, 1) keeps the quad and its UVs at full size.
            Vector2 progress = Vector2.One;
            UpdateQuad(verts, uvs, posZ, ref progress, ref buffer);
        }
        public static void UpdateQuad(Rectangle verts, Rectangle uvs, float posZ, ref Vector2 progress, ref VertexBuffer buffer)
        {
            // Progress scales width and height while X and Y stay fixed, so the quad shrinks
            // toward its X, Y corner, and the UVs shrink with it so the image is cropped, not
            // squashed.
            verts.Width = verts.Width * progress.X;
            verts.Height = verts.Height * progress.Y;
            uvs.Width = uvs.Width * progress.X;
            uvs.Height = uvs.Height * progress.Y;

        	// The buffer is created and indexed only on first use (triangles 0-1-2 and 2-3-0), and
        	// later calls just overwrite its vertices, which is why it is passed by ref.
        	if (buffer == null) {
                buffer = new VertexBuffer(4, 6, VertexFormat.Float3, VertexFormat.Float2);
                buffer.SetIndices(new ushort[] { 0, 1, 2, 2, 3, 0 });
			}
            buffer.SetVertices(0, new Vector3[] {
				new Vector3(verts.X, verts.Y + verts.Height, posZ), 
				new Vector3(verts.X + verts.Width, verts.Y + verts.Height, posZ), 
				new Vector3(verts.X + verts.Width, verts.Y, posZ),
				new Vector3(verts.X, verts.Y, posZ) });
            // V is flipped as 1 - y: for uvs (0, 0, 1, 0.5), vertex 0 at the Y+Height edge gets V
            // 0.5 and vertex 3 at the Y edge gets V 1.
            buffer.SetVertices(1, new Vector2[] {
				new Vector2(uvs.X, 1.0f - (uvs.Y + uvs.Height)), 
				new Vector2(uvs.X + uvs.Width, 1.0f - (uvs.Y + uvs.Height)), 
				new Vector2(uvs.X + uvs.Width, 1.0f - uvs.Y), 
				new Vector2(uvs.X, 1.0f - uvs.Y) });
        }

        public static void EnableButtons(Button[] btns, bool state)
        {
            for (int i = 0; i < btns.Length; i++)
                btns[i].enabled = state;
        }
		
        /// <summary>
        /// Returns where value sits between from and to, clamped to [0, 1]; for from 2 and to 6,
        /// value 3 gives (3-2)/4 = 0.25.
        /// </summary>
        public static float InverseLerp(float from, float to, float value)
        {
            if (from < to)
            {
                if (value < from)
                    return 0.0f;

                if (value > to)
                    return 1.0f;

                value -= from;
                value /= (to - from);
                return value;
            }
            else
            {
                // Here from >= to, so this holds only when from equals to, and returning 0 avoids
                // dividing by zero.
                if (from <= to)
                    return 0.0f;

                if (value < to)
                    return 1.0f;

                if ((value > from))
                    return 0.0f;

                // Reversed range: for from 6 and to 2, value 3 gives 1 - (3-2)/4 = 0.75, the same
                // as (3-6)/(2-6).
                return 1.0f - ((value - to) / (from - to));
            }
        }
	}

}
