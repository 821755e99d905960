/*
 * Reads the little-endian binary format that PSSBinaryWriter produces. Vectors and quaternions are
 * consecutive floats in X, Y, Z, W order. Arrays are an Int32 element count followed by the
 * elements, where a count of -1 stands for a null array. Every array reader follows that pattern,
 * so a stream must be read back with the same sequence of calls and element types it was written
 * with.
 */
using System.IO;
using Sce.PlayStation.Core;
namespace VelroNor
{
	public class PSSBinaryReader : BinaryReader
	{
		public PSSBinaryReader(Stream stream) : base(stream)
		{
		}
		
		/// <summary>
		/// Object initializers run their assignments in source order, so the four floats are
		/// consumed as X, Y, Z, W, as PSSBinaryWriter.Write(Vector4) emits them.
		/// </summary>
		public Vector4 ReadVector4 ()
		{
			return new Vector4(){
				X = ReadSingle(),
				Y = ReadSingle(),
				Z = ReadSingle(),
				W = ReadSingle()
			};
		}
		
		public Vector3 ReadVector3 ()
		{
			return new Vector3(){
				X = ReadSingle(),
				Y = ReadSingle(),
				Z = ReadSingle()
			};
		}
		
		public Vector2 ReadVector2 ()
		{
			return new Vector2(){
				X = ReadSingle(),
				Y = ReadSingle()
			};
		}

		public Quaternion ReadQuaternion ()
		{
			return new Quaternion(){
				X = ReadSingle(),
				Y = ReadSingle(),
				Z = ReadSingle(),
				W = ReadSingle()
			};
		}
		
		public int[] ReadInt32Array()
		{
			var bufferSize = ReadInt32();

			// null arrays are saved out as a -1
			if (bufferSize == -1)
				return null;
			
			// A count of zero gives an empty array. Any other negative count makes the allocation
			// throw OverflowException, and a stream that ends early throws EndOfStreamException.
			var buffer = new int[bufferSize];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadInt32();			
			return buffer;
		}
		
		public int[][] ReadInt32ArrayArray()
		{
			// The outer count comes first, then each inner array with its own count prefix, so an
			// inner entry can be null; e.g. 2, 1, 7, -1 reads as { {7}, null }.
			var bufferSize = ReadInt32();

			if (bufferSize == -1)
				return null;

			var buffer = new int[bufferSize][];
			for (int i = 0; i < bufferSize; ++i)
				buffer[i] = ReadInt32Array();
			return buffer;
		}
		
		public ushort[] ReadUShortArray()
		{
			var bufferSize = ReadInt32();

			if (bufferSize == -1)
				return null;

			var buffer = new ushort[bufferSize];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadUInt16();			
			return buffer;
		}
		
		public Vector4[] ReadVector4Array()
		{
			var bufferSize = ReadInt32();
			
			if (bufferSize == -1)
				return null;			
			
			var buffer = new Vector4[bufferSize];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadVector4();
			
			return buffer;
		}
		
		public Vector3[] ReadVector3Array()
		{
			var bufferSize = ReadInt32();
			
			if (bufferSize == -1)
				return null;			
			
			var buffer = new Vector3[bufferSize];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadVector3();
			
			return buffer;
		}

		public float[] ReadFloatArray()
		{
			var bufferSize = ReadInt32();
			
			if (bufferSize == -1)
				return null;
			
			var buffer = new float[bufferSize];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadSingle();
			
			return buffer;
		}
		
		public float[] ReadVector3ArrayAsFloatArray()
		{
			var bufferSize = ReadInt32();
			
			if (bufferSize == -1)
				return null;			
			
			// The prefix counts vectors, not floats: a count of 2 reads 6 floats laid out X0, Y0,
			// Z0, X1, Y1, Z1, the bytes PSSBinaryWriter.Write(Vector3[]) writes.
			var buffer = new float[bufferSize*3];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadSingle();
			
			return buffer;
		}
		
		public float[] ReadVector2ArrayAsFloatArray()
		{
			var bufferSize = ReadInt32();
			
			if (bufferSize == -1)
				return null;
			
			// Two floats per vector, so a prefix of 3 reads 6 floats as X, Y pairs.
			var buffer = new float[bufferSize*2]; 
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadSingle();
			
			return buffer;
		}
		
		public float[] ReadVector4ArrayAsFloatArray()
		{
			var bufferSize = ReadInt32();
			
			if (bufferSize == -1)
				return null;
			
			// Four floats per vector, flattened from the bytes ReadVector4Array would read.
			var buffer = new float[bufferSize*4];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadSingle();
			
			return buffer;
		}
		
		public Vector2[] ReadVector2Array ()
		{
			var bufferSize = ReadInt32();

			if (bufferSize == -1)
				return null;

			var buffer = new Vector2[bufferSize];
			for (int i = 0; i < bufferSize; ++i)
				buffer[i] = ReadVector2();
			return buffer;
		}

		public sbyte[] ReadSByteArray()
		{
			var bufferSize = ReadInt32();
			
			if (bufferSize == -1)
				return null;			
			
			var buffer = new sbyte[bufferSize];
			for(int i = 0; i < buffer.Length; ++i)
				buffer[i] = ReadSByte();
			
			return buffer;
		}
	}
}
