/*
 * Popup for hiring crew in groups of 1, 2 or 5, built like the sack popup. When CanBuyPeople(1)
 * fails, ShowMessage hides the hire choices and shows an OK button (button 4) with a refusal text.
 * Otherwise the 2 and 5 choices appear only when that many can be hired. Hiring, closing and OK
 * all return to dialog 2.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public class HireManPopup : BasePopup, IDialog
	{
		protected IDialogController ctrl;
		
		public HireManPopup(PSSBinaryReader reader) : base(reader)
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
			
			// Labels for 1, 2 and 5 match Button_Hire1, Button_Hire2 and Button_Hire5.
			buttons[1].text.Text = String.Format(Localization.current["M_HireX"],1);
			buttons[2].text.Text = String.Format(Localization.current["M_HireX"],2);
			buttons[3].text.Text = String.Format(Localization.current["M_HireX"],5);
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
			
			if(!Trader.TraderManager.Instance.CanBuyPeople(1))
			{
				ShowMessage(Localization.current["M_HMenQuestionNo"]);
			}
			else
			{
				text.Text = Localization.current["M_HMenQuestion"];
				buttons[1].SetActive(Trader.TraderManager.Instance.CanBuyPeople(1));
				buttons[2].SetActive(Trader.TraderManager.Instance.CanBuyPeople(2));
				buttons[3].SetActive(Trader.TraderManager.Instance.CanBuyPeople(5));
				
				// Button 4 is the OK of message mode, so it is hidden while the choices are shown.
				buttons[4].gameObject.SetActiveRecursively(false);
			}
			
			ctrl.OnBecameVisible(this);
		}
		
		public void ShowMessage(string msg)
		{
			for(int i = 1;i < 4;++i)
				buttons[i].gameObject.SetActiveRecursively(false);
			
			buttons[4].gameObject.SetActiveRecursively(true);
			
			text.Text = msg;
		}
		
		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			
			ctrl.OnBecameInvisible(this);
		}
		
		public void OnLeave()
		{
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
		public void Button_Hire1(Button source)
		{
			// Hires without checking again here; the button is enabled only when CanBuyPeople(1)
			// held at show time.
			Trader.TraderManager.Instance.BuyPeople(1);
			ctrl.SetDialog(2);
		}
		
		public void Button_Hire2(Button source)
		{
			Trader.TraderManager.Instance.BuyPeople(2);
			ctrl.SetDialog(2);
		}
		
		public void Button_Hire5(Button source)
		{
			Trader.TraderManager.Instance.BuyPeople(5);
			ctrl.SetDialog(2);
		}
		
		public void Button_Credits_Close(Button source)
		{
			ctrl.SetDialog(2);
		}
		
		public void Button_OK(Button source)
		{
			ctrl.SetDialog(2);
		}
	}
}
