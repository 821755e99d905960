/*
 * Popup dialogs with an opening animation. BasePopup slides two side backgrounds from near the
 * centre piece out to their resting X. It clips layer 2 to the span between them, then clears the
 * clip, randomizes button animations and calls EndShow. SaveGamePopup is a three-slot save dialog
 * that switches between a slot panel, a stats panel and an overwrite confirmation. Show starts the
 * animation and hides the town buttons. EndShow turns the whole popup on at panel 0. Update
 * advances the animation at double speed, so it lasts half a second.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Trader;

namespace VelroNor
{
	public class BasePopup : MonoBehaviour
	{
		protected Button[]			buttons;
		protected GameObject[]		bkgs;
		protected GameObject[]		scrollBounds;
		protected SpriteText		text;
		protected float				startBarScaleY;
		protected float				startBarPos;

		protected float				startLX;
		protected float				startRX;

		protected float				smallLX;
		protected float				smallRX;

		protected float				elapsedShow = 0.0f;
		protected bool				showing;

		/// <summary>
		/// Reads buttons, backgrounds and scroll bounds as id arrays, then the text id, in this
		/// order.
		/// </summary>
		public BasePopup( PSSBinaryReader reader ) : base(reader)
		{
			int[]				ids;
			
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<Button>(ref buttons, ref ids);
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref bkgs, ref ids);
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref scrollBounds, ref ids);
			
			text = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
		}

		/// <summary>
		/// Captures the side pieces' resting X. StartShow derives the start positions from these,
		/// so this must run first.
		/// </summary>
		public virtual void Initialize( IDialogController ctrl )
		{
			startLX = bkgs[1].localPosition.X;
			startRX = bkgs[2].localPosition.X;
		}

		/// <summary>
		/// elapsedShow runs from 0 to 1 as the lerp factor and is capped at 1, which ends the show.
		/// Example: resting X -6 with the centre at 0 gives a start of -3.9; at 0.5 the piece sits
		/// at -4.95.
		/// </summary>
		public void UpdateShow( float delta )
		{
			elapsedShow += delta;
			if ( elapsedShow > 1.0f )
			{
				elapsedShow = 1.0f;
				showing = false;
			}
		
			bkgs[1].localPosition.X = FMath.Lerp(smallLX, startLX, elapsedShow);
			bkgs[1].RecalcMatrix();
			bkgs[2].localPosition.X = FMath.Lerp(smallRX, startRX, elapsedShow);
			bkgs[2].RecalcMatrix();
		
			Vector3		l;
			Vector3		r;
		
			l = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bkgs[1].Position);
			r = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bkgs[2].Position);
		
			int		x;
			int		w;
		
			// The clip spans the pixels between the two pieces at full screen height, inset one
			// pixel on the left.
			x = (int)FMath.Ceiling((l.X + 0.5f) * Game.screenRect.Width) + 1;
			w = (int)FMath.Ceiling((r.X + 0.5f) * Game.screenRect.Width) - x;
			ObjectManager.Instance.SetLayerClip(2, new ImageRect(x, 0, w, Game.screenRect.Height));
			if (!showing)
			{
				ObjectManager.Instance.ClearLayerClip(2);
				RandomButtonAnimations(buttons);
				EndShow();
			}
		}

		/// <summary>
		/// Only buttons with more than one clip are touched. Odd positions jump to the end of a
		/// random clip and even ones to a random point in it, so the buttons are out of step.
		/// </summary>
		public void RandomButtonAnimations( params Button[] btns )
		{
			for ( int i = 0; i < btns.Length; ++i )
			{
				Button	but;
				
				but = btns[i];
				if (but.anim != null && but.anim.clips != null && but.anim.clips.Length > 1)
				{
					but.anim.clip = but.anim.clips[Game.RandomRange(0, but.anim.clips.Length)];
					but.anim.Play();
					if (i % 2 != 0)
						but.anim[but.anim.clip.name].currentTime = but.anim[but.anim.clip.name].length;
					else
						but.anim[but.anim.clip.name].currentTime = Game.RandomFloatRange(but.anim[but.anim.clip.name].length);
				}
			}
		}

		public void StartShow()
		{
			SoundSystem.Instance.PlaySfx(SFX.Scroll);
			
			// Everything is switched off, then only the root and the first three backgrounds are
			// switched on, so only the frame shows while it opens.
			gameObject.SetActiveRecursively(false);
			gameObject.SetActiveEnabled(true);
			
			for ( int i = 0; i < 3; ++i )
				bkgs[i].SetActiveRecursively(true);
			
			// The side pieces start 35% of the way from their resting X toward the centre piece.
			smallLX = startLX + (bkgs[0].localPosition.X - startLX) * 0.35f;
			smallRX = startRX + (bkgs[0].localPosition.X - startRX) * 0.35f;
			elapsedShow = 0.0f;
			showing = true;
			UpdateShow(0.0f);
		}
		
		public virtual void EndShow() {}
	}
	
	public class SaveGamePopup : BasePopup, IDialog
	{
		protected SpriteText[]	texts;
		protected IDialogController
								ctrl;
		protected int			selSlot;

		public SaveGamePopup( PSSBinaryReader reader ) : base(reader)
		{
			int[]				ids;
			
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<SpriteText>(ref texts, ref ids);
		}

		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}

		/// <summary>
		/// Labels the slot buttons (indices 3–5) as slots 1–3. The base call captures the animation
		/// positions before the popup hides.
		/// </summary>
		public override void Initialize( IDialogController ctrl )
		{
			buttons[3].text.Text = string.Format(Localization.current["M_SlotX"], 1);
			buttons[4].text.Text = string.Format(Localization.current["M_SlotX"], 2);
			buttons[5].text.Text = string.Format(Localization.current["M_SlotX"], 3);
			base.Initialize(ctrl);
			this.ctrl = ctrl;
			gameObject.SetActiveRecursively(false);
		}

		public void Activate() {}
		public void Dactivate() {}

		public void Show()
		{
			StartShow();
			ctrl.GetDialog<Town>((int)GameDialogs.Town).HideButtons();
		}

		/// <summary>
		/// Runs once the opening animation finishes.
		/// </summary>
		public override void EndShow()
		{
			gameObject.SetActiveRecursively(true);
			ShowPanel(0);
			ctrl.OnBecameVisible(this);
		}

		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			ctrl.OnBecameInvisible(this);
		}
		
		public void OnLeave() {}
		
		public void Update()
		{
			if (showing)
			{
				UpdateShow(Time.deltaTime * 2.0f);
			}
		}

		public bool IsPopup() { return true; }

		public void Button_Slot1( Button source )
		{
			SaveSlot(1);
		}
		public void Button_Slot2( Button source )
		{
			SaveSlot(2);
		}
		public void Button_Slot3( Button source )
		{
			SaveSlot(3);
		}
		/// <summary>
		/// Fills texts[1] with money, fortune, people, maps and diamonds, and texts[2] with day,
		/// title, carts and load.
		/// </summary>
		public void Button_Stats( Button source )
		{
			ShowPanel(1);
			texts[1].Text = string.Format("{0}\n{1}\n{2}\n{3}\n{4}",
				string.Format(Localization.current["M_Gold:X"], Trader.TraderManager.Instance.CurrentPlayer.Cash),
				string.Format(Localization.current["M_Fortune:X"], Trader.TraderManager.Instance.CurrentPlayer.ValueOfCashAndBag),
				string.Format(Localization.current["M_People:X"], Trader.TraderManager.Instance.CurrentPlayer.People),
				string.Format(Localization.current["M_Maps:X"], Trader.TraderManager.Instance.CurrentPlayer.Maps),
				string.Format(Localization.current["M_Diamonds:X"], Trader.TraderManager.Instance.CurrentPlayer.AmountOfDiamonds));
			texts[2].Text = string.Format("{0}\n{1}\n{2}\n{3}",
				string.Format(Localization.current["M_Day:X"], Trader.TraderManager.Instance.CurrentPlayer.Day),
				string.Format(Localization.current["M_Title:S"], Trader.TraderManager.Instance.PlayerLevelName),
				string.Format(Localization.current["M_Cars:X"], Trader.TraderManager.Instance.CurrentPlayer.Carts),
				string.Format(Localization.current["M_Capa:X/X"], Trader.TraderManager.Instance.CurrentPlayer.Load,
					Trader.TraderManager.Instance.CurrentPlayer.GetMaximumLoad()));
		}
		public void Button_SaveExit( Button source )
		{
			// Saves to slot 0, then leaves for the main menu.
			Trader.TraderManager.Instance.SaveGame(0);
			Game.ChangeScene(MenuScene.SCENE_MAINMENU);
		}
		
		public void Button_Yes( Button source )
		{
			// Confirms overwriting the slot remembered by SaveSlot.
			Trader.TraderManager.Instance.SaveGame(selSlot);
			ctrl.SetDialog((int)GameDialogs.Town);
		}
		
		public void Button_No( Button source )
		{
			ShowPanel(0);
		}
		
		public void Button_Close( Button source )
		{
			ctrl.SetDialog((int)GameDialogs.Town);
		}
		
		/// <summary>
		/// Panel 0 shows buttons 1–5 and hides all five texts and the buttons at 6 and 7. Panel 1
		/// shows texts 0–2 and hides texts[3] and buttons 1–7. Any other panel shows texts 3–4 and
		/// buttons 6–7, hiding the slot buttons and texts 0–2.
		/// </summary>
		private void ShowPanel( int panel )
		{
			int		i;
			
			if (panel == 0)
			{
				for ( i = 1; i <= 5; ++i )
					buttons[i].gameObject.SetActiveRecursively(true);
				for ( i = 0; i < 5; ++i )
					texts[i].SetActiveRecursively(false);
				buttons[6].gameObject.SetActiveRecursively(false);
				buttons[7].gameObject.SetActiveRecursively(false);
			}
			else if (panel == 1)
			{
				texts[3].SetActiveRecursively(false);
				texts[0].SetActiveRecursively(true);
				for ( i = 1; i < 3; ++i )
					texts[i].SetActiveRecursively(true);
				for ( i = 1; i <= 7; ++i )
					buttons[i].gameObject.SetActiveRecursively(false);
			}
			else
			{
				for ( i = 1; i <= 5; ++i )
					buttons[i].gameObject.SetActiveRecursively(false);
				for ( i = 0; i < 3; ++i )
					texts[i].SetActiveRecursively(false);
				texts[3].SetActiveRecursively(true);
				texts[4].SetActiveRecursively(true);
				buttons[6].gameObject.SetActiveRecursively(true);
				buttons[7].gameObject.SetActiveRecursively(true);
			}
		}

		/// <summary>
		/// An empty slot is saved at once and the popup returns to Town. An occupied slot is
		/// remembered and the confirmation panel shows its save time in local time, town, day and
		/// gold.
		/// </summary>
		public void SaveSlot( int slot )
		{
			if (!PlayerPrefs.HasSaveGame(slot))
			{
				Trader.TraderManager.Instance.SaveGame(slot);
				ctrl.SetDialog((int)GameDialogs.Town);
			}
			else
			{
				selSlot = slot;
				ShowPanel(2);
				SaveGameInfo		info;
				
				info = Trader.TraderManager.Instance.GetSaveGameInfo(slot);
				texts[3].Text = string.Format("{0}\n{1}\n{2}\n{3}\n\n{4}",
					string.Format(Localization.current["M_SaveDate:S"], DateTime.FromBinary(info.time).ToLocalTime().ToString("ddd, MMM d, HH:mm")),
					string.Format(Localization.current["M_Town:S"], Localization.current[TraderGlobals.towns[info.place, 0]]),
					string.Format(Localization.current["M_Day:S"], info.day),
					string.Format(Localization.current["M_Gold:S"], info.gold),
					string.Format(Localization.current["M_WantSaveX?"], slot));
			}
		}
	}
}
