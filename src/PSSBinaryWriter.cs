/*
 * Writes the layout PSSBinaryReader reads back. Each vector or quaternion goes out as its float
 * components in X, Y, Z, W order. Each array goes out as an Int32 count, or -1 for null, followed
 * by its elements.
 */
using System.IO;
using Sce.PlayStation.Core;

namespace VelroNor
{
	public class PSSBinaryWriter : BinaryWriter
	{
		public PSSBinaryWriter(Stream stream) : base(stream)
		{
		}

		public void Write (Vector3[] v)
		{
			if(v == null){
				// The literal -1 binds to the inherited Write(int), so the null marker takes the
				// same four bytes as a real count.
				Write(-1);
			}else{
				Write(v.Length);
				// Each element goes through this class's Write(Vector3), 12 bytes apiece, so
				// either ReadVector3Array or ReadVector3ArrayAsFloatArray can read the result.
				for(int i = 0; i < v.Length; ++i)
					Write(v[i]);
			}
		}
		
		public void Write (Vector2[] v)
		{
			if(v == null){
				Write(-1);
			}else{
				Write(v.Length);
				for(int i = 0; i < v.Length; ++i)
					Write(v[i]);
			}
		}
		
		public void Write (Vector4[] v)
		{
			if(v == null){
				Write(-1);
			}else{
				Write(v.Length);
				for(int i = 0; i < v.Length; ++i)
					Write(v[i]);
			}
		}

		public void Write (int[] v)
		{
			if(v == null){
				Write(-1);
			}
			else{
				Write(v.Length);
				for(int i = 0; i < v.Length; ++i)
					Write(v[i]);
			}
		}
		
		public void Write (float[] v)
		{
			if(v == null){
				Write(-1);
			}else{
				Write(v.Length);
				for(int i = 0; i < v.Length; ++i)
					Write(v[i]);
			}
		}
		
		public void Write (ushort[] v)
		{
			if(v == null){
				Write(-1);
			}else{
				Write(v.Length);
				for(int i = 0; i < v.Length; ++i)
					Write(v[i]);
			}
		}
		
		public void Write (Quaternion q)
		{
			Write(q.X);
			Write(q.Y);
			Write(q.Z);
			Write(q.W);
		}
			
		public void Write (Vector3 v)
		{
			Write(v.X);
			Write(v.Y);
			Write(v.Z);
		}
		
		public void Write (Vector2 v)
		{
			Write(v.X);
			Write(v.Y);
		}
		
		public void Write (Vector4 c)
		{
			Write(c.X);
			Write(c.Y);
			Write(c.Z);
			Write(c.W);
		}
		
		public void WriteSBytesArray (sbyte[] bytes)
		{
			if(bytes == null){
				Write(-1);
			}else{
				Write(bytes.Length);
				// Each element binds to the one-byte Write(sbyte), matching ReadSByteArray.
				for(int i = 0; i < bytes.Length; ++i)
					Write(bytes[i]);
			}
		}
	}
}
