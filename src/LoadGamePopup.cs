/*
 * Confirmation popup for loading one of three save slots. Show starts the BasePopup show
 * animation, and Update advances it at double speed until EndShow activates the objects and opens
 * panel 0, the slot list. Picking a slot stores it in selSlot and switches to panel 1, whose text
 * lists that save's date, town, day and gold. From there Load goes back to the main dialog and
 * asks TraderMenu to load selSlot, while Back returns to the list.
 */
using System;

namespace VelroNor
{
	/// <summary>
	/// Load Game confirmation Popup.
	/// </summary>
	public class LoadGamePopup : BasePopup, IDialog
	{
		#region Variables
		protected SpriteText loadText;

		protected TraderMenu ctrl;

		private int selSlot;
		#endregion
		
		#region Constructor
		public LoadGamePopup(PSSBinaryReader reader) : base(reader)
		{
			loadText = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}

		public override void Initialize (IDialogController ctrl)
		{
			base.Initialize (ctrl);
			// `as` leaves ctrl null when the controller is not a TraderMenu, and every later call
			// through ctrl would then fail.
			this.ctrl = ctrl as TraderMenu;

			// Slot labels are filled once from the "M_SlotX" format with the numbers 1 to 3.
			buttons[1].text.Text = string.Format(Localization.current["M_SlotX"], 1);
			buttons[2].text.Text = string.Format(Localization.current["M_SlotX"], 2);
			buttons[3].text.Text = string.Format(Localization.current["M_SlotX"], 3);
			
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

		public override void EndShow ()
		{
			base.EndShow();

			gameObject.SetActiveRecursively(true);

			ShowPanel(0);

			ctrl.OnBecameVisible(this);
		}

		/// <summary>
		/// Panel 0 shows slot buttons 1–3 and hides buttons 4, 5 and the detail text; any other
		/// value shows the opposite set.
		/// </summary>
		public void ShowPanel(int panel)
		{
			if (panel == 0)
			{
				buttons[4].gameObject.SetActiveRecursively(false);
				buttons[5].gameObject.SetActiveRecursively(false);
				text.SetActiveRecursively(false);
				for (int i = 1; i <= 3; i++)
				{
					buttons[i].gameObject.SetActiveRecursively(true);

					// A slot without a save stays visible but has its button switched off.
					if (!PlayerPrefs.HasSaveGame(i))
					{
						buttons[i].SetActive(false);
					}
				}
			}
			else
			{
				buttons[1].gameObject.SetActiveRecursively(false);
				buttons[2].gameObject.SetActiveRecursively(false);
				buttons[3].gameObject.SetActiveRecursively(false);
				buttons[4].gameObject.SetActiveRecursively(true);
				buttons[5].gameObject.SetActiveRecursively(true);
				text.SetActiveRecursively(true);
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
				// Doubling deltaTime makes the show animation run at twice real-time speed.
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
		public void Button_Slot1(Button source)
		{
			ShowSlot(1);
		}
		
		public void Button_Slot2(Button source)
		{
			ShowSlot(2);
		}
		
		public void Button_Slot3(Button source)
		{
			ShowSlot(3);
		}
		
		public void Button_Load(Button source)
		{
			// The dialog is switched back before the load call, so the load starts with the main
			// dialog already selected.
			ctrl.SetDialog(TraderMenu.DLG_MAIN);

			ctrl.LoadGame(selSlot);
		}
		
		public void Button_Back(Button source)
		{
			ShowPanel(0);
		}
		#endregion
		#endregion
		
		private void ShowSlot(int slot)
		{
			selSlot = slot;
			
			ShowPanel(1);
			
			// selSlot is set before this, so Button_Load later loads the same slot whose details
			// are shown here.
			Trader.SaveGameInfo saveGame = Trader.TraderManager.Instance.GetSaveGameInfo(selSlot);
			
			// save date, town, day, gold
			string text1 = "{0}\n{1}\n{2}\n{3}";
			
			// DateTime.FromBinary decodes the stored time, which is converted to local time and
			// formatted as short weekday, month, day and 24-hour time; the town name comes from
			// the localization key in column 0 of the place's row.
			string str = string.Format(text1, 
				string.Format(Localization.current["M_SaveDate:S"], System.DateTime.FromBinary(saveGame.time).ToLocalTime().ToString("ddd, MMM d, HH:mm")),
				string.Format(Localization.current["M_Town:S"], Localization.current[Trader.TraderGlobals.towns[saveGame.place,0]]),
				string.Format(Localization.current["M_Day:S"], saveGame.day),
				string.Format(Localization.current["M_Gold:S"], saveGame.gold)
			);
			
			text.Text = str;
		}
	}
}
