/*
 * Runs the tavern dialog. Show turns on the background and tile bar, fetches a quest from the
 * current place's bar, and shows the quest button (index 4) only when a quest exists. Each action
 * button hides the five tavern buttons before switching to its popup. The quest button also hands
 * the cached quest to the quest popup with the tavern as caller, and OnLeave clears that quest.
 */
using Trader;

namespace VelroNor
{
    public class Tavern : MonoBehaviour, IDialog
    {
        protected TraderGame ctrl;
        protected Button[] buttons;
        protected GameObject[] scenery;
        public Quest currentQuest;
        public Tavern( PSSBinaryReader reader )
            : base( reader )
        {
            int[] indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<Button>( ref buttons, ref indicies );
            indicies = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<GameObject>( ref scenery, ref indicies );
        }
        public void Initialize( IDialogController ctrl )
        {
            this.ctrl = ctrl as TraderGame;
            gameObject.SetActiveRecursively( false );
        }
        public void Activate()
        {
            // This check happens only on arrival from the town. If TavernStart is still unset, it
            // is set and the tavern tutorial opens with the buttons hidden. Town.Button_Tavern
            // later promotes TavernStart to the full Tavern flag.
            bool cond = ctrl.LastDialog == (int) GameDialogs.Town;
            if( cond )
            {
                if( !TraderManager.Instance.IsTutorialFinished( Tutorials.TavernStart ) )
                {
                    HideButtons();
                    TraderManager.Instance.SetTutorialFinished( Tutorials.TavernStart );
                    ctrl.GetDialog<TutorialPopup>( GameDialogs.TutorialPopup ).Setup( (int) TutorialPopupTypes.Tavern, Tutorials.Tavern );
                    ctrl.SetDialog( (int) GameDialogs.TutorialPopup );
                }
            }
        }
        public void Dactivate()
        {
        }
        public void Show()
        {
            gameObject.SetActiveRecursively( true );
            ctrl.EnableBackround( true );
            ctrl.EnableTilebar( true );
            // The quest is fetched anew on each Show, so the quest button reflects the bar's
            // current offer.
            currentQuest = TraderManager.Instance.CurrentPlace.Bar.GetQuest();
            if( currentQuest == null )
            {
                buttons[ 4 ].gameObject.SetActiveRecursively( false );
            }
            else
            {
                buttons[ 4 ].SetActive( true );
            }
            ctrl.OnBecameVisible( this );
        }
        public void Hide()
        {
            gameObject.SetActiveRecursively( false );
            ctrl.OnBecameInvisible( this );
        }
        public bool IsPopup()
        {
            return false;
        }
        public void OnLeave()
        {
            currentQuest = null;
        }
        public void Update()
        {
        }
        public void HideButtons()
        {
            // Expects at least five buttons. The recursive activation in Show brings them back.
            for( int i = 0 ; i < 5 ; i++ ) buttons[ i ].gameObject.SetActiveRecursively( false );
        }


        public void Button_Back( Button source )
        {
            ctrl.SetDialog( (int) GameDialogs.Town );
        }
        public void Button_BuyBeer( Button source )
        {
            HideButtons();
            ctrl.SetDialog( (int) GameDialogs.BuyBeerPopup );
        }
        public void Button_FireMan( Button source )
        {
            HideButtons();
            ctrl.SetDialog( (int) GameDialogs.FireManPopup );
        }
        public void Button_Quest( Button source )
        {
            HideButtons();
            ctrl.GetDialog<QuestPopup>( GameDialogs.QuestPopup ).SetCaller( currentQuest, GameDialogs.Tavern );
            ctrl.SetDialog( (int) GameDialogs.QuestPopup );
        }
        public void Button_HireMan( Button source )
        {
            HideButtons();
            ctrl.SetDialog( (int) GameDialogs.HireManPopup );
        }
    }
}
