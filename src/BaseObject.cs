using System;

namespace VelroNor
{
	/// <summary>
	/// Root of every scene object: an id and a name, registered with ObjectManager so that
	/// GetObject&lt;T&gt;(id) finds it. An id of -1 is replaced by a generated one.
	/// </summary>
	public class BaseObject
	{
		public int id;
		public string name;
		
		public BaseObject(string name) : this(-1, name)
		{
		}
		
		public BaseObject(int id, string name)
		{
			this.id = id;
			this.name = name;
			this.id = ObjectManager.Instance.AddObject(id, this);
		}
		
		/// <summary>
		/// Every record starts with this header: int32 id, then the name.
		/// </summary>
		public BaseObject(PSSBinaryReader reader) : this(reader.ReadInt32(), reader.ReadString())
		{
		}
		
		public virtual void ReleaseResources()
		{
		}
		
		public virtual void Dump()
		{
			Console.WriteLine(string.Format("[{0}] {1} \"{2}\"", GetType().Name, id, name));
		}
	}
}
