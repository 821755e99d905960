/*
 * Scene that loads a slide-show layout by name and drives the TraderSlideShow found on its "Main
 * Camera" object. CreateTraderSlideShowScene is the only way to build one, and slideName must be
 * set before OnEnter, which loads and starts the objects. OnUpdate and OnRender forward to the
 * slide show and the object manager, and OnLeave tears them down in reverse order.
 */
using Sce.PlayStation.Core;

namespace VelroNor
{
	/// <summary>
	/// Trader slide show scene.
	/// </summary>
	public class TraderSlideShowScene : IScene
	{
	    protected ObjectManager objectManager;
		
		protected string name;
		
		public static readonly string SLIDESHOW_SCENE = "slideshow";

		protected TraderSlideShow slideShow;

		public string slideName;
	   
	    private TraderSlideShowScene(string name)
	    {
	        this.name = name;
	    }

	    public static TraderSlideShowScene CreateTraderSlideShowScene()
	    {
	        return new TraderSlideShowScene(SLIDESHOW_SCENE);
	    }
	    #region IScene implementation
	    public void OnInitialize()
	    {
	    }

	    public void OnEnter()
	    {
            // initialize object manager
            objectManager = ObjectManager.Instance;
			objectManager.LoadScene(slideName);
            // Matrices are updated before button setup and again after Start, so the buttons are
            // sorted against the positions in place once Start has run.
            objectManager.UpdateMatrixes();
            objectManager.InitButtons();
            objectManager.Start();
            objectManager.UpdateMatrixes();
            objectManager.SortButtons();

			// find slide show behaviour
			slideShow = objectManager.Find("Main Camera").GetComponent<TraderSlideShow>();
			// The slide show is started by hand after the manager's own Start.
			slideShow.Start();

			// This scene turns off screen clearing while it runs.
			Camera.wantClearScreen = false;
	    }

	    public void OnLeave()
	    {
			slideShow.OnLeave();
			// The slide show is released before the manager clears its object references and
			// unloads.
			slideShow = null;
            
            // clear all object pointers before object manger will be destroyed
            objectManager.OnLeaveGameObject();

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
			slideShow.Update();

            objectManager.Update();
	    }

	    public void OnRender()
	    {
            objectManager.Render();
	    }

	    public void OnHandleEvent(SceneEventArgs args)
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
	    #endregion
	}
}
