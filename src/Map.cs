/*
 * Drives the scrollable travel map dialog. A button's array index equals a place ID; buttons are
 * shown and tinted according to the current place's connections, and the single flag object is
 * parented to the current place's button. Initialize derives the scroll limits from the
 * background's bounds and one clamped scroll target per button, and UpdateGUI reads those targets,
 * so Initialize must run first. Each frame, Update turns a tracked touch into a drag target with
 * release inertia and eases the scroll object toward the clamped target. Picking a destination
 * stores its ID and opens the travel popup through the TraderGame controller.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Trader;
using VelroNor;

namespace VelroNor
{
    public class Map : MonoBehaviour, IDialog
    {
        protected Button[] buttons;
        protected Vector2[] centerPoints;
        protected GameObject bkg;
        protected GameObject scroll;
        protected GameObject flag;
        protected TraderGame ctrl;
        private Vector2 start;
        protected MapWater mapWater;

        /// <summary>
        /// Limits for the scroll object's local position, set once by Initialize; every position
        /// written to the scroll is clamped into them.
        /// </summary>
        protected Vector2 minBkgPos, maxBkgPos;

        private List<Button> activeBtns;

        /// <summary>
        /// When set, the next Show and Activate jump the scroll to the current place's center;
        /// Activate clears it afterwards.
        /// </summary>
        public bool nextShowSmooth;

        protected int targetTownId;
        public int TargetTownId
        {
            get { return targetTownId; }
        }

        #region Motion
        private int fingerID = -1;
        private Vector2 pos;
        private Vector2 speed = Vector2.Zero;
        private Vector2 inertia = Vector2.Zero;
        private Vector2 lastDelta = Vector2.Zero;
        /// <summary>
        /// Scroll target on both axes. Update clamps it only when easing the scroll toward it, so
        /// the stored value itself may lie past the limits.
        /// </summary>
        private Vector2 currentY = Vector2.Zero;
        #endregion
        public Map(PSSBinaryReader reader)
            : base(reader)
        {
            // These reads must follow the serialized order: the button index array, then the
            // background, scroll, flag and water object IDs.
            int[] indices = reader.ReadInt32Array();
            ObjectManager.Instance.GetObjects<Button>(ref buttons, ref indices);
            bkg = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
            scroll = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
            flag = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
            mapWater = ObjectManager.Instance.GetObject<MapWater>(reader.ReadInt32());

            activeBtns = new List<Button>();

            // misc
            nextShowSmooth = false;
        }
        public override void AwakeFromLoad()
        {
            base.AwakeFromLoad();
        }
        public void CalcAABB()
        {
        }
        /// <summary>
        /// A button is shown, enabled and green only when some connection from the current place
        /// has that button's index as its target ID; otherwise it is hidden and white. The current
        /// place's button is appended last, kept enabled and tinted red, and its marker is hidden
        /// because the flag sits on it. SetButtonsState relies on it being last. Example: at place
        /// 2 with connections to 0 and 5, activeBtns ends as buttons 0, 5, 2.
        /// </summary>
        public void UpdateGUI()
        {
            int current = TraderManager.Instance.CurrentPlace.ID;

            Vector4 normalColor = Color.White, activeColor = Color.Green, currentColor = Color.Red;
            SetFlag( current );

            List<Connection> currentConnections = TraderManager.Instance.CurrentPlaceConnections;
            activeBtns.Clear();

            for( int i = 0 ; i < buttons.Length ; i++ )
            {
                bool foundInTravels = false;
                for( int j = 0 ; j < currentConnections.Count ; j++ )
                {
                    if( currentConnections[ j ].targetID == i )
                    {
                        foundInTravels = true;
                        break;
                    }
                }
                buttons[ i ].objs[ 0 ].SetRendererEnabled( foundInTravels );
                buttons[i].enabled = foundInTravels;
                if( foundInTravels )
                {
                    buttons[ i ].SetNormalFocusColor( ref activeColor );
                    activeBtns.Add( buttons[ i ] );
                }
                else buttons[ i ].SetNormalFocusColor( ref normalColor );
            }
            activeBtns.Add( buttons[ current ] );
            buttons[ current ].objs[ 0 ].SetRendererEnabled( false );
            buttons[ current ].enabled = true;
            buttons[ current ].SetNormalFocusColor( ref currentColor );

            currentY.X = centerPoints[ current ].X;
            currentY.Y = centerPoints[ current ].Y;
        }
        public void Initialize( IDialogController ctrl )
        {
            this.ctrl = ctrl as TraderGame;

            // The background bounds are moved into world space, then negated into scroll limits.
            // The visible extent is twice the camera's X offset and twice its orthographic size.
            // Example: bounds X from -10 to 10 with camera X at 4 give max X -(-10 + 0.05) = 9.95
            // and min X -(10 - 8) = -2.
            Bounds aabb = bkg.mesh.GetLocalAABB();
            aabb.Transform( ref bkg.matrix );
            Camera cam = ObjectManager.Instance.ButtonsCamera;
            maxBkgPos = new Vector2( -( aabb.min.X + 0.05f ), -aabb.min.Y );
            minBkgPos = new Vector2( -( aabb.max.X - 2 * cam.localPosition.X ), -( aabb.max.Y - cam.orthographicSize * 2.0f ) );

            gameObject.SetActiveRecursively( false );

            currentY = new Vector2( 0.0f, 0.0f );

            // Each target is the negated button position plus half the view, clamped into the
            // limits. For example, a button at X 3 with horizontal width 4 gives 1.
            centerPoints = new Vector2[ buttons.Length ];
            for( int i = 0 ; i < centerPoints.Length ; i++ )
            {
                Vector3 mm = buttons[ i ].gameObject.Position;
                centerPoints[ i ].X = FMath.Clamp( -mm.X + cam.horizontalWidth, minBkgPos.X, maxBkgPos.X );
                centerPoints[ i ].Y = FMath.Clamp( -mm.Y + cam.orthographicSize, minBkgPos.Y, maxBkgPos.Y );
            }
        }
        /// <summary>
        /// Activate runs after Show through OnBecameVisible, so with nextShowSmooth set the scroll
        /// snaps to the center that Show copied into currentY. The map tutorial opens only when the
        /// last dialog index is 1 and the tutorial is not yet finished.
        /// </summary>
        public void Activate()
        {
            ObjectManager.Instance.backgroundMoving = true;

            speed = Vector2.Zero;

            if( nextShowSmooth )
            {
                scroll.localPosition.X = FMath.Clamp( currentY.X, minBkgPos.X, maxBkgPos.X );
                scroll.localPosition.Y = FMath.Clamp( currentY.Y, minBkgPos.Y, maxBkgPos.Y );
            }
            nextShowSmooth = false;

            bool cond = ctrl.LastDialog == 1;
            if( cond )
            {
                if( !TraderManager.Instance.IsTutorialFinished( Tutorials.Map ) )
                {
                    TraderManager.Instance.SetTutorialFinished( Tutorials.Map );
                    ctrl.GetDialog<TutorialPopup>( GameDialogs.TutorialPopup ).Setup( (int) TutorialPopupTypes.Map, Tutorials.Map );
                    ctrl.SetDialog( (int) GameDialogs.TutorialPopup );
                }
            }

        }

        public void Dactivate()
        {
            ObjectManager.Instance.backgroundMoving = false;
        }
        public void SetFlag( int townId )
        {
            buttons[ townId ].gameObject.AddChild( flag );
        }
        public void Show()
        {
            if( nextShowSmooth )
            {
                currentY.X = centerPoints[ TraderManager.Instance.CurrentPlace.ID ].X;
                currentY.Y = centerPoints[ TraderManager.Instance.CurrentPlace.ID ].Y;
            }
            gameObject.SetActiveRecursively( true );
            EnableButtons();
            ctrl.EnableBackround( false );
            ctrl.EnableTilebar( false );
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

        }
        /// <summary>
        /// Every button's collider is started with the buttons camera each frame. Dragging runs
        /// only while no button has focus, and a focused button zeroes the fling speed.
        /// </summary>
        public void Update()
        {
            for( int q = 0 ; q < buttons.Length ; q++ )
            {
                buttons[ q ].collider.Start( ObjectManager.Instance.ButtonsCamera );
            }
            if( !ObjectManager.Instance.AnyButtonFocused() )
            {
                // A new drag claims the first touch, stores its position with X negated, and
                // records the scroll position it starts from.
                if( fingerID < 0 && Game.touchData.Count > 0 )
                {
                    fingerID = Game.touchData[ 0 ].ID;
                    start = new Vector2( -Game.touchData[ 0 ].X, Game.touchData[ 0 ].Y );
                    pos.X = scroll.localPosition.X; pos.Y = scroll.localPosition.Y;
                    currentY = pos;
                    inertia = Vector2.Zero;
                    lastDelta = Vector2.Zero;
                }
                if( fingerID >= 0 )
                {
                    int ind = -1;
                    for( int i = 0 ; i < Game.touchData.Count ; i++ )
                    {
                        if( Game.touchData[ i ].ID == fingerID ) { ind = i; break; }
                    }
                    if( ind >= 0 )
                    {
                        Vector2 end = new Vector2( -Game.touchData[ ind ].X, Game.touchData[ ind ].Y );
                        // With both X values negated, delta.X is end X minus start X, while
                        // delta.Y is start Y minus end Y. X is scaled by 37.4 and Y by 22, so 0.1
                        // of horizontal travel moves the target by 3.74.
                        Vector2 delta = start - end;
                        inertia = Vector2.Lerp( inertia, delta - lastDelta, Time.deltaTime*15.5f );
                        lastDelta = delta;
                        currentY = pos + new Vector2( delta.X*22.0f*1.7f, delta.Y*22.0f );
                        // On lift or cancel, the smoothed per-frame change of delta, times 1000,
                        // becomes the fling speed. A tracked touch that disappears ends the drag
                        // with no fling.
                        if( Game.touchData[ ind ].Status == TouchStatus.Up || Game.touchData[ ind ].Status == TouchStatus.Canceled )
                        {
                            speed = inertia*1000.0f;
                            fingerID = -1;
                        }
                    }
                    else
                    {
                        fingerID = -1;
                    }
                }
                else
                {
                    speed = Vector2.Lerp( speed, Vector2.Zero, Time.deltaTime*3.0f );
                    currentY += Time.deltaTime*speed;
                }
            }
            else
            {
                speed.X = 0.0f; speed.Y = 0.0f;
            }
            // The scroll eases toward the clamped target at five times the frame time, so drags
            // and flings stop at the edges.
            scroll.localPosition.X = FMath.Lerp( scroll.localPosition.X, FMath.Clamp( currentY.X, minBkgPos.X, maxBkgPos.X ),
                                          Time.deltaTime*5.0f );
            scroll.localPosition.Y = FMath.Lerp( scroll.localPosition.Y, FMath.Clamp( currentY.Y, minBkgPos.Y, maxBkgPos.Y ),
                                          Time.deltaTime*5.0f );
            mapWater.Update();
        }

        /// <summary>
        /// Unless the current dialog index is 0, background motion stops and the map deactivates
        /// itself before the switch to dialog 1.
        /// </summary>
        public void Button_Back( Button source )
        {
            SoundSystem.Instance.PlaySfx( SFX.MapClose );

            if( ctrl.CurrentDialog != 0 )
            {
                ObjectManager.Instance.backgroundMoving = false;
                gameObject.SetActiveRecursively( false );
            }
            ctrl.SetDialog( 1 );
        }

        /// <summary>
        /// The button's object name carries the destination place ID, and a non-numeric name does
        /// nothing. The current place leads to dialog 1; any other place locks the map buttons and
        /// opens the travel popup, with the choice readable from TargetTownId.
        /// </summary>
        public void Button_Destination( Button source )
        {
            targetTownId = -1;
            if( !int.TryParse( source.gameObject.name, out targetTownId ) ) return;
            if( targetTownId == TraderManager.Instance.CurrentPlace.ID )
            {
                ctrl.SetDialog( 1 );
            }
            else
            {
                DisableButtons();
                ctrl.SetDialog( (int) GameDialogs.TravelPopup );
            }
        }

        public void DisableButtons()
        {
            SetButtonsState( false );
        }

        public void EnableButtons()
        {
            SetButtonsState( true );
        }
        public void SetButtonsState( bool state )
        {
            if( activeBtns == null ) return;
            // The last button is the current place, whose marker the flag replaces.
            for( int i = 0 ; i < activeBtns.Count ; i++ )
            {
                // Markers show only when enabling and never for the last entry; the enabled flag
                // follows the state for every entry.
                activeBtns[ i ].objs[ 0 ].SetRendererEnabled( state && i < activeBtns.Count - 1 );
                activeBtns[ i ].enabled = state;
            }
        }
    }
}
