/*
 * Popup for dismissing crew in groups of 1, 2 or 5, shown after the BasePopup animation. If even
 * one person cannot be sacked, ShowMessage replaces the choices with a message and an OK button
 * (button 4). Otherwise each choice is enabled only when CanSackPeople allows that count. Every
 * exit returns to dialog 2.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public class FireManPopup : BasePopup, IDialog
	{
		protected IDialogController ctrl;
		
		public FireManPopup(PSSBinaryReader reader) : base(reader)
		{
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}
		
		public override void Initialize(IDialogController ctrl)
		{
			base.Initialize(ctrl);
			this.ctrl = ctrl;
			gameObject.SetActiveRecursively(false);
			
			buttons[1].text.Text = String.Format(Localization.current["M_FireX"],1);
			buttons[2].text.Text = String.Format(Localization.current["M_FireX"],2);
			buttons[3].text.Text = String.Format(Localization.current["M_FireX"],5);
		}
		
		public void Activate(){}
		public void Dactivate(){}
		public void Show()
		{
			StartShow();
		}
		
		public override void EndShow ()
		{
			gameObject.SetActiveRecursively(true);
			
			// Any result other than OK for a single person switches to message mode.
			if(Trader.TraderManager.Instance.CanSackPeople(1) != Trader.SellPeopleMessage.OK)
			{
				ShowMessage(Localization.current["M_FMenQuestionNo"]);
			}
			else
			{
				text.Text = Localization.current["M_FMenQuestion"];
				buttons[1].SetActive(Trader.TraderManager.Instance.CanSackPeople(1) == Trader.SellPeopleMessage.OK);
				buttons[2].SetActive(Trader.TraderManager.Instance.CanSackPeople(2) == Trader.SellPeopleMessage.OK);
				buttons[3].SetActive(Trader.TraderManager.Instance.CanSackPeople(5) == Trader.SellPeopleMessage.OK);
				
				buttons[4].gameObject.SetActiveRecursively(false);
			}
			
			ctrl.OnBecameVisible(this);
		}
		
		/// <summary>
		/// Hides choice buttons 1 to 3 and shows OK button 4, which leads back to dialog 2.
		/// </summary>
		public void ShowMessage(string msg)
		{
			for(int i = 1;i < 4;++i)
				buttons[i].gameObject.SetActiveRecursively(false);
			
			buttons[4].gameObject.SetActiveRecursively(true);
			
			text.Text = msg;
		}
		
		public void OnLeave()
		{
		}
		
		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			
			ctrl.OnBecameInvisible(this);
		}
		
		public void Update()
		{
			if(showing)
			{
				UpdateShow(Time.deltaTime*2f);
			}
		}

		public bool IsPopup()
		{
			return true;
		}
		
		//Buttons
		
		public void Button_OK(Button source)
		{
			ctrl.SetDialog(2);
		}
		
		public void Button_Fire1(Button source)
		{
			SackThenBack(1);
		}
		
		public void Button_Fire2(Button source)
		{
			SackThenBack(2);
		}
		
		public void Button_Fire5(Button source)
		{
			SackThenBack(5);
		}
		
		public void Button_Credits_Close(Button source)
		{
			ctrl.SetDialog(2);
		}
		
		/// <summary>
		/// Sacks the chosen number, then returns to dialog 2.
		/// </summary>
		public void SackThenBack(int ppl)
		{
			Trader.TraderManager.Instance.SackPeople(ppl);
			
			ctrl.SetDialog(2);
		}
	}
}
