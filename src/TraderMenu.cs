/*
 * Controls which menu dialog is shown. Dialogs are resolved from object ids and indexed by
 * MenuDialog values. A switch runs in steps: SetDialog hides the current dialog, that dialog's
 * Hide calls OnBecameInvisible, which shows the new dialog, and the new dialog's Show calls
 * OnBecameVisible to activate it.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Trader;

namespace VelroNor
{
	public class TraderMenu : MonoBehaviour, IDialogController
	{
		public const int DLG_MAIN = (int)MenuDialog.MainButtons;

		private int[] _ids;
		
		protected IDialog[] dialogs;
		
		private MenuDialog _currentDialog, _newDialog;
		private MenuDialog _lastDialog;
		
		public TraderMenu(PSSBinaryReader reader) : base(reader)
		{
			_ids = reader.ReadInt32Array();
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
			
			// Each id's object must carry an IDialog component. Array order decides which
			// MenuDialog value maps to which dialog.
			dialogs = new IDialog[_ids.Length];
			
			for(int i=0; i<_ids.Length; i++)
			{
				GameObject obj = ObjectManager.Instance.GetObject<GameObject>(_ids[i]);
				
				dialogs[i] = obj.FindComponent<IDialog>() as IDialog;
			}
		}
		
		public void Start()
		{
			TraderManager TM = TraderManager.Instance;
			
			for(int i=0; i<dialogs.Length; i++)
			{
				dialogs[i].Initialize(this);
			}
			
			// Update and SetDialog treat a negative value as no dialog. In that case SetDialog(0)
			// skips hiding and shows dialog 0 directly through OnBecameInvisible.
			_currentDialog = MenuDialog.None;
			_lastDialog = MenuDialog.None;
			SetDialog(0);
		}
		
		public void Update()
		{
			if(_currentDialog >= 0)
				dialogs[(int)_currentDialog].Update();
		}
		
		public void OnLeave()
		{
			TraderManager.ReleaseInstance();
		}
		
		public void OnBecameVisible(IDialog dlg)
		{
			// Activates the pending dialog rather than dlg, so it relies on _newDialog still
			// naming the dialog being shown.
			dialogs[(int)_newDialog].Activate();
		}
		
		public void OnBecameInvisible(IDialog dlg)
		{
			// The current dialog changes only here, after the old one has hidden, and then the new
			// one is shown.
			_currentDialog = _newDialog;
			dialogs[(int)_newDialog].Show();
		}
		
		public void SetDialog(int dialog)
		{
			// Records the dialog being left, which is exposed through LastDialog.
			_lastDialog = _currentDialog;
			_newDialog = (MenuDialog)dialog;
			
			if(_currentDialog >= 0)
			{
				dialogs[(int)_currentDialog].Dactivate();
				dialogs[(int)_currentDialog].Hide();
			}
			else
			{
				OnBecameInvisible(null);
			}
		}
		
		public IDialog CurrentDialogIface
		{
			get
			{
				if(_currentDialog >= 0)
					return dialogs[(int)_currentDialog];
				return null;
			}
		}
		
		public int NewDialog
		{
			get { return (int)_newDialog; }
		}
		
		public int LastDialog
		{
			get { return (int)_lastDialog; }
		}
		
		public void PushDialog(int dialog)
		{
		}
		
		public void PopDialog()
		{
		}
		
		public T GetDialog<T>(int dialog) where T : class
		{
			return dialogs[dialog] as T;
		}
		
		public void HideDialog(int dialog)
		{
		}
		
		public void LoadGame(int slot)
		{
			// The slot reaches GameScene through a static field set before the scene change.
			// StartGame sets -1 instead and opens the intro slideshow.
			GameScene.slot = slot;
			Game.ChangeScene(GameScene.SCENE_GAME);
		}
		
		public void StartGame()
		{
			GameScene.slot = -1;
			Game.Slideshow("intro");
		}
	}
}
