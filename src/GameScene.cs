using Sce.PlayStation.Core;
using Trader;

namespace VelroNor
{
    /// <summary>
    /// The gameplay scene: loads the scene data and drives the TraderGame controller.
    /// </summary>
    public class GameScene : IScene
    {
        public static readonly string SCENE_GAME = "game";
        /// <summary>
        /// Save slot to load on entry; -1 starts a new game.
        /// </summary>
        public static int slot = -1;

        protected ObjectManager objectManager;
        protected string name;
        protected TraderGame traderGame;

        public static GameScene CreateGameScene()
        {
            return new GameScene( SCENE_GAME );
        }
        private GameScene( string name ) { this.name = name; }

        public void OnInitialize()
        {
        }

        public void OnEnter()
        {
            // create and setup object manager            
            objectManager = ObjectManager.Instance;
            // load scene data           
            objectManager.LoadScene( name );
            // update hierarchy matrices so they become valid
            objectManager.UpdateMatrixes();
            // set up buttons subsystem and activate it
            objectManager.InitButtons();
            // initialize all objects quering necessary components
            objectManager.Start();
            // update hierarchy matrices so they become valid
            objectManager.UpdateMatrixes();
            // Buttons are sorted after the final matrix update, so it sees their final positions.
            objectManager.SortButtons();
            // set up custom logic controllers
            traderGame = (TraderGame) objectManager.Find( "Main Camera" ).GetComponent<TraderGame>();
            // start custom logic controllers
            traderGame.Start();
            // The clear is turned off only after setup is done.
            Camera.wantClearScreen = false;
        }

        public void OnLeave()
        {
            // The controller leaves first, while the objects it uses still exist.
            traderGame.OnLeave();
            traderGame = null;
            objectManager.OnLeaveGameObject();
            // releasing the objects
            objectManager.Unload();
            objectManager = null;
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        public void OnTerminate()
        {
        }

        public void OnUpdate()
        {
            // Game logic runs before the object update, so changes apply in the same frame.
            traderGame.Update();
            objectManager.Update();
        }

        public void OnRender()
        {
            objectManager.Render();
        }

        public void OnHandleEvent( SceneEventArgs args )
        {
        }

        public string Name
        {
            get
            {
                return name;
            }
            private set
            {
                name = value;
            }
        }        

    }
}
