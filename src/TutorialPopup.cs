/*
 * Tutorial hint popup for one area of the game. Setup must come before Show: it records the dialog
 * id to return to and which tutorial to show. Show starts the show animation and hides the town
 * buttons. EndShow activates the popup and, depending on the tutorial, shows the area icon at a
 * given frame, the map icon or no icon, together with the matching text. Close goes to the stored
 * dialog.
 */
namespace VelroNor
{
	/// <summary>
	/// Tutorial popup.
	/// </summary>
	public class TutorialPopup : BasePopup, IDialog
	{
		#region Variables
		protected Sprite icon;

		protected GameObject iconMap;

		protected TraderGame ctrl;
		
		protected Sprite sprite;

		protected int dlgBack;

		protected Trader.Tutorials helpId;
		#endregion

		#region Constructor
		public TutorialPopup(PSSBinaryReader reader) : base(reader)
		{
			icon = ObjectManager.Instance.GetObject<Sprite>(reader.ReadInt32());
			iconMap = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}

		public override void Initialize (IDialogController ctrl)
		{
			base.Initialize (ctrl);
			this.ctrl = ctrl as TraderGame;
			
			gameObject.SetActiveRecursively(false);
		}
		#endregion
		
		#region IDialog implementation
		public void Activate ()
		{
		}

		public void Dactivate ()
		{
		}

		public void Show ()
		{
			StartShow();

			// The town buttons are hidden when the animation starts, not when it ends.
			ctrl.GetDialog<Town>(Town.TID_TOWN).HideButtons();
		}

		public override void EndShow()
		{
			gameObject.SetActiveRecursively(true);
			
			ctrl.OnBecameVisible(this);

			// A tutorial value outside these five cases leaves the icons and text as they were.
			switch (helpId)
			{
				case Trader.Tutorials.Cantor:
					iconMap.SetActiveRecursively(false);
					icon.SetActiveRecursively(true);
					icon.ChangeFrame3(86);
					text.Text = Localization.current["TT_Kantor"];
					break;
				case Trader.Tutorials.Tavern:
					iconMap.SetActiveRecursively(false);
					icon.SetActiveRecursively(true);
					icon.ChangeFrame3(84);
					text.Text = Localization.current["TT_Tavern"];
					break;
				case Trader.Tutorials.Market:
					iconMap.SetActiveRecursively(false);
					icon.SetActiveRecursively(true);
					icon.ChangeFrame3(82);
					text.Text = Localization.current["TT_Markt"];
					break;
				// Map shows text only with both icons hidden; MapTown shows the map icon in place
				// of the sprite.
				case Trader.Tutorials.Map:
					iconMap.SetActiveRecursively(false);
					icon.SetActiveRecursively(false);
					text.Text = Localization.current["TT_Map"];
					break;
				case Trader.Tutorials.MapTown:
					iconMap.SetActiveRecursively(true);
					icon.SetActiveRecursively(false);
					text.Text = Localization.current["TT_InMap"];
					break;
			}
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
			if (showing)
			{
				UpdateShow(Time.deltaTime * 2.0f);
			}
		}
		#endregion

		#region IDialog implementation
		public bool IsPopup ()
		{
			return true;
		}
		#endregion

		#region Public methods
		public void Button_Close(Button source)
		{
			// dlgBack comes from Setup; if Setup was never called it is 0.
			ctrl.SetDialog(dlgBack);
		}
		#endregion

		public void Setup(int dlgBack, Trader.Tutorials tut)
		{
			this.dlgBack = dlgBack;
			helpId = tut;
		}
	}
}
