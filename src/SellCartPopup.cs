/*
 * Offers to sell 1, 2 or 5 carts at the exchange in an animated popup. Initialize labels the three
 * sell buttons once. Show starts the base opening, and Update drives it at double speed. EndShow
 * picks the question text and which sell buttons appear from the player's cart count and from what
 * the trader allows. Any sale or close returns to the exchange dialog.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

using Trader;

namespace VelroNor
{
    public class SellCartPopup : BasePopup, IDialog
    {
        protected IDialogController ctrl;
        
        public SellCartPopup(PSSBinaryReader reader)
            : base(reader)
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
            
            // The localized pattern receives the amount with a leading space, for example " 2".
            buttons[1].text.Text = String.Format(Localization.current["M_SellX"], " 1");
            buttons[2].text.Text = String.Format(Localization.current["M_SellX"], " 2");
            buttons[3].text.Text = String.Format(Localization.current["M_SellX"], " 5");
            
            this.gameObject.SetActiveRecursively(false);
        }
        
        public void Activate() {}
        public void Dactivate() {}
        
        public void Show()
        {
            StartShow();
        }
        
        public override void EndShow()
        {
            this.gameObject.SetActiveRecursively(true);
            
            // A player with exactly one cart gets a refusal and no sell buttons.
            if (TraderManager.Instance.CurrentPlayer.Carts == 1)
            {
                text.Text = Localization.current["M_SCarQuestionNo"];
                
                buttons[1].SetActive(false);
                buttons[2].SetActive(false);
                buttons[3].SetActive(false);
            }
            else
            if (!TraderManager.Instance.CanSellCarts(1))
            {
                // The player has more than one cart but may not sell even one, so a different
                // refusal is shown.
                text.Text = Localization.current["M_SCarQuestionNoEmpty"];
                
                buttons[1].SetActive(false);
                buttons[2].SetActive(false);
                buttons[3].SetActive(false);
            }
            else
            {
                buttons[1].SetActive(true);
                
                text.Text = Localization.current["M_SCarQuestion"];
                
                // Buttons 2 and 3 appear only when selling 2 or 5 carts is allowed. Button 1 is
                // always on here, because selling one cart passed the check above.
                buttons[2].SetActive(TraderManager.Instance.CanSellCarts(2));
                buttons[3].SetActive(TraderManager.Instance.CanSellCarts(5));
            }
            
            ctrl.OnBecameVisible(this);
        }
        
        public void Hide()
        {
            this.gameObject.SetActiveRecursively(false);
            ctrl.OnBecameInvisible(this);
        }
        
        public void Update()
        {
            if (showing)
            {
                UpdateShow(Time.deltaTime*2f);
            }
        }
        
        public void OnLeave() {}
        
        public bool IsPopup()
        {
            return true;
        }
        
        public void Button_Sell1(Button source)
        {
            SellCarts(1);
        }
        
        public void Button_Sell2(Button source)
        {
            SellCarts(2);
        }
        
        public void Button_Sell5(Button source)
        {
            SellCarts(5);
        }
        
        public void Button_Credits_Close(Button source)
        {
            ctrl.SetDialog((Int32)GameDialogs.Cantor);
        }
        
        /// <summary>
        /// Shared by the three sell buttons, which pass the amount through unchanged.
        /// </summary>
        void SellCarts(int amount)
        {
            TraderManager.Instance.SellCarts(amount);
            
            // Sale and close both return to the exchange.
            ctrl.SetDialog((Int32)GameDialogs.Cantor);
        }
    }
}
