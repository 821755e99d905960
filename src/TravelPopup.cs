/*
 * Runs a trip to the town picked on the map through three panels. part_1 describes the
 * destination, part_2 shows the cost for confirmation, and part_3 reports the outcome with an
 * event picture and a sound. EndShow reads the target town from the map dialog, so the map must
 * have a town chosen before this popup opens. Confirming performs the trip, may save the game, and
 * marks the popup so that leaving it also stops the sound and hides the map. Declining or closing
 * goes back to the map.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Trader;

namespace VelroNor
{
    public class TravelPopup : BasePopup, IDialog
    {
        protected SpriteText[] texts;
        
        protected TraderGame ctrl;
        protected int targetTownId;
        
        protected bool travelSuccessfull;
        /// <summary>
        /// True once a trip has been attempted from the confirm panel; Dactivate uses it to tidy up
        /// the map.
        /// </summary>
        protected bool travelCloseOnly;
        
        protected Sprite eventPic;
        
        protected GameObject[] parts;
        
        /// <summary>
        /// The sound started for the trip outcome, stopped when the popup is left.
        /// </summary>
        protected SFX travelSFX;
        
        public TravelPopup(PSSBinaryReader reader)
            : base(reader)
        {
            int[] arr = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects(ref texts, ref arr);
            eventPic = ObjectManager.Instance.GetObject<Sprite>(reader.ReadInt32());
            
            // The panels are found by name below the popup's object, so those three children must
            // exist.
            parts = new GameObject[3];
            parts[0] = ObjectManager.Instance.FindByName(this.gameObject, "part_1");
            parts[1] = ObjectManager.Instance.FindByName(this.gameObject, "part_2");
            parts[2] = ObjectManager.Instance.FindByName(this.gameObject, "part_3");
        }
        
        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
        }
        
        public override void Initialize(IDialogController ctrl)
        {
            base.Initialize(ctrl);
            this.ctrl = ctrl as TraderGame;
            
            this.gameObject.SetActiveRecursively(false);
        }
        
        public void Activate() {}
        /// <summary>
        /// When the popup is left after a trip, this stops the trip sound, requests a GUI refresh,
        /// hides the map and refreshes the map's GUI.
        /// </summary>
        public void Dactivate()
        {
            if (travelCloseOnly)
            {
                SoundSystem.Instance.StopSfx(travelSFX);
                
                ctrl.RequestGUIUpdate();
                ctrl.HideDialog((Int32)GameDialogs.Map);
                ctrl.GetDialog<Map>(GameDialogs.Map).UpdateGUI();
            }
        }
        
        public void Show()
        {
            // Each opening starts with the cleanup flag cleared.
            travelCloseOnly = false;
            StartShow();
        }

        public override void EndShow()
        {
            // The target is read when the opening ends, not in Show.
            targetTownId = ctrl.GetDialog<Map>(GameDialogs.Map).TargetTownId;

            this.gameObject.SetActiveRecursively(true);

            ctrl.OnBecameVisible(this);
            
            // Deactivate not-needed parts
            parts[1].SetActiveRecursively(false);
            // Only the destination panel stays on after the full activation above.
            parts[2].SetActiveRecursively(false);
            
            // Initialize state 1
            texts[0].Text = TraderManager.Instance.GetPlaceById(targetTownId).Name;
            texts[1].Text = TraderManager.Instance.GetPlaceById(targetTownId).Description;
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
        
        /// <summary>
        /// A town that can be reached moves to the cost panel. Otherwise TravelTo is called at once
        /// and its text is shown in the result panel without a picture, skipping the confirm step.
        /// </summary>
        public void Button_Travel(Button source)
        {
            if (TraderManager.Instance.CanTravelTo(targetTownId))
            {
                texts[2].Text = TraderManager.Instance.GetTravelCostString(targetTownId);
                
                // Show popup 2
                parts[0].SetActiveRecursively(false);
                parts[1].SetActiveRecursively(true);
                
                travelSuccessfull = true;
            }
            else
            {
                parts[0].SetActiveRecursively(false);
                parts[1].SetActiveRecursively(false);
                parts[2].SetActiveRecursively(true);
                
                texts[3].Text = TraderManager.Instance.TravelTo(targetTownId).text;
                
                eventPic.SetActiveRecursively(false);
                
                travelSuccessfull = false;
            }
        }
        
        public void Button_Travel_Yes(Button source)
        {
            // Reset so that outcomes without their own sound play SFX.None.
            travelSFX = SFX.None;
            
            TravelEvent evt = TraderManager.Instance.TravelTo(targetTownId);
            parts[1].SetActiveRecursively(false);
            parts[2].SetActiveRecursively(true);
            texts[3].Text = evt.text;
            
            // The game is saved after any trip that went ahead, unless the game is over or won. A
            // cash shortfall instead plays a sound and saves nothing.
            if (evt.msgType != TravelMessage.NotEnoughCash)
            {
                if (!TraderManager.Instance.IsGameOver && !TraderManager.Instance.HaveWon)
                    ctrl.SaveGame();
            }
            else
            {
                SoundSystem.Instance.PlaySfx(SFX.Sakiewka);
            }
            
            // Each outcome picks an event picture frame and, for some outcomes, a sound. A normal
            // land trip picks a random frame from Game.RandomRange(9, 14) and a sea trip from
            // Game.RandomRange(14, 16).
            switch (evt.msgType)
            {
                case TravelMessage.ArmyEvent:
                    eventPic.ChangeFrame(0, true);
                    break;
                case TravelMessage.WetRoadEvent:
                    eventPic.ChangeFrame(6, true);
                    break;
                case TravelMessage.BanditsEvent:
                    travelSFX = SFX.Bandyci;
                    eventPic.ChangeFrame(1, true);
                    break;
                case TravelMessage.BearEvent:
                    travelSFX = SFX.Niedzwiedz;
                    eventPic.ChangeFrame(2, true);
                    break;
                case TravelMessage.BridgeEvent:
                    travelSFX = SFX.Most;
                    eventPic.ChangeFrame(3, true);
                    break;
                case TravelMessage.DiseaseEvent:
                    travelSFX = SFX.Wiatr;
                    eventPic.ChangeFrame(4, true);
                    break;
                case TravelMessage.KrakenEvent:
                    travelSFX = SFX.Kraken;
                    eventPic.ChangeFrame(5, true);
                    break;
                case TravelMessage.OK:
                    switch (evt.evtType)
                    {
                        case EventType.LandEvent:
                            travelSFX = SFX.Wyjazd;
                            eventPic.ChangeFrame(Game.RandomRange(9, 14), true);
                            break;
                        case EventType.SeaEvent:
                            eventPic.ChangeFrame(Game.RandomRange(14, 16), true);
                            break;
                    }
                    break;
                case TravelMessage.SandBankEvent:
                    travelSFX = SFX.Wiatr;
                    eventPic.ChangeFrame(7, true);
                    break;
                case TravelMessage.StormEvent:
                    travelSFX = SFX.Sztorm;
                    eventPic.ChangeFrame(8, true);
                    break;
                case TravelMessage.TreeEvent:
                    travelSFX = SFX.Drzewo;
                    eventPic.ChangeFrame(16, true);
                    break;
                case TravelMessage.WheelEvent:
                    eventPic.ChangeFrame(17, true);
                    break;
                case TravelMessage.NotEnoughCash:
                    break;
            }
            
            SoundSystem.Instance.PlaySfx(travelSFX);
            
            // From here on, leaving the popup by any route runs Dactivate's cleanup.
            travelCloseOnly = true;
        }

        /// <summary>
        /// Stops the trip sound, hides the map and moves on to the town once the result has been
        /// read.
        /// </summary>
        public void Button_Travel_Ok(Button source)
        {
            SoundSystem.Instance.StopSfx(travelSFX);
            
            ctrl.RequestGUIUpdate();
            ctrl.HideDialog((Int32)GameDialogs.Map);
            ctrl.SetDialog((Int32)GameDialogs.Town);
        }
        
        public void Button_Travel_No(Button source)
        {
            // Both back buttons return to the map and set its next opening to not be smooth.
            ctrl.GetDialog<Map>(GameDialogs.Map).nextShowSmooth = false;
            ctrl.SetDialog((Int32)GameDialogs.Map);
        }
        
        public void Button_Close(Button source)
        {
            ctrl.GetDialog<Map>(GameDialogs.Map).nextShowSmooth = false;
            ctrl.SetDialog((Int32)GameDialogs.Map);
        }
    }
}
