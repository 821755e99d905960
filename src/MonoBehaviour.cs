/*
 * Component base: the reader constructor reads the owner id and enabled flag, looks up that owner,
 * and registers itself in its components under its runtime type.
 */
namespace VelroNor
{
	public class MonoBehaviour : BaseObject
	{
		public bool enabled;
		
		public int gameObjectId;
		public GameObject gameObject;
		
		public MonoBehaviour() : base("monobeh")
		{
		}
		
		public MonoBehaviour(PSSBinaryReader reader) : base(reader)  
		{
			gameObjectId = reader.ReadInt32();
			enabled = reader.ReadBoolean();
			
			gameObject = ObjectManager.Instance.GetObject<GameObject>(gameObjectId);
			
			if (gameObject != null)
			{
				gameObject.components.Add(GetType(),this);
			}
		}
		
		public virtual void AwakeFromLoad()
		{
		}
	}
}
