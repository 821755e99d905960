/*
 * A trading menu screen reached from the town. The constructor resolves its buttons and scenery
 * from serialized object ids. Initialize stores the game controller and starts hidden. Show
 * re-activates everything and hides the fifth button when the exchange has no quest. Activate
 * opens the tutorial the first time the screen is entered from Town. Each action button hides the
 * first five buttons before the controller switches to the chosen dialog.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace VelroNor
{
	//---------------------------------------------------------------------
	// Screen of cantor menu
	//---------------------------------------------------------------------
	public class Cantor : MonoBehaviour, IDialog
	{
		protected TraderGame	ctrl;
		protected Button[]		buttons;
		protected GameObject[]	scenery;

		public Trader.Quest		currentQuest = null;

		/// <summary>
		/// Reads two id arrays, buttons first and then scenery; the order must match the serialized
		/// data.
		/// </summary>
		public Cantor( PSSBinaryReader reader ) : base(reader)
		{
			int[]	ids;

			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<Button>(ref buttons, ref ids);
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref scenery, ref ids);
		}

		public void Initialize( IDialogController ctrl )
		{
			this.ctrl = ctrl as TraderGame;
			gameObject.SetActiveRecursively(false);
		}

		public void Activate()
		{
			Helpers.EnableButtons(buttons, true);
			if (ctrl.LastDialog == (int)GameDialogs.Town)
			{
				// The flag is set before the popup opens, so the tutorial appears only once. The
				// buttons stay hidden behind it.
				if (!Trader.TraderManager.Instance.IsTutorialFinished(Trader.Tutorials.CantorStart))
				{
					HideButtons();
					Trader.TraderManager.Instance.SetTutorialFinished(Trader.Tutorials.CantorStart);
					ctrl.GetDialog<TutorialPopup>(GameDialogs.TutorialPopup).Setup(3, Trader.Tutorials.Cantor);
					ctrl.SetDialog((int)GameDialogs.TutorialPopup);
				}
			}
		}
		
		public void Dactivate()
		{
			Helpers.EnableButtons(buttons, false);
		}

		/// <summary>
		/// The recursive activation also re-shows any buttons hidden earlier, so the fifth button
		/// only stays off when no quest is found.
		/// </summary>
		public void Show()
		{
			gameObject.SetActiveRecursively(true);
			ctrl.EnableBackround(true);
			ctrl.EnableTilebar(true);
			currentQuest = Trader.TraderManager.Instance.CurrentPlace.Exchange.GetQuest();
			if (currentQuest == null)
			{
				buttons[4].gameObject.SetActiveRecursively(false);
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
			currentQuest = null;
		}

		public void Update()
		{
		}

		public void Button_Back( Button source )
		{
			ctrl.SetDialog((int)GameDialogs.Town);
		}
		public void Button_Diamonds( Button source )
		{
			HideButtons();
			ctrl.SetDialog((int)GameDialogs.SellDiamonds);
		}
		public void Button_BuyCart( Button source )
		{
			HideButtons();
			ctrl.SetDialog((int)GameDialogs.BuyCartPopup);
		}
		public void Button_SellCart( Button source )
		{
			HideButtons();
			ctrl.SetDialog((int)GameDialogs.SellCartPopup);
		}
		/// <summary>
		/// The popup receives the quest and the Cantor id as its caller, so it can return here.
		/// </summary>
		public void Button_Quest( Button source )
		{
			HideButtons();
			ctrl.GetDialog<QuestPopup>(GameDialogs.QuestPopup).SetCaller(currentQuest, GameDialogs.Cantor);
			ctrl.SetDialog((int)GameDialogs.QuestPopup);
		}

		/// <summary>
		/// Assumes the buttons array holds at least five entries.
		/// </summary>
		public void HideButtons()
		{
			for (int i = 0; i < 5; ++i)
				buttons[i].gameObject.SetActiveRecursively(false);
		}
	}
}
