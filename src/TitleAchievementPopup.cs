/*
 * Announces a newly earned player title over the town view. Show picks a title frame from the
 * player's level, writes the title message and name, and reports itself visible. The close button
 * returns to the town dialog.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;

using Trader;

namespace VelroNor
{
    public class TitleAchievementPopup : MonoBehaviour, IDialog
    {
        protected Button[] buttons;
        protected GameObject[] bkgs;
        protected GameObject[] scrollBounds;
        protected SpriteText text;
        
        protected IDialogController ctrl;
        
        public TitleAchievementPopup(PSSBinaryReader reader)
            : base(reader)
        {
            int[] arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref buttons, ref arr);
            arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref bkgs, ref arr);
            arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref scrollBounds, ref arr);
            text = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
        }
        
        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
        }
        
        public void Initialize(IDialogController ctrl)
        {
            this.ctrl = ctrl;
            // Starts hidden until Show brings it in.
            this.gameObject.SetActiveRecursively(false);
        }
        
        public void Activate() {}
        public void Dactivate() {}
        
        public void Show()
        {
            // There is no opening animation; the popup appears at once and reports itself visible
            // in the same call.
            this.gameObject.SetActiveRecursively(true);
            
            // The frame is the level plus 64, clamped to 66..74. Level 1 gives 66, level 5 gives
            // 69 and level 12 gives 74.
            int levelFrame = TraderManager.Instance.CurrentPlayer.Level + 64;
            if (levelFrame < 66) levelFrame = 66;
            else if (levelFrame > 74) levelFrame = 74;
            
            (bkgs[3] as Sprite).ChangeFrame3((float)levelFrame);
            // The message and the title name are separated by one blank line.
            text.Text = String.Format("{0}\n\n{1}", Localization.current["M_GotTitle"], TraderManager.Instance.PlayerLevelName);
            
            ctrl.OnBecameVisible(this);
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
