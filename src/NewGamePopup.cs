/*
 * Asks the player to confirm starting a new game. Show runs the BasePopup show animation, Update
 * steps it at double speed, and EndShow activates the objects and reports visibility to the
 * TraderMenu controller. Yes asks the controller to start a game; No and Close both return to the
 * main dialog.
 */
namespace VelroNor
{
	/// <summary>
	/// New game confirmation Popup.
	/// </summary>
	public class NewGamePopup : BasePopup, IDialog
	{
		#region Variables
		protected TraderMenu ctrl;
		#endregion
		
		#region Constructor
		public NewGamePopup(PSSBinaryReader reader) : base(reader)
		{
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}

		public override void Initialize (IDialogController ctrl)
		{
			base.Initialize (ctrl);
			// A controller that is not a TraderMenu leaves ctrl null.
			this.ctrl = ctrl as TraderMenu;
			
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
		}

		public override void EndShow()
		{
			base.EndShow();
			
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
			if (showing)
			{
				UpdateShow(Time.deltaTime * 2.0f);
			}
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
			ctrl.SetDialog(TraderMenu.DLG_MAIN);
		}
		
		#region Yes/No
		public void Button_Yes(Button source)
		{
			ctrl.StartGame();
		}
		
		public void Button_No(Button source)
		{
			ctrl.SetDialog(TraderMenu.DLG_MAIN);
		}
		#endregion
		#endregion
	}
}
