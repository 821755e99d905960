/*
 * Shrinks a quad mesh to show progress by moving two of its corners, and their UVs, toward the
 * opposite edge. The constructor copies the mesh's positions and UVs into working arrays and finds
 * the position and UV streams in its vertex buffer. The original mesh arrays stay untouched as the
 * full-size reference. Each Update method interpolates new edge values from that reference by a
 * fraction, then uploads the changed data to the buffer.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;


namespace VelroNor
{
	public class SpriteProgressBar
	{
		private Mesh mesh;
		private float[] vertices;
		private float[] uvs;

		private VertexBuffer vertexBuffer;
		private int vertcesIndex = -1;
		private int uvIndex = -1;
		public SpriteProgressBar (Mesh mesh)
		{
			this.mesh = mesh;
			vertices = mesh.vertices.Clone() as float[];
			uvs = mesh.uvs.Clone() as float[];
			// The buffer and stream indices come from the last pair enumerated; an index stays -1
			// if that pair lacks the matching Geometry.
			foreach(KeyValuePair<Geometry[],VertexBuffer> pair in mesh.buffers) {
				vertexBuffer = pair.Value;
				vertcesIndex = Array.IndexOf(pair.Key, Geometry.Position);
				uvIndex = Array.IndexOf(pair.Key, Geometry.Uv);
			}
		}

		/// <summary>
		/// Positions hold three floats per vertex and UVs two, so indices 3 and 6 are the x of
		/// vertices 1 and 2, and indices 2 and 4 are their u. For example, with x running from 0 to
		/// 10 and X = 0.5, both x values become 5.
		/// </summary>
		public void UpdateHorizontalProgress(float X)
		{
			float val = mesh.vertices [0] + (mesh.vertices [3] - mesh.vertices [0]) * X;
			vertices [3] = val;
			vertices [6] = val;
			val = mesh.uvs [0] + (mesh.uvs [2] - mesh.uvs [0]) * X;
			uvs [2] = val;
			uvs [4] = val;
			UpdateMeshHoriz ();
		}

		public void UpdateHorizontalProgressRotated(float X)
		{
			float val = mesh.vertices [0] + (mesh.vertices [3] - mesh.vertices [0]) * X;
			vertices [3] = val;
			vertices [6] = val;
			val = mesh.uvs [1] + (mesh.uvs [3] - mesh.uvs [1]) * X;
			uvs [3] = val;
			uvs [5] = val;
			UpdateMeshHoriz ();
		}

		public void UpdateVerticalProgress(float Y)
		{
			float val = vertices [7] + (mesh.vertices [4] - mesh.vertices [7]) * Y;
			vertices [1] = val;
			vertices [4] = val;
			val = mesh.uvs [5] - (mesh.uvs [5] - mesh.uvs [3]) * Y;
			uvs [1] = val;
			uvs [3] = val;
			UpdateMeshVert ();
		}

		public void UpdateProgress(float X, float Y)
		{
			float val = mesh.vertices [3] - mesh.vertices [0];
			float val2 = mesh.vertices [4] - mesh.vertices [7];
			val *= X;
			val2 *= Y;
			vertices [3] = vertices[0] + val;
			vertices [6] = vertices[0] + val;
			vertices [1] = vertices[7] + val2;
			vertices [4] = vertices[7] + val2;
			val = mesh.uvs [2] - mesh.uvs [0];
			val2 = mesh.uvs [5] - mesh.uvs [3];
			val *= X;
			val2 *= Y;
			uvs [2] = uvs[0] + val;
			uvs [4] = uvs[0] + val;
			uvs [1] = uvs[5] - val2;
			uvs [3] = uvs[5] - val2;
			UpdateMesh ();
		}

		private void UpdateMeshHoriz()
		{
			vertexBuffer.SetVertices (vertcesIndex, vertices, 1, 1, 2);
			vertexBuffer.SetVertices (uvIndex, uvs, 0, 0, 4);
		}

		private void UpdateMeshVert()
		{
			vertexBuffer.SetVertices (vertcesIndex, vertices, 0, 0, 2);
			vertexBuffer.SetVertices (uvIndex, uvs, 0, 0, 2);
		}

		private void UpdateMesh()
		{
			vertexBuffer.SetVertices (vertcesIndex, vertices);
			vertexBuffer.SetVertices (uvIndex, uvs);
		}
	}
}
