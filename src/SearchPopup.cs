/*
 * Performs a dig each time it opens and reports the outcome over the town view. Show calls the
 * dig, plays a sound when something is found, and shows either a map-use notice or the dig
 * message. The close button first swaps the notice for the stored message, and only a second press
 * returns to the town.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

using Trader;

namespace VelroNor
{
    public class SearchPopup : MonoBehaviour, IDialog
    {
        protected Button[] buttons;
        protected GameObject[] bkgs;
        protected GameObject[] scrollBounds;
        protected SpriteText text;
        
        protected IDialogController ctrl;
       
        /// <summary>
        /// The dig result text, kept so it can be shown after the map notice.
        /// </summary>
        protected String msg;
        
        protected bool usedMap;
        
        public SearchPopup(PSSBinaryReader reader)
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
            this.gameObject.SetActiveRecursively(false);
        }
        
        public void Activate() {}
        public void Dactivate() {}
        
        public void Show()
        {
            this.gameObject.SetActiveRecursively(true);
         
            // The town's buttons stay hidden while this popup covers the town.
            ctrl.GetDialog<Town>(1).HideButtons();
            
            bool gotSomething;
            // Every Show triggers a fresh dig, so showing the popup twice digs twice.
            msg = TraderManager.Instance.Dig(out usedMap, out gotSomething);
            
            if (gotSomething)
            {
                SoundSystem.Instance.PlaySfx(SFX.Diament);
            }
            
            if (usedMap)
            {
                text.Text = Localization.current["M_SearchMapUse"];
            }
            else
            {
                text.Text = msg;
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
        }
        
        public void OnLeave() {}
        
        public bool IsPopup()
        {
            return true;
        }
        
        public void Button_Close(Button source)
        {
            // Clearing usedMap makes the next press close the popup.
            if (usedMap)
            {
                usedMap = false;
                text.Text = msg;
            }
            else
                ctrl.SetDialog((Int32)GameDialogs.Town);
        }
    }
}
