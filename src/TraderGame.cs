/*
 * Owns the game's dialogs and switches between them. Each dialog's position in the list resolved
 * from serialized IDs is the number used by SetDialog, GetDialog and the GameDialogs casts. A
 * switch calls Dactivate and then Hide on the old dialog. The shown dialogs' Hide calls back
 * OnBecameInvisible, which makes the new dialog current and calls its Show, and Show calls back
 * OnBecameVisible, which activates it. Start loads or creates the save, initializes every dialog
 * and opens the town. Each frame, only the current dialog, the tile bar and the score emitter are
 * updated.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Trader;
using VelroNor;

namespace VelroNor
{
    public class TraderGame : MonoBehaviour, IDialogController
    {
        public const int TID_CALCULATOR = (int)GameDialogs.Calculator;

        private int[] _ids;
        protected IDialog[] dialogs;
        protected GameObject bkg;
        protected Tilebar tileBar;
        protected bool _reqGUIUpdate;
        private Stack<int> dialogStack;
        protected ScoreEmitter scoreEmitter;
        private MenuDialog _currentDialog, _newDialog, _lastDialog;

        public Tilebar TileBar { get { return tileBar; } }

        public TraderGame( PSSBinaryReader reader )
            : base( reader )
        {
            _ids = reader.ReadInt32Array();
            Int32 tileBarId = reader.ReadInt32();
            tileBar = ObjectManager.Instance.GetObject<Tilebar>( tileBarId );
            Int32 bkgId = reader.ReadInt32();
            bkg = ObjectManager.Instance.GetObject<GameObject>( bkgId );
            Int32 scoreEmitterId = reader.ReadInt32();
            scoreEmitter = ObjectManager.Instance.GetObject<ScoreEmitter>( scoreEmitterId );

            dialogStack = new Stack<int>();
        }
        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
            _reqGUIUpdate = true;

            // Dialogs are looked up after load, when all objects exist.
            dialogs = new IDialog[ _ids.Length ];
            for( Int32 i = 0 ; i < _ids.Length ; ++i )
            {
                GameObject obj = ObjectManager.Instance.GetObject<GameObject>( _ids[ i ] );
                dialogs[ i ] = obj.FindComponent<IDialog>();
            }
        }

        public void Start()
        {
            Trader.TraderManager instance = Trader.TraderManager.Instance;

            // A slot of -1 starts a new game in slot 0 and saves it at once; any other slot is
            // loaded.
            if( GameScene.slot == -1 )
            {
                GameScene.slot = 0;
                instance.StartNewGame( 0 );
                SaveGame();
            }
            else
            {
                instance.LoadGame( GameScene.slot );
            }
            Trader.TraderManager.Instance.CurrentPlayer.CashChanged += OnCashChanged;
            // Every dialog is initialized before UpdateGUI, because Map.UpdateGUI reads center
            // points built by Map.Initialize. The shown dialogs' Initialize methods also
            // deactivate them, so only the town opened next becomes visible.
            for( int i = 0 ; i < dialogs.Length ; i++ ) dialogs[ i ].Initialize( this );
            _currentDialog = MenuDialog.None;
            _lastDialog = MenuDialog.None;
            UpdateGUI();
            SetDialog( (int) GameDialogs.Town );
        }
        public T GetDialog<T>( GameDialogs dlg ) where T : class
        {
            return dialogs[ (int) dlg ] as T;
        }
        public void RequestGUIUpdate()
        {
            _reqGUIUpdate = true;
        }
        public void UpdateGUI()
        {
            if( !_reqGUIUpdate ) return;
            _reqGUIUpdate = false;
            tileBar.UpdateGUI();
            this.GetDialog<Map>( GameDialogs.Map ).UpdateGUI();
        }
        public void Update()
        {
            if( _currentDialog >= 0 ) dialogs[ (int) _currentDialog ].Update();
            tileBar.Update();
            scoreEmitter.UpdateEmitter();
        }
        public void OnLeave()
        {
            Game.GameStats.Update();
            // Unsubscribes before the manager instance is released.
            Trader.TraderManager.Instance.CurrentPlayer.CashChanged -= OnCashChanged;
            for( int i = 0 ; i < dialogs.Length ; i++ ) dialogs[ i ].OnLeave();
            tileBar.OnLeave();
            Trader.TraderManager.ReleaseInstance();
        }
        public void EnableBackround( bool state )
        {
            bkg.SetActiveRecursively( state );
        }
        public void EnableTilebar( bool state )
        {
            tileBar.gameObject.SetActiveRecursively( state );
        }
        public void OnBecameVisible( IDialog dlg )
        {
            dialogs[ (int) _newDialog ].Activate();
        }
        public void OnBecameInvisible( IDialog dlg )
        {
            _currentDialog = _newDialog;
            dialogs[ (int) _newDialog ].Show();
        }
        /// <summary>
        /// _lastDialog is recorded first so Activate can tell where the player came from. A popup
        /// opening over a non-popup skips Hide and is shown directly, so the covered dialog stays
        /// drawn beneath it. When _currentDialog is negative, the new dialog is shown with nothing
        /// to deactivate. Activate may call SetDialog again inside this chain, because
        /// _currentDialog is already updated by then.
        /// </summary>
        public void SetDialog( int dialog )
        {
            _lastDialog = _currentDialog;
            _newDialog = (MenuDialog) dialog;
            if( _currentDialog >= 0 )
            {
                dialogs[ (int) _currentDialog ].Dactivate();
                if( dialogs[ (int) _newDialog ].IsPopup() && !dialogs[ (int) _currentDialog ].IsPopup() )
                    OnBecameInvisible( dialogs[ (int) _currentDialog ] );
                else
                {
                    dialogs[ (int) _currentDialog ].Hide();
                }
            }
            else
            {
                OnBecameInvisible( null );
            }
        }
        public IDialog CurrentDialogIface
        {
            get
            {
                if( _currentDialog >= 0 ) return dialogs[ (int) _currentDialog ];
                return null;
            }
        }
        public int CurrentDialog
        {
            get
            {
                return (int) _currentDialog;
            }
        }
        public int NewDialog
        {
            get
            {
                return (int) _newDialog;
            }
        }
        public int LastDialog
        {
            get
            {
                return (int) _lastDialog;
            }
        }
        public void PushDialog( int dialog )
        {
            dialogStack.Push( (int) _currentDialog );
            SetDialog( dialog );
        }
        public void PopDialog()
        {
            // An empty stack falls back to the map.
            if( dialogStack.Count > 0 )
            {
                SetDialog( dialogStack.Pop() );
            }
            else
            {
                SetDialog( (int) GameDialogs.Map );
            }
        }
        public T GetDialog<T>( int dialog ) where T : class
        {
            return dialogs[ dialog ] as T;
        }
        public void HideDialog( int dialog )
        {
            GetDialog<MonoBehaviour>( dialog ).gameObject.SetActiveRecursively( false );
        }
        public void OnCashChanged( int cash, int delta )
        {
            // Each cash change plays a sound, refreshes the cash text and passes the difference to
            // the score emitter.
            SoundSystem.Instance.PlaySfx( SFX.Gold );
            tileBar.UpdateCash( cash );
            scoreEmitter.PutDelta( delta );
        }
        public void SaveGame()
        {
            Trader.TraderManager.Instance.SaveGame( 0 );
        }
    }
}
