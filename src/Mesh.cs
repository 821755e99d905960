/*
 * Holds a mesh's vertex data as flat arrays (three floats per position and normal, two per UV,
 * four floats or bytes per color), either read from a binary stream or filled in later, and turns
 * it into vertex buffers on demand. CreateBuffer builds one buffer for each requested attribute
 * list and fills in any attribute the mesh lacks by generating it first. It caches the buffer
 * under that list, and GeomArrayComparer matches lists by content. ClearBuffers and
 * ReleaseResources dispose every cached buffer and empty the cache.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace VelroNor
{
	public class Mesh : BaseObject
	{
		public DrawMode drawMode; 
		public int vertexCount; 
		public int triangleCount; 
		public float[] vertices; 
		public float[] uvs; 
		public float[] uvs2; 
		public float[] normals; 
		public float[] colors;
		public byte[] colorsByte; 
		public ushort[] triangles;
		
		/// <summary>
		/// Keys are compared by content and order, so two separate arrays listing the same
		/// attributes in the same order share one entry, while a different order gets its own
		/// buffer.
		/// </summary>
		public Dictionary<Geometry[],VertexBuffer> buffers;
		
		public Mesh(string name) : base(name)
		{			
			buffers = new Dictionary<Geometry[],VertexBuffer>(new GeomArrayComparer());
		}
		
		public Mesh(PSSBinaryReader reader) : base(reader)
		{
			drawMode = (DrawMode)reader.ReadInt32();
			vertices = reader.ReadVector3ArrayAsFloatArray();
			uvs = reader.ReadVector2ArrayAsFloatArray();
			uvs2 = reader.ReadVector2ArrayAsFloatArray();
			colors = reader.ReadVector4ArrayAsFloatArray();
			normals = reader.ReadVector3ArrayAsFloatArray();
			triangles = reader.ReadUShortArray();
			// Positions take three floats each, so 30 floats give 10 vertices; triangleCount is
			// the index count, not the number of triangles, and is passed to VertexBuffer as such.
			vertexCount = vertices.Length/3;
			triangleCount = triangles.Length;
			
			buffers = new Dictionary<Geometry[],VertexBuffer>(new GeomArrayComparer());
		}
		
		/// <summary>
		/// Later CreateBuffer calls then build new buffers from the arrays as they are at that
		/// time.
		/// </summary>
		public void ClearBuffers()
		{	
			foreach(KeyValuePair<Geometry[],VertexBuffer> pair in buffers)
			{
				pair.Value.Dispose();
			}	
			buffers.Clear();
		}
		
		public virtual void Update()
		{
			
		}
		
		/// <summary>
		/// Overwrites the existing vertices array in place, so verts may hold at most
		/// vertices.Length/3 entries; vertexCount is left unchanged.
		/// </summary>
		public void SetVertices(Vector3[] verts)
		{
			int index = 0;
			
			for (int i = 0; i < verts.Length; i++) 
			{
				vertices[index++] = verts[i].X;
				vertices[index++] = verts[i].Y;
				vertices[index++] = verts[i].Z;
			}
		}
		
		/// <summary>
		/// Flips V so that a Y of 0.25 is stored as 0.75, writing pairs from the start of uvs.
		/// </summary>
		public void SetUVsFlipped(Vector2[] uv)
		{
			int index = 0;
			
			for (int i = 0; i < uv.Length; i++) 
			{
				uvs[index++] = uv[i].X;
				uvs[index++] = 1f-uv[i].Y;
			}
		}
		
		public void SetUVsFlipped(Vector2[] uv, int index)
		{
			// The argument is a position in the index array; the vertex stored there, times two,
			// is where writing begins, so uv fills consecutive vertices from that vertex on.
			index = triangles[index]*2;
			
			for (int i = 0; i < uv.Length; i++) 
			{
				uvs[index++] = uv[i].X;
				uvs[index++] = 1f-uv[i].Y;
			}
		}
		
		/// <summary>
		/// Only the counts and draw mode change; the data arrays and cached buffers are kept.
		/// </summary>
		public void Clear(int vertexCount, int triangleCount, DrawMode drawMode)
		{
			this.vertexCount = vertexCount;
			this.triangleCount = triangleCount;
			this.drawMode = drawMode;
		}
		
		public Bounds GetLocalAABB()
		{
			// Starts from the first vertex, so at least one is needed; only X and Y are read, Z is
			// ignored. The else-if is enough because min never exceeds max.
			Bounds aabb = new Bounds(new Vector2(vertices[0],vertices[1]),new Vector2(vertices[0],vertices[1]));
			
			for (int i = 3; i < vertices.Length; i+=3)
			{
				if (vertices[i] < aabb.min.X)
					aabb.min.X = vertices[i];
				else 
				if (vertices[i] > aabb.max.X)
					aabb.max.X = vertices[i];
				
				if (vertices[i+1] < aabb.min.Y)
					aabb.min.Y = vertices[i+1];
				else 
				if (vertices[i+1] > aabb.max.Y)
					aabb.max.Y = vertices[i+1];
			}
			
			return aabb;
		}
	
		public VertexBuffer CreateBuffer(params Geometry[] geom)
		{
			VertexBuffer vb;
			
			// Lookup uses the comparer, so an equal attribute list returns the already built
			// buffer.
			if (buffers.TryGetValue(geom, out vb))
				return vb;
			
			// Stream i of the buffer gets the format of geom[i], so attribute order sets the
			// stream order used below.
			VertexFormat[] geomtypes = new VertexFormat[geom.Length];
			
			for (int i = 0; i < geom.Length; i++) 
			{
				switch(geom[i])
				{
					case Geometry.Position   : geomtypes[i] = VertexFormat.Float3; break;
					case Geometry.Normal     : geomtypes[i] = VertexFormat.Float3; break;
					
					case Geometry.Uv         : geomtypes[i] = VertexFormat.Float2; break;
					case Geometry.Uv2        : geomtypes[i] = VertexFormat.Float2; break;
					
					case Geometry.Color      : geomtypes[i] = VertexFormat.Float4; break;
					case Geometry.ColorByte  : geomtypes[i] = VertexFormat.UByte4N; break;
				}
			}

			vb = new VertexBuffer(vertexCount,triangleCount,geomtypes);

			for (int i = 0; i < geom.Length; i++) 
			{
				switch(geom[i])
				{
				case Geometry.Position   : vb.SetVertices(i, vertices); break;
				case Geometry.Normal     :
					// Missing attributes are generated and stored on the mesh, so later buffers
					// reuse them instead of generating them again.
					if (normals == null)
					{
						Console.WriteLine("Shader wants normal but mesh doesnt have them!");
						RecalculateNormals();
					}
					vb.SetVertices(i, normals); break;
					
				case Geometry.Uv         : 
					if (uvs == null)
					{
						Console.WriteLine("Shader wants uvs but mesh doesnt have them!");
						GenerateUVs();
					}
					vb.SetVertices(i, uvs); break;
				case Geometry.Uv2        : 
					if (uvs2 == null)
					{
						Console.WriteLine("Shader wants uvs2 but mesh doesnt have them!");
						GenerateUVs2();
					}
					vb.SetVertices(i, uvs2); break;
					
				case Geometry.Color      : 
					if (colors == null)
					{
						Console.WriteLine("Shader wants colors but mesh doesnt have them!");
						GenerateColors();
					}
					vb.SetVertices(i, colors); break;
				case Geometry.ColorByte  : 
					if (colorsByte == null)
					{
						Console.WriteLine("Shader wants color bytes but mesh doesnt have them!");
						GenerateColorsByte();
					}
					vb.SetVertices(i, colorsByte); break;
				}
			}				

			vb.SetIndices(triangles);
			
			// Stores the caller's array as the key, so changing that array afterwards would desync
			// it from its hash.
			buffers.Add(geom, vb);
			return vb;
		}
		
		public void RecalculateNormals()
		{
			// New zeroed array; each face normal is added to its three vertices and the sums are
			// normalized at the end.
			normals = new Single[vertexCount*3];
			
			Vector3 a,b,c;
			int index;
			
			Vector3 n;
			
			if (drawMode == DrawMode.Triangles)
			{
				for (int i = 0; i < triangles.Length; i+=3) 
				{
					index = triangles[i+0]*3;
					a.X = vertices[index+0];
					a.Y = vertices[index+1];
					a.Z = vertices[index+2];
					
					index = triangles[i+1]*3;
					b.X = vertices[index+0];
					b.Y = vertices[index+1];
					b.Z = vertices[index+2];
					
					index = triangles[i+2]*3;
					c.X = vertices[index+0];
					c.Y = vertices[index+1];
					c.Z = vertices[index+2];
					
					// Each face is normalized before summing, so every face adds the same weight
					// whatever its area.
					n = Vector3.Normalize(Vector3.Cross((c-a),(b-a)));
					
					index = triangles[i+0]*3;
					normals[index+0] += n.X;
					normals[index+1] += n.Y;
					normals[index+2] += n.Z;
	
					index = triangles[i+1]*3;
					normals[index+0] += n.X;
					normals[index+1] += n.Y;
					normals[index+2] += n.Z;
					
					index = triangles[i+2]*3;
					normals[index+0] += n.X;
					normals[index+1] += n.Y;
					normals[index+2] += n.Z;
				}
			}
			else
			{ //TriangleStrip
				// The strip path needs at least two indices; a and b are the first two vertices of
				// the first triangle.
				index = triangles[0]*3;
				a.X = vertices[index+0];
				a.Y = vertices[index+1];
				a.Z = vertices[index+2];
				
				index = triangles[1]*3;
				b.X = vertices[index+0];
				b.Y = vertices[index+1];
				b.Z = vertices[index+2];
				
				int i = 0;
				
				while((i+2)<triangles.Length)
				{
					index = triangles[i+2]*3;
					c.X = vertices[index+0];
					c.Y = vertices[index+1];
					c.Z = vertices[index+2];
					
					// Alternate strip triangles wind the other way, so their cross product is taken
					// the other way round; a and b slide forward one vertex each step. A degenerate
					// joining triangle (a repeated index) has no area and adds nothing.
					n = (i & 1) == 0 ? Vector3.Cross((c-a),(b-a)) : Vector3.Cross((b-a),(c-a));
					if (n.LengthSquared() > 0.0f) n = Vector3.Normalize(n);
					
					index = triangles[i+0]*3;
					normals[index+0] += n.X;
					normals[index+1] += n.Y;
					normals[index+2] += n.Z;
	
					index = triangles[i+1]*3;
					normals[index+0] += n.X;
					normals[index+1] += n.Y;
					normals[index+2] += n.Z;
					
					index = triangles[i+2]*3;
					normals[index+0] += n.X;
					normals[index+1] += n.Y;
					normals[index+2] += n.Z;
					
					a = b;
					b = c;
					
					i++;
				}
			}
			
			// Goes through the index array, so a vertex used several times is normalized again
			// each time, which leaves a unit vector unchanged; vertices not referenced keep zero
			// normals.
			for (int i = 0; i < triangles.Length; i++) 
			{
				index = triangles[i]*3;
				a.X = normals[index+0];
				a.Y = normals[index+1];
				a.Z = normals[index+2];
				a.Normalize(out b);
				
				normals[index+0] = b.X;
				normals[index+1] = b.Y;
				normals[index+2] = b.Z;
			}
		}
		
		public void GenerateUVs()
		{
			uvs = new Single[vertexCount*2];
		}
		
		/// <summary>
		/// Copies uvs when present so both sets match; otherwise uses zeros.
		/// </summary>
		public void GenerateUVs2()
		{
			if (uvs == null)
			{
				uvs2 = new Single[vertexCount*2];
			}	
			else
			{
				uvs2 = uvs.Clone() as float[];
			}
		}
		
		public void GenerateColors()
		{
			// Every channel set to 1 gives opaque white.
			colors = new Single[vertexCount*4];
			
			for (int i = 0; i < colors.Length; i++) 
			{
				colors[i] = 1f;
			}
		}
		
		public void GenerateColorsByte()
		{
			// Every byte 0xff is opaque white in normalized byte form.
			colorsByte = new Byte[vertexCount*4];
			
			for (int i = 0; i < colorsByte.Length; i++) 
				colorsByte[i] = 0xff;
		}
		
		/// <summary>
		/// Disposes cached buffers the same way as ClearBuffers, after the base release.
		/// </summary>
		public override void ReleaseResources()
		{
			base.ReleaseResources();
			
			foreach(KeyValuePair<Geometry[],VertexBuffer> pair in buffers)
			{
				pair.Value.Dispose();
			}	
			buffers.Clear();
		}
	}
	
	public class GeomArrayComparer : IEqualityComparer<Geometry[]> 
	{
        public bool Equals(Geometry[] left, Geometry[] right) 
		{
            // A null array equals only another null.
            if (left == null || right == null) 
			{
               return left == right;
            }
            if (left.Length != right.Length) return false;
            for (int i = 0; i < left.Length; i++) 
			{
                if (!left[i].Equals(right[i])) return false;
            }
            return true;
		}					
		
		public int GetHashCode(Geometry[] key)
		{
			// Order matters: if the values were 1 then 2, the hash is (1*31)^2 = 29; 2 then 1
			// gives (2*31)^1 = 63.
			int hash = 0; 
			foreach(Geometry g in key)
			{
				hash = (hash * 31) ^ ((int)g);
            }
            return hash;
		}
	}
}
