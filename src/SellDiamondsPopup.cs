/*
 * Offers to sell all of the player's diamonds at the exchange. Show starts the base opening,
 * Update drives it at double speed, and EndShow fills in the offer from the current diamond count
 * and price. Selling plays a sound, sells the diamonds and, like closing, returns to the exchange
 * dialog.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

using Trader;

namespace VelroNor
{
    public class SellDiamondsPopup : BasePopup, IDialog
    {
        protected TraderGame ctrl;
        
        public SellDiamondsPopup(PSSBinaryReader reader)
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
            // The controller is kept as TraderGame; a controller of any other type leaves this
            // field null.
            this.ctrl = ctrl as TraderGame;
            
            this.gameObject.SetActiveRecursively(false);
        }
        
        public void Activate() {}
        public void Dactivate() {}
        
        public void Show()
        {
            StartShow();

            // The sell button is switched on before the opening; EndShow may turn it off again.
            buttons[1].SetActive(true);
        }
        
        public override void EndShow()
        {
            this.gameObject.SetActiveRecursively(true);
            
            Int32 diamonds = TraderManager.Instance.CurrentPlayer.AmountOfDiamonds;
            // Zero diamonds shows a refusal and hides the sell button. One diamond uses the
            // singular pattern with just the price. More than one passes both the count and the
            // price, so 3 diamonds fill both placeholders.
            if (diamonds == 0)
            {
                text.Text = Localization.current["M_SDiamondsNo"];
                
                buttons[1].SetActive(false);
            }
            else if (diamonds == 1)
            {
                buttons[1].SetActive(true);
                text.Text = String.Format(Localization.current["M_SDiamonds1/X"], TraderManager.Instance.DiamondPrice);
            }
            else
            {
                buttons[1].SetActive(true);
                text.Text = String.Format(Localization.current["M_SDiamondsX/X"], diamonds, TraderManager.Instance.DiamondPrice);
            }
            
            ctrl.OnBecameVisible(this);
        }
        
        public void Hide()
        {
            this.gameObject.SetActiveRecursively(false);
            ctrl.OnBecameInvisible(this);
        }
        
        public void OnLeave() {}
        
        public void Update()
        {
            if (showing)
            {
                UpdateShow(Time.deltaTime*2f);
            }
        }
        
        public bool IsPopup()
        {
            return true;
        }
        
        public void Button_SellDiamonds(Button source)
        {
            SoundSystem.Instance.PlaySfx(SFX.Diament);
            TraderManager.Instance.SellDiamonds();
            ctrl.SetDialog((Int32)GameDialogs.Cantor);
        }
        
        public void Button_Credits_Close(Button source)
        {
            ctrl.SetDialog((Int32)GameDialogs.Cantor);
        }
    }
}
