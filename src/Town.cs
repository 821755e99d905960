/*
 * Runs the place screen: Show displays the scenery for the current place, chosen by type and
 * matched by prefab name, plus the shared action buttons, which lead through the TraderGame
 * controller to the exchange, market, tavern, map and other dialogs. Show runs first and caches
 * placeIndex; Activate follows through OnBecameVisible. Activate either ends the game with a lose
 * or win slideshow or opens at most one level-up popup or first-visit tutorial. For the exchange,
 * market and tavern, Activate sets a Start flag when the tutorial appears, and the matching button
 * sets the full flag once the player enters.
 */
using System;
using Sce.PlayStation.Core;
using Trader;

namespace VelroNor
{
    public class Town : MonoBehaviour, IDialog
    {
        public const int TID_MAP = (int)GameDialogs.Map;
        public const int TID_TOWN = (int)GameDialogs.Town;
        public const int TID_MARKET = (int)GameDialogs.Market;
        public const int TID_CALCULATOR = (int)GameDialogs.Calculator;

        protected TraderGame ctrl;
        protected Button[] buttons;

        protected LevelOptions[] towns;
        protected LevelOptions[] villages;
        protected LevelOptions[] ports;
        protected GameObject[] ruins;
        protected GameObject[] mines;
        protected int placeIndex;

        public Town(PSSBinaryReader reader)
            : base(reader)
        {
            int[] indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<Button>(ref buttons, ref indicies);
            indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<LevelOptions>(ref towns, ref indicies);
            indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<LevelOptions>(ref villages, ref indicies);
            indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<LevelOptions>(ref ports, ref indicies);
            indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<GameObject>(ref mines, ref indicies);
            indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<GameObject>(ref ruins, ref indicies);
        }
        public void Initialize(IDialogController ctrl)
        {
            this.ctrl = ctrl as TraderGame;
            gameObject.SetActiveRecursively(false);
        }
        public void Activate()
        {
            if (TraderManager.Instance.IsGameOver)
            {
                Game.Slideshow("lose");
            }
            else if (TraderManager.Instance.HaveWon)
            {
                Game.Slideshow("win");
            }
            else
            {
                // Coming back from the tutorial or title popup opens nothing new. Otherwise the
                // first matching branch wins, in this order: level change, exchange, market,
                // tavern, map.
                bool cond = ctrl.LastDialog != (int) GameDialogs.TutorialPopup &&
                            ctrl.LastDialog != (int) GameDialogs.TitleAchievementPopup;
                if (cond)
                {
                    if (TraderManager.Instance.HasPlayerLevelChanged())
                    {
                        HideButtons();
                        ctrl.SetDialog((int) GameDialogs.TitleAchievementPopup);
                    }
                    else if (!TraderManager.Instance.IsTutorialFinished(Tutorials.Cantor) && TraderManager.Instance.CurrentPlace.HasExchange)
                    {
                        // Within this file, the full Cantor flag is set only by Button_Cantor, and
                        // only once CantorStart has been set here.
                        buttons[0].gameObject.SetActiveRecursively(false);
                        TraderManager.Instance.SetTutorialFinished(Tutorials.CantorStart);
                        ctrl.GetDialog<TutorialPopup>((int)GameDialogs.TutorialPopup).Setup((int)TutorialPopupTypes.Town,
                                                                             Tutorials.Cantor);
                        ctrl.SetDialog((int)GameDialogs.TutorialPopup);
                    }
                    else if (!TraderManager.Instance.IsTutorialFinished(Tutorials.Market) && TraderManager.Instance.CurrentPlace.HasMarket)
                    {
                        buttons[0].gameObject.SetActiveRecursively(false);
                        TraderManager.Instance.SetTutorialFinished(Tutorials.MarketStart);
                        ctrl.GetDialog<TutorialPopup>((int)GameDialogs.TutorialPopup).Setup((int)TutorialPopupTypes.Town,
                                                                              Tutorials.Market);
                        ctrl.SetDialog((int)GameDialogs.TutorialPopup);
                    }
                    else if (!TraderManager.Instance.IsTutorialFinished(Tutorials.Tavern) && TraderManager.Instance.CurrentPlace.HasBar)
                    {
                        buttons[0].gameObject.SetActiveRecursively(false);
                        TraderManager.Instance.SetTutorialFinished(Tutorials.TavernStart);
                        ctrl.GetDialog<TutorialPopup>((int)GameDialogs.TutorialPopup).Setup((int)TutorialPopupTypes.Town,
                                                                              Tutorials.Tavern);
                        ctrl.SetDialog((int)GameDialogs.TutorialPopup);
                    }
                    else if (!TraderManager.Instance.IsTutorialFinished(Tutorials.Map))
                    {
                        buttons[0].gameObject.SetActiveRecursively(false);
                        TraderManager.Instance.SetTutorialFinished(Tutorials.MapStart);
                        ctrl.GetDialog<TutorialPopup>((int)GameDialogs.TutorialPopup).Setup((int)TutorialPopupTypes.Town,
                                                                              Tutorials.MapTown);
                        ctrl.SetDialog((int)GameDialogs.TutorialPopup);
                    }
                }
            }
        }
        public void Dactivate()
        {
        }
        public void Show()
        {
            // Stops the bazaar and tavern sounds that Button_Market and Button_Tavern start with a
            // second argument of true.
            SoundSystem.Instance.StopSfx(SFX.Bazar);
            SoundSystem.Instance.StopSfx(SFX.Karczma);
            // The controller's UpdateGUI does work only after a refresh was requested.
            ctrl.UpdateGUI();
            ObjectManager.Instance.ButtonsCamera.backgroundColor = Color.Black;
            gameObject.SetActiveEnabled(true);
            buttons[0].gameObject.SetActiveRecursively(true);
            buttons[1].gameObject.SetActiveRecursively(TraderManager.Instance.CurrentPlace.isMineOrRuins); // Search Is Avaiable Only On Searchable Places

            buttons[2].gameObject.SetActiveRecursively(true);
            buttons[3].gameObject.SetActiveRecursively(true);

            // Cached for HideButtons, which Activate may call right after this Show. Mines and
            // ruins yield -1, but their cases always use element 0.
            placeIndex = PlaceIndex;
            switch (TraderManager.Instance.CurrentPlace.Type)
            {
                case PlaceType.City:
                    towns[placeIndex].Show();
                    break;
                case PlaceType.Village:
                    villages[placeIndex].Show();
                    break;
                case PlaceType.Port:
                    ports[placeIndex].Show();
                    break;
                case PlaceType.Mine:
                    mines[0].SetActiveRecursively(true);
                    break;
                case PlaceType.Ruins:
                    ruins[0].SetActiveRecursively(true);
                    break;
            }

            ctrl.EnableBackround(false);
            ctrl.EnableTilebar(true);
            ctrl.OnBecameVisible(this);
        }
        protected int PlaceIndex
        {
            get { return FindPlaceIndex(TraderManager.Instance.CurrentPlace); }
        }
        protected int FindPlaceIndex(Place place)
        {
            if (place.isMineOrRuins) return -1;
            else if (place.Type == PlaceType.City)
            {
                return FindPlaceIndexByName(towns, place.prefabName);
            }
            else if (place.Type == PlaceType.Village)
                return FindPlaceIndexByName(villages, place.prefabName);
            else return FindPlaceIndexByName(ports, place.prefabName);
        }
        protected int FindPlaceIndexByName(LevelOptions[] opts, string prefabName)
        {
            // With no name match this returns 0, so an unknown prefab name shows the first scenery
            // of that type.
            for (int i = 0; i < opts.Length; i++) if (opts[i].gameObject.name.Equals(prefabName)) return i;
            return 0;
        }
        public void Hide()
        {
            gameObject.SetActiveRecursively(false);
            ctrl.OnBecameInvisible(this);
        }
        public bool IsPopup()
        {
            return false;
        }
        public void OnLeave()
        {

        }
        public void Update()
        {
        }
        public void Button_Map(Button source)
        {
            SoundSystem.Instance.PlaySfx(SFX.MapOpen);

            // SetDialog skips Hide when a popup opens over a non-popup, which leaves the town
            // active beneath it. For that reason, the town is deactivated here whenever the map is
            // opened from another dialog. nextShowSmooth makes the map center on the current
            // place.
            if (!(ctrl.CurrentDialog == (int)GameDialogs.Town))
            {
                ctrl.GetDialog<Town>(GameDialogs.Town).gameObject.SetActiveRecursively(false);
            }

            ctrl.GetDialog<Map>(GameDialogs.Map).nextShowSmooth = true;
            ctrl.SetDialog((int)GameDialogs.Map);
        }

        public void Button_Search(Button source)
        {
            // These buttons pass raw dialog indices rather than GameDialogs members.
            ctrl.SetDialog(18);
        }

        public void Button_Options(Button source)
        {
            ctrl.SetDialog(14);
        }
        public void Button_QuestLog(Button source)
        {
            ctrl.SetDialog(13);
        }

        /// <summary>
        /// Promotes CantorStart to Cantor, then enters the exchange before switching dialogs.
        /// </summary>
        public void Button_Cantor(Button source)
        {
            if (TraderManager.Instance.IsTutorialFinished(Tutorials.CantorStart)) TraderManager.Instance.SetTutorialFinished(Tutorials.Cantor);
            SoundSystem.Instance.PlaySfx(SFX.Skrzyp_1);
            TraderManager.Instance.CurrentPlace.Exchange.OnEnter();
            ctrl.SetDialog((int)GameDialogs.Cantor);
        }

        public void Button_Market(Button source)
        {
            if (TraderManager.Instance.IsTutorialFinished(Tutorials.MarketStart)) TraderManager.Instance.SetTutorialFinished(Tutorials.Market);
            SoundSystem.Instance.PlaySfx(SFX.Skrzyp_2);
            SoundSystem.Instance.PlaySfx(SFX.Bazar, true);
            TraderManager.Instance.CurrentPlace.Market.OnEnter();
            ctrl.SetDialog((int)GameDialogs.Market);
        }

        public void Button_Tavern(Button source)
        {
            if (TraderManager.Instance.IsTutorialFinished(Tutorials.TavernStart)) TraderManager.Instance.SetTutorialFinished(Tutorials.Tavern);
            SoundSystem.Instance.PlaySfx(SFX.Skrzyp_1);
            SoundSystem.Instance.PlaySfx(SFX.Karczma, true);
            TraderManager.Instance.CurrentPlace.Bar.OnEnter();
            ctrl.SetDialog((int)GameDialogs.Tavern);
        }
        /// <summary>
        /// Hides buttons 1 to 3 and the buttons of the cached scenery; mines and ruins have no case
        /// here. The tutorial branches in Activate hide buttons[0] themselves.
        /// </summary>
        public void HideButtons()
        {
            buttons[1].gameObject.SetActiveRecursively(false);
            buttons[2].gameObject.SetActiveRecursively(false);
            buttons[3].gameObject.SetActiveRecursively(false);
            switch (TraderManager.Instance.CurrentPlace.Type)
            {
                case PlaceType.City:
                    towns[placeIndex].DisableButtons();
                    break;
                case PlaceType.Village:
                    villages[placeIndex].DisableButtons();
                    break;
                case PlaceType.Port:
                    ports[placeIndex].DisableButtons();
                    break;
            }
        }
    }
}
