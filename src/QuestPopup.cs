/*
 * Presents one quest's text on a scroll that opens sideways, then lets the player drag the text
 * vertically with inertia and a slow automatic drift. SetCaller must supply the quest and the
 * return dialog before Show runs. Show fills the text, measures the scroll range and starts the
 * opening, in which UpdateShow slides the two side pieces outward and clips a render layer to
 * them. When the opening ends, EndShow reveals everything. After that, Update turns touches into
 * text offsets and keeps the scroll bar in step, and the two buttons act on the quest and return
 * to the stored dialog.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Trader;

namespace VelroNor
{
    public class QuestPopup : MonoBehaviour, IDialog
    {
        protected Button[] buttons;
        protected GameObject[] bkgs;
        protected GameObject[] scrollBounds;
        protected SpriteText text;
        protected Sprite beerman;
        
        protected IDialogController ctrl;
        
        /// <summary>
        /// Set by SetCaller and cleared by OnLeave; Show, EndShow and both buttons dereference it.
        /// </summary>
        protected Trader.Quest currentQuest;
        
        /// <summary>
        /// The dialog that both buttons return to, chosen by the caller.
        /// </summary>
        protected GameDialogs backDlg;
        
        public QuestPopup(PSSBinaryReader reader)
            : base(reader)
        {
            int[] arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref buttons, ref arr);
            arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref bkgs, ref arr);
            arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref scrollBounds, ref arr);
            text = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
            beerman = ObjectManager.Instance.GetObject<Sprite>(reader.ReadInt32());
        }
        
        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
        }
        
        /// <summary>
        /// Captures the rest positions of the side pieces and the text, turns the two scroll-bound
        /// markers into a screen band for clipping, and records the scroll bar's original scale and
        /// position. RecalculateScroll relies on all of these values, so it runs last.
        /// </summary>
        public void Initialize(IDialogController ctrl)
        {
            this.ctrl = ctrl;
            this.gameObject.SetActiveRecursively(false);
            
            startLX = bkgs[1].localPosition.X;
            startRX = bkgs[2].localPosition.X;
            
            textStartY = text.localPosition.Y;
            currentY = textStartY;
            
            Vector3 topLeft = new Vector3();
            // M41 to M43 are the translation row of the marker's world matrix, which gives its
            // world position.
            topLeft.X = scrollBounds[0].matrix.M41;
            topLeft.Y = scrollBounds[0].matrix.M42;
            topLeft.Z = scrollBounds[0].matrix.M43;
            Vector3 botRight = new Vector3();
            botRight.X = scrollBounds[1].matrix.M41;
            botRight.Y = scrollBounds[1].matrix.M42;
            botRight.Z = scrollBounds[1].matrix.M43;
            
            Vector3 clipTL = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(topLeft);
            Vector3 clipBR = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(botRight);
            
            // Converts a normalized device coordinate value to the actual window coordinate value.
            // AMBIENTE HAS WEIRD COORDINATES... TIME TO CALCULATE YMIN THE WAY I LIKE
            yMin = Game.screenRect.Height - (Int32)FMath.Ceiling((clipBR.Y + 0.5f) * Game.screenRect.Height) + 1;
            // The touch-point values are offsets around zero, so adding 0.5 gives a 0 to 1
            // fraction that is scaled to pixels and flipped so rows count from the top. With a
            // height of 544 and clipBR.Y of -0.25, yMin is 544 - 136 + 1 = 409. The top marker
            // goes through the same conversion, and subtracting yMin leaves the pixel height of
            // the band.
            yHeight = Game.screenRect.Height - (Int32)FMath.Ceiling((clipTL.Y + 0.5f) * Game.screenRect.Height) - yMin;
            
            // Find scroll buttons
            scrollBtn = ObjectManager.Instance.FindByName(gameObject, "scrollBtn");
            // The original bar scale and centre are the baseline that RecalculateScroll scales and
            // offsets from.
            startBarScaleY = scrollBtn.localScale.Y;
            startBarPos = scrollBtn.localPosition.Y;
            
            // The visible text height in world units, from the top marker down to the bottom one.
            viewH = topLeft.Y - botRight.Y;
            startTextY = text.localPosition.Y;
            
            RecalculateScroll();
        }
        
        /// <summary>
        /// Measures the text's world-space height and derives the scroll range for the text offset,
        /// the scroll bar's length and its travel limits. It then resets the text to the top of the
        /// range.
        /// </summary>
        public void RecalculateScroll()
        {
            Bounds bnd = text.GetLocalAABB();
            bnd.Transform(ref text.matrix);
            float textHeight = bnd.max.Y - bnd.min.Y;
            
            scrollMin = startTextY;
            // The extra term adds the gap between the top marker and the text's start twice, as a
            // margin above and below. With text height 10, view 6 and gap 0.5, scrollMax is
            // scrollMin + 5.
            scrollMax = scrollMin + textHeight - viewH + 2*(scrollBounds[0].localPosition.Y - startTextY);
            // If it does not need to scroll
            if (scrollMax <= scrollMin)
            {
                scrollable = false;
                scrollBtn.localPosition.Y = startBarPos;
                // Collapsing the range to one value keeps later clamping from moving the text.
                scrollMax = scrollMin;
            }
            else scrollable = true;
            
            // The bar length is the visible share of the padded text: 6 / (10 + 1) is about 0.55
            // for the example above. The clamp keeps it between a tenth of the track and the full
            // track.
            float barScale = viewH / (textHeight + 2*(scrollBounds[0].localPosition.Y - startTextY));
            barScale = FMath.Clamp(barScale, 0.1f, 1f);
                
            scrollBtn.localScale.Y = startBarScaleY * barScale;
            // The bar centre may move only as far as keeps both bar ends inside the view height
            // around its starting centre.
            btnMin = startBarPos - viewH*0.5f + viewH*barScale*0.5f;
            btnMax = startBarPos + viewH*0.5f - viewH*barScale*0.5f;
            
            currentY = scrollMin;
            text.localPosition.Y = currentY;
        }
        
        public void Activate() {}
        public void Dactivate() {}
        
        float elapsedShow = 0f;
        float startLX, startRX;
        float smallLX, smallRX;
        
        bool showing = false;
        /// <summary>
        /// Advances the opening by delta, a fraction of the whole where 1 means done. The side
        /// pieces move from their narrowed positions to their rest positions, and layer 2 is
        /// clipped to the horizontal screen span between them so the content appears to unroll. At
        /// completion the clip is removed and EndShow runs.
        /// </summary>
        public void UpdateShow(float delta)
        {
            elapsedShow += delta;
            // Clamping before the lerp makes the last frame land exactly on the rest positions.
            if (elapsedShow > 1f) { elapsedShow = 1f; showing = false; }
            
            bkgs[1].localPosition.X = FMath.Lerp(smallLX, startLX, elapsedShow);
            bkgs[1].RecalcMatrix();
            bkgs[2].localPosition.X = FMath.Lerp(smallRX, startRX, elapsedShow);
            bkgs[2].RecalcMatrix();
            
            Vector3 topLeft = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bkgs[1].Position);
            Vector3 botRight = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bkgs[2].Position);
            
            // Uses the same 0.5 offset as Initialize, here along X; the +1 pulls the left edge one
            // pixel inward.
            Int32 clipX = (Int32)FMath.Ceiling((topLeft.X + 0.5f) * Game.screenRect.Width) + 1;
            Int32 clipW = (Int32)FMath.Ceiling((botRight.X + 0.5f) * Game.screenRect.Width) - clipX;
            
            ObjectManager.Instance.SetLayerClip(2, new ImageRect(clipX, 0, clipW, Game.screenRect.Height));
            
            if (!showing)
            {
                ObjectManager.Instance.ClearLayerClip(2);
                EndShow();
            }
        }
        
        public void Show()
        {
            SoundSystem.Instance.PlaySfx(SFX.Scroll);
            
            this.gameObject.SetActiveRecursively(true);
            // The text must be set before RecalculateScroll so the measured height matches this
            // quest.
            text.Text = currentQuest.Text;
            beerman.ChangeFrame3((float)currentQuest.PersonID);
            
            if (currentQuest.Type == Trader.QuestType.Start)
            {
                // The first button sits at a different X for start quests, and its collider is
                // restarted with the buttons camera after the move.
                buttons[0].gameObject.localPosition.X = 15f;
            }
            else
            {
                buttons[0].gameObject.localPosition.X = 20f;
            }
            buttons[0].gameObject.RecalcMatrix();
            
            buttons[0].collider.Start(ObjectManager.Instance.ButtonsCamera);
            
            RecalculateScroll();
            
            currentY = textStartY;
            text.localPosition.Y = textStartY;
            
            speed = 0f;
            // Everything is deactivated, then only the root and the three background pieces are
            // switched on, so the opening shows just the scroll; EndShow activates the rest.
            this.gameObject.SetActiveRecursively(false);
            this.gameObject.SetActiveEnabled(true);
            
            for (int i = 0; i < 3; i++)
                bkgs[i].SetActiveRecursively(true);
            
            // The side pieces start 35% of the way toward the centre piece. With a rest X of -10
            // and a centre at 0, the left piece starts at -6.5.
            smallLX = startLX + (bkgs[0].localPosition.X - startLX) * 0.35f;
            smallRX = startRX + (bkgs[0].localPosition.X - startRX) * 0.35f;
            
            elapsedShow = 0f;
            showing = true;
            // A zero step applies the narrowed layout and clip on the first frame.
            UpdateShow(0f);
        }
        
        /// <summary>
        /// Runs when the opening ends. It clips layer 1 to the text band computed in Initialize,
        /// reveals all children, hides the second button unless the quest is a start quest, and
        /// syncs the text and the bar to the clamped offset.
        /// </summary>
        public void EndShow()
        {
            ObjectManager.Instance.SetLayerClip(1, new ImageRect(0, yMin, Game.graphics.Screen.Width, yHeight));
            this.gameObject.SetActiveRecursively(true);
            
            if (currentQuest.Type != QuestType.Start)
            {
                buttons[1].gameObject.SetActiveRecursively(false);
            }
            
            // Keep consistency
            if (currentY > scrollMax) currentY = scrollMax;
            else if (currentY < scrollMin) currentY = scrollMin;
            float alpha = Helpers.InverseLerp(scrollMin, scrollMax, currentY);
            // An alpha of 0 (top of the range) puts the bar at btnMax; an alpha of 1 puts it at
            // btnMin.
            scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, alpha);
            text.localPosition.Y = currentY;
            
            // Scrollable text holds still for two seconds before the drift begins; a touch cancels
            // the wait.
            endWaitTime = Time.time + (scrollable ? 2f : 0f);
            
            ctrl.OnBecameVisible(this);
        }
        
        public void Hide()
        {
            this.gameObject.SetActiveRecursively(false);
            ctrl.OnBecameInvisible(this);
        }
        
        public void OnLeave()
        {
            currentQuest = null;
        }
        
        /// <summary>
        /// The id of the touch being tracked, or -1 when none is tracked.
        /// </summary>
        int fingerID = -1;
        Vector2 start;
        float startY;
        float currentY;
        
        /// <summary>
        /// Drift velocity for currentY in units per second while no finger is down.
        /// </summary>
        float speed = 0f;
        
        Int32 yMin;
        Int32 yHeight;
        protected GameObject scrollBtn;
        float scrollMin, scrollMax;
        float btnMin, btnMax;
        bool scrollable;
        float textStartY;
        float viewH;
        float startTextY;
        
        float startBarScaleY, startBarPos;
        
        float endWaitTime;
        
        /// <summary>
        /// inertia is the smoothed per-frame finger movement; lastDelta is the previous total drag.
        /// </summary>
        float inertia = 0f, lastDelta = 0f;
        /// <summary>
        /// Runs the opening while it plays. Afterwards it picks up the first touch and follows it
        /// while it lasts. On release it converts the movement into a drift speed; with no finger
        /// down it lets the text drift. It clamps and applies the offset only when the text is
        /// scrollable.
        /// </summary>
        public void Update()
        {
            if (showing)
            {
                UpdateShow(Time.deltaTime*2f);
            }
            else
            {
                // Finger
                if (fingerID < 0 && Game.touchData.Count > 0)
                {
                    // A new finger is captured before the wait check, which is how a touch ends
                    // the initial pause.
                    fingerID = Game.touchData[0].ID;
                    start = new Vector2(Game.touchData[0].X, Game.touchData[0].Y);
                    startY = currentY;
                    inertia = 0f;
                    lastDelta = 0f;
                    endWaitTime = -1f;
                }
                
                // Nothing moves during the pause.
                if (Time.time < endWaitTime)
                    return;
                
                if (fingerID >= 0)
                {
                    int idx = -1;
                    for (int i = 0; i < Game.touchData.Count; i++)
                    {
                        if (Game.touchData[i].ID == fingerID)
                        {
                            idx = i;
                            break;
                        }
                    }
    
                    if (idx >= 0)
                    {
                        // The drag distance since touch-down, which is multiplied by 22 to get the
                        // text offset below.
                        float currentDelta = start.Y - Game.touchData[idx].Y;
                        // inertia eases toward this frame's change in drag at a rate of 15.5 per
                        // second of frame time, which smooths out jitter.
                        inertia = FMath.Lerp(inertia, currentDelta - lastDelta, Time.deltaTime * 15.5f);
                        lastDelta = currentDelta;
                        
                        currentY = startY + currentDelta * 22;
                        
                        if (Game.touchData[idx].Status == TouchStatus.Up ||
                            Game.touchData[idx].Status == TouchStatus.Canceled)
                        {
                            // On release the smoothed per-frame change becomes a drift speed; an
                            // inertia of 0.002 gives a speed of 2.
                            speed = inertia * 1000f;
                            fingerID = -1;
                        }
                    }
                    else
                    {
                        // The finger has left the touch list, so tracking stops without setting a
                        // speed.
                        fingerID = -1;
                    }
                }
                else
                {
                    // With no finger down, the speed eases toward 1 at rate 3, so a fling slows
                    // and the text settles into a slow, steady drift.
                    speed = FMath.Lerp(speed, 1f, Time.deltaTime*(speed > 0f ? 3 : 3));
                    currentY += Time.deltaTime*speed;
                }
                
                // When the text fits, currentY still changes but neither the text nor the bar
                // moves.
                if (scrollable)
                {
                    // Keep consistency
                    if (currentY > scrollMax) currentY = scrollMax;
                    else if (currentY < scrollMin) currentY = scrollMin;
                    float alpha = Helpers.InverseLerp(scrollMin, scrollMax, currentY);
                    scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, alpha);
                    
                    text.localPosition.Y = currentY;
                }
            }
        }
        
        public bool IsPopup()
        {
            return true;
        }
        
        /// <summary>
        /// Accepts the quest, runs the entry handler in the current place for the building type the
        /// quest names, then returns to the stored dialog. Any other building type only returns.
        /// </summary>
        public void Button_OK(Button source)
        {
            currentQuest.AcceptQuest();
            switch (currentQuest.BldngType)
            {
                case Trader.BuildingType.Bar:
                    Trader.TraderManager.Instance.CurrentPlace.Bar.OnEnter();
                    break;
                case Trader.BuildingType.Exchange:
                    Trader.TraderManager.Instance.CurrentPlace.Exchange.OnEnter();
                    break;
                case Trader.BuildingType.Market:
                    Trader.TraderManager.Instance.CurrentPlace.Market.OnEnter();
                    break;
            }
            
            ctrl.SetDialog((Int32)backDlg);
        }
        
        /// <summary>
        /// Start quests are declined. Any other quest type is accepted and its building entered, as
        /// in Button_OK.
        /// </summary>
        public void Button_NO(Button source)
        {
            if (currentQuest.Type == Trader.QuestType.Start)
            {
                currentQuest.Deny();
            }
            
            if (currentQuest.Type != Trader.QuestType.Start)
            {
                currentQuest.AcceptQuest();
                switch (currentQuest.BldngType)
                {
                    case Trader.BuildingType.Bar:
                        Trader.TraderManager.Instance.CurrentPlace.Bar.OnEnter();
                        break;
                    case Trader.BuildingType.Exchange:
                        Trader.TraderManager.Instance.CurrentPlace.Exchange.OnEnter();
                        break;
                    case Trader.BuildingType.Market:
                        Trader.TraderManager.Instance.CurrentPlace.Market.OnEnter();
                        break;
                }
            }
            
            ctrl.SetDialog((Int32)backDlg);
        }
        
        /// <summary>
        /// Must be called before Show; stores the quest to display and the dialog that both buttons
        /// return to.
        /// </summary>
        public void SetCaller(Trader.Quest q, GameDialogs back)
        {
            currentQuest = q;
            backDlg = back;
        }
    }
}
