/*
 * The main menu's button panel: it shows or hides itself together with three shared menu objects
 * and routes each button press to the TraderMenu controller. Initialize hides everything and sets
 * the sound icon from the saved audio flag. Show picks the language button frame, disables a
 * button when save slot 0 is empty, and reports visibility to the controller.
 */
using Sce.PlayStation.Core.Input;

namespace VelroNor
{
	public class MainButtons : MonoBehaviour, IDialog
	{
		protected TraderMenu ctrl;
		
		protected Button[] buttons;
		protected GameObject[] objs;
		
		public MainButtons(PSSBinaryReader reader) : base(reader)
		{
			int[] ids = reader.ReadInt32Array();
			
			ObjectManager.Instance.GetObjects<Button>(ref buttons, ref ids);
		}
		
		public override void AwakeFromLoad ()
		{
			base.AwakeFromLoad ();
			
			// These objects are found by name, so they must exist in the loaded scene.
			objs = new GameObject[3];
			objs[0] = ObjectManager.Instance.Find("upperButtons");
			objs[1] = ObjectManager.Instance.Find("menuBottom");
			objs[2] = ObjectManager.Instance.Find("menuLogo");
		}
		
		public void Initialize(IDialogController ctrl)
		{
			// The controller is cast to TraderMenu because StartGame and LoadGame are called on
			// it. A controller of any other type leaves ctrl null.
			this.ctrl = ctrl as TraderMenu;
			gameObject.SetActiveRecursively(false);
			
			for(int i=0; i<objs.Length; i++)
				objs[i].SetActiveRecursively(false);
			
			(ObjectManager.Instance.Find("soundOnIcon") as Sprite).ChangeFrame3(PlayerPrefs.IsFlagEnabled(PlayerPrefsFlags.AudioEnabled) ? 64.0f : 63.0f);
		}
		
		public void Activate()
		{
			
		}
		
		public void Dactivate()
		{
			
		}
		
		public void Show()
		{
			gameObject.SetActiveRecursively(true);
			
			for(int i=0; i<objs.Length; i++)
				objs[i].SetActiveRecursively(true);
			
			// Each listed language ID selects a frame for buttons[5]'s background. Any ID not
			// listed keeps frame 3.
			int frameIdx = 3;
			
			switch(PlayerPrefs.LanguageID)
			{
			case 0:
				frameIdx = 4;
				break;
				
			case 1:
				frameIdx = 3;
				break;
				
			case 3:
				frameIdx = 5;
				break;
				
			case 4:
				frameIdx = 6;
				break;
				
			case 2:
				frameIdx = 2;
				break;
			}
			
			(buttons[5].bkg as Sprite).ChangeFrame3(frameIdx);
			
			// With no save in slot 0, buttons[1] is dimmed and disabled through SetActive.
			if(!PlayerPrefs.HasSaveGame(0))
			{
				buttons[1].SetActive(false);
			}
			
			ctrl.OnBecameVisible(this);
		}
		
		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			ctrl.OnBecameInvisible(this);
		}
		
		public bool IsPopup()
		{
			return false;
		}
		
		public void OnLeave()
		{
			
		}
		
		public void Update()
		{
			
		}
		
		/// <summary>
		/// An existing save sends the player to the new-game popup first. Otherwise the game starts
		/// at once.
		/// </summary>
		public void Button_NewGame(Button source)
		{
			if(PlayerPrefs.HasSaveGame(0))
			{
				ctrl.SetDialog((int)MenuDialog.NewGamePopup);
			}
			else
			{
				ctrl.StartGame();
			}
		}
		
		public void Button_Credits(Button source)
		{
			ctrl.SetDialog((int)MenuDialog.CreditsPopup);
		}
		
		public void Button_Load(Button source)
		{
			ctrl.SetDialog((int)MenuDialog.LoadGamePopup);
		}
		
		public void Button_Continue(Button source)
		{
			ctrl.LoadGame(0);
		}
		
		public void Button_Language(Button source)
		{
			ctrl.SetDialog((int)MenuDialog.LanguageSelect);
		}
		
		public void Button_Sound(Button source)
		{
			Sprite soundSprite = source.bkg as Sprite;
			// The icon's current frame holds the state. Frame 63 switches to 64 with audio
			// enabled; any other frame switches to 63 with audio disabled. The saved flag is
			// updated to match.
			if(soundSprite.frameIdx == 63)
			{
				soundSprite.ChangeFrame3(64.0f);
				PlayerPrefs.EnableFlag(PlayerPrefsFlags.AudioEnabled, true);
				SoundSystem.Instance.SetAudioEnabled(true);
			}
			else
			{
				soundSprite.ChangeFrame3(63.0f);
				PlayerPrefs.EnableFlag(PlayerPrefsFlags.AudioEnabled, false);
				SoundSystem.Instance.SetAudioEnabled(false);
			}
		}
		
		public void Button_Help(Button source)
		{
			// The three shared menu objects are hidden before the help popup opens. The other
			// buttons leave them shown.
			for(int i=0; i<objs.Length; i++)
				objs[i].SetActiveRecursively(false);
			
			ctrl.SetDialog((int)MenuDialog.HelpPopup);
		}
	}
}
