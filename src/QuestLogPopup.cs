/*
 * Lists the player's active quests in an animated popup opened over the town view. Show starts the
 * base opening animation and hides the town's buttons, and Update drives that animation at double
 * speed. EndShow is reached when the animation ends; it makes the popup visible and fills the
 * text. The close button returns to the town dialog.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

using Trader;

namespace VelroNor
{
    public class QuestLogPopup : BasePopup, IDialog
    {
        protected SpriteText title;
        
        protected IDialogController ctrl;
        
        public QuestLogPopup(PSSBinaryReader reader)
            : base(reader)
        {
            title = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
        }
        
        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
        }
        
        public override void Initialize(IDialogController ctrl)
        {
            base.Initialize(ctrl);
            this.ctrl = ctrl;
            
            // Starts hidden until Show brings it in.
            this.gameObject.SetActiveRecursively(false);
        }
        
        public void Activate() {}
        public void Dactivate() {}
        
        public void Show()
        {
            StartShow();
         
            // The town's buttons stay hidden while the log covers the town.
            ctrl.GetDialog<Town>(1).HideButtons();
        }
        
        public override void EndShow()
        {
            this.gameObject.SetActiveRecursively(true);
            
            ctrl.OnBecameVisible(this);
            
            // Every filled case yields five text lines: one quest plus four blank lines, two
            // quests each followed by a blank, or three quests separated by blanks. This keeps the
            // block the same height. A count above three matches no case, so the text keeps what
            // it held before.
            switch (TraderManager.Instance.AllActiveQuests.Count)
            {
                case 0:
                    text.Text = "";
                    break;
                case 1:
                    text.Text = String.Format("- {0}\n\n\n\n", TraderManager.Instance.AllActiveQuests[0].ShortText);
                    break;
                case 2:
                    text.Text = String.Format("- {0}\n\n- {1}\n\n", TraderManager.Instance.AllActiveQuests[0].ShortText,
                                                                    TraderManager.Instance.AllActiveQuests[1].ShortText);
                    break;
                case 3:
                    text.Text = String.Format("- {0}\n\n- {1}\n\n- {2}", TraderManager.Instance.AllActiveQuests[0].ShortText,
                                                                          TraderManager.Instance.AllActiveQuests[1].ShortText,
                                                                          TraderManager.Instance.AllActiveQuests[2].ShortText);
                    break;
            }
        }
        
        public void Hide()
        {
            this.gameObject.SetActiveRecursively(false);
            ctrl.OnBecameInvisible(this);
        }
        
        public void OnLeave()
        {
        }
        
        public void Update()
        {
            if (showing)
            {
                // Doubling the frame time makes the opening animation run twice as fast as real
                // time.
                UpdateShow(Time.deltaTime*2f);
            }
        }
        
        public bool IsPopup()
        {
            return true;
        }
        
        public void Button_Close(Button source)
        {
            ctrl.SetDialog((Int32)GameDialogs.Town);
        }
    }
}
