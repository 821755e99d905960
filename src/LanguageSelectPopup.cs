/*
 * Lets the player pick a language from a fixed set of buttons. Initialize stores the controller
 * and hides the popup; Show and Hide switch the whole object tree on or off and report visibility
 * to the controller. Each language button passes a fixed id to SetLanguage, which either goes back
 * to the map or changes the language.
 */
namespace VelroNor
{
	/// <summary>
	/// Language select Popup.
	/// </summary>
	public class LanguageSelectPopup : MonoBehaviour, IDialog
	{
		#region Variables
		protected Button[] buttons;

		protected GameObject[] bkgs;
		
		protected GameObject[] scrollBounds;
		
		protected SpriteText text;

		protected IDialogController ctrl;
		#endregion
		
		#region Constructor
		/// <summary>
		/// Reads three reference arrays and then one object id; this order must match the
		/// serialized data.
		/// </summary>
		public LanguageSelectPopup(PSSBinaryReader reader) : base(reader)
		{
			int[] refs = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref buttons, ref refs);
			
			refs = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref bkgs, ref refs);
			
			refs = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref scrollBounds, ref refs);
			
			text = (SpriteText)ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}
		#endregion
		
		#region IDialog implementation
		public void Initialize (IDialogController ctrl)
		{
			this.ctrl = ctrl;
			
			gameObject.SetActiveRecursively(false);
		}
		
		public void Activate ()
		{
		}

		public void Dactivate ()
		{
		}
		
		public void Show ()
		{
			gameObject.SetActiveRecursively(true);
			
			ctrl.OnBecameVisible(this);
		}
		
		public void Hide ()
		{
			gameObject.SetActiveRecursively(false);
			
			ctrl.OnBecameInvisible(this);
		}

		public void OnLeave ()
		{
		}
		#endregion
		

		
		#region IUpdatable
		public void Update()
		{
		}
		#endregion

		#region IDialog implementation
		public bool IsPopup ()
		{
			return false;
		}
		#endregion
		
		#region Public methods
		public void Button_Close(Button source)
		{
			ctrl.SetDialog(Town.TID_MAP);
		}
		
		public void Button_LangEN(Button source)
		{
			SetLanguage(1);
		}
		
		public void Button_LangGB(Button source)
		{
			SetLanguage(0);
		}
		
		public void Button_LangDE(Button source)
		{
			SetLanguage(2);
		}
		
		public void Button_LangES(Button source)
		{
			SetLanguage(3);
		}
		
		public void Button_LangFR(Button source)
		{
			SetLanguage(4);
		}
		

		#endregion
		
		/// <summary>
		/// Choosing the language already in PlayerPrefs just returns to the map; any other id
		/// changes the localization and hands over to Game.ChangeScene with null instead of
		/// returning to the map.
		/// </summary>
		public void SetLanguage(int langId)
		{
			if (langId == PlayerPrefs.LanguageID)
			{
				ctrl.SetDialog(Town.TID_MAP);
			}
			else
			{
				Game.localization.ChangeLanguage(langId);
				Game.ChangeScene(null);
			}
		}
	}
}
