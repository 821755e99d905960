/*
 * Hit-tests 2D points against an axis-aligned box, optionally narrowed to a polygon outline.
 * Bounds.Contains rejects points outside the box first and only then runs the crossing-count
 * polygon test. ScreenCollider reads a local-space Bounds from the stream. Start maps it through
 * the object's matrix and the camera into touch coordinates, and IsInside tests against that
 * mapped copy.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public struct Bounds
	{
		public Vector3 min;
		public Vector3 max;
		public Vector3[] points;
		
		public Bounds (Vector2 min, Vector2 max)
		{
			this.min = new Vector3(min.X, min.Y, 0);
			this.max = new Vector3(max.X, max.Y, 0);
			
			this.points = null;
		}
		
		/// <summary>
		/// Reads four floats (min X, min Y, max X, max Y), then a length-prefixed Vector3 array; -1
		/// leaves points null, so only the box is tested.
		/// </summary>
		public Bounds(PSSBinaryReader reader)
		{
			min.X = reader.ReadSingle();
			min.Y = reader.ReadSingle();
			min.Z = 0;
			
			max.X = reader.ReadSingle();
			max.Y = reader.ReadSingle();
			max.Z = 0;
			
			points = reader.ReadVector3Array();
		}
		
		public bool Contains(ref Vector2 point)
		{
			if( point.X < min.X || point.X > max.X || point.Y < min.Y || point.Y > max.Y )
			{
				return false;
			}
			else if( points != null)
			{
				return PointInPolygon(points, ref point);
			}
			return true;
		}
		
		bool PointInPolygon(Vector3[] polygon, ref Vector2 p)
		{
			int windingNumber = 0;
			int i;
			double d;
			Vector3 p1, p2;
			
			int n = polygon.Length;
			
			p1 = polygon[0];
			// Counts polygon edges crossed by a ray from p toward +X. The loop runs to n, so
			// polygon[n % n] closes the last edge back to the first point. Half-open Y ranges
			// count a shared vertex once, and horizontal edges are skipped. For the square
			// (0,0),(2,0),(2,2),(0,2) and p (1,1), only the edge at x 2 counts, and the odd count
			// means inside.
			for(i = 1; i <= n; i++)
			{
				p2 = polygon[i % n];
				
				if (p.Y > FMath.Min(p1.Y, p2.Y))
				{
					if (p.Y <= FMath.Max(p1.Y, p2.Y))
					{
						if (p.X <= FMath.Max(p1.X, p2.X))
						{
							if (p1.Y != p2.Y)
							{								
                				d = (p.Y - p1.Y)*(p2.X - p1.X)/(p2.Y - p1.Y) + p1.X;
								
                				if (p1.X == p2.X || p.X <= d)
                    				windingNumber++;
							}
						}
					}
				}
				p1 = p2;
			}
			
			return (windingNumber % 2) != 0;
		}
		
		public bool Contains(ref Vector3 point)
		{
			if( point.X < min.X || point.X > max.X || point.Y < min.Y || point.Y > max.Y )
			{
				return false;
			}
			else if( points != null)
			{
				Vector2 p = new Vector2(point.X, point.Y);
				return PointInPolygon(points, ref p);
			}
			return true;
		}
		
		public bool Contains(float pX, float pY)
		{
			if( pX < min.X || pX > max.X || pY < min.Y || pY > max.Y )
			{
				return false;
			}
			else if( points != null)
			{
				Vector2 p = new Vector2(pX, pY);
				return PointInPolygon(points, ref p);
			}
			return true;
		}
		
		public void Transform(ref Matrix4 matrix)
		{
			Vector2 oldMin = new Vector2(min.X, min.Y);
			Vector2 oldMax = new Vector2(max.X, max.Y);
			
			Vector2 oldCenter = (oldMin + oldMax) * 0.5f;
			Vector2 oldExtents = (oldMax - oldMin) * 0.5f;
			
			Vector2 newCenter = matrix.TransformPoint(oldCenter);
			// The center moves as a point and the half-extents go through Helpers.MatrixAbs as a
			// vector, rebuilding an axis-aligned box. Points and Z are left unchanged.
			Vector2 newExtents = Helpers.MatrixAbs(ref matrix).TransformVector(oldExtents);
			
			oldMin = newCenter - newExtents;
			oldMax = newCenter + newExtents;		
			
			min.X = oldMin.X;
			min.Y = oldMin.Y;
			max.X = oldMax.X;
			max.Y = oldMax.Y;
		}
		
		public override string ToString()
		{
			return string.Format ("[Bounds] min({0}, {1}), max({2}, {3})"
				, min.X, min.Y, max.X, max.Y 
			);
		}
	}

	public class ScreenCollider : MonoBehaviour
	{
		public Bounds screenBounds;
		
		public Bounds bounds;
		
		public ScreenCollider ()
		{
		}

		public ScreenCollider (PSSBinaryReader reader) : base(reader)
		{
			screenBounds = new Bounds(reader);
		}
		
		public void Start(Camera cam)
		{
			bounds.min = cam.WorldToTouchPoint(gameObject.matrix.TransformPoint(screenBounds.min));
			bounds.max = cam.WorldToTouchPoint(gameObject.matrix.TransformPoint(screenBounds.max));
			
			if(screenBounds.points != null)
			{
				bounds.points = new Vector3[screenBounds.points.Length];
				
				for(int i=0; i<bounds.points.Length; ++i)
					bounds.points[i] = cam.WorldToTouchPoint(gameObject.matrix.TransformPoint(screenBounds.points[i]));
			}
			
			// If min.Y ends up above max.Y, Contains rejects every point, so this swap must match
			// the Y direction of WorldToTouchPoint.
			float temp = bounds.min.Y;
			bounds.min.Y = bounds.max.Y;
			bounds.max.Y = temp;
			
		}
		
		/// <summary>
		/// Uses the mapped bounds, so Start must run first.
		/// </summary>
		public bool IsInside(ref Vector2 point)
		{
			return bounds.Contains(ref point);
		}
	}
}
