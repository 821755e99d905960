/*
 * Cart purchase popup that, once its show animation ends, asks TraderManager whether one cart can
 * be bought and picks one of three texts. Without enough gold or people, all buy buttons are
 * hidden and only the message remains. Otherwise the 2 and 5 buttons appear only if that many
 * carts can be bought. Each buy button calls BuyCarts with its count and returns to dialog 3, as
 * does close.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public class BuyCartPopup : BasePopup, IDialog
	{
		protected IDialogController ctrl;
		
		public BuyCartPopup(PSSBinaryReader reader) : base(reader)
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
			
			// Labels use counts 1, 2 and 5, matching Button_Buy1, Button_Buy2 and Button_Buy5.
			buttons[1].text.Text = String.Format(Localization.current["M_BuyX"],1);
			buttons[2].text.Text = String.Format(Localization.current["M_BuyX"],2);
			buttons[3].text.Text = String.Format(Localization.current["M_BuyX"],5);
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
			
			// Gold shortage is checked first, so CanBuyCarts(1) may be asked twice.
			if(Trader.TraderManager.Instance.CanBuyCarts(1) == Trader.BuyCartMessage.NotEnoughGold)
			{
				text.Text = String.Format(Localization.current["M_BCarQuestionNo"],Trader.TraderManager.Instance.CartBuyPrice);
				buttons[1].SetActive(false);
				buttons[2].SetActive(false);
				buttons[3].SetActive(false);
			}
			else if(Trader.TraderManager.Instance.CanBuyCarts(1) == Trader.BuyCartMessage.NotEnoughPeople)
			{
				// Exactly one person gets the singular text; otherwise the text is filled with
				// carts+1 and the people count.
				if(Trader.TraderManager.Instance.CurrentPlayer.People == 1)
				{
					text.Text = String.Format(Localization.current["M_BCarQuestion1Men"],Trader.TraderManager.Instance.CurrentPlayer.Carts+1);
				}
				else
				{
					text.Text = String.Format(Localization.current["M_BCarQuestionXMens"],Trader.TraderManager.Instance.CurrentPlayer.Carts+1,Trader.TraderManager.Instance.CurrentPlayer.People);
				}
				
				buttons[1].SetActive(false);
				buttons[2].SetActive(false);
				buttons[3].SetActive(false);
			}
			else
			{
				// One cart is known to be affordable here, so button 1 is always on.
				buttons[1].SetActive(true);
				text.Text = String.Format(Localization.current["M_BCarQuestion"],Trader.TraderManager.Instance.CartBuyPrice);
				buttons[2].SetActive(Trader.TraderManager.Instance.CanBuyCarts(2) == Trader.BuyCartMessage.OK);
				buttons[3].SetActive(Trader.TraderManager.Instance.CanBuyCarts(5) == Trader.BuyCartMessage.OK);
			}
			
			ctrl.OnBecameVisible(this);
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
		
		public void Button_Buy1(Button source)
		{
			BuyCarts(1);
		}
		
		public void Button_Buy2(Button source)
		{
			BuyCarts(2);
		}
		
		public void Button_Buy5(Button source)
		{
			BuyCarts(5);
		}
		
		public void Button_Credits_Close(Button source)
		{
			ctrl.SetDialog(3);
		}
		
		private void BuyCarts(int amount)
		{
			Trader.TraderManager.Instance.BuyCarts(amount);
			
			ctrl.SetDialog(3);
		}
	}
}
