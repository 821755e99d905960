/*
 * Scene object for the main menu. On entry it loads the menu scene through ObjectManager, finds
 * the TraderMenu on the object named Main Camera, and then forwards update and render calls every
 * frame. OnLeave releases the menu first and the scene objects after it.
 */
using Sce.PlayStation.Core;

using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;

namespace VelroNor
{
	public class MenuScene : IScene
	{
		public static readonly string SCENE_MAINMENU = "menu";
		
		protected ObjectManager objectManager;
		protected string name;
		
		protected TraderMenu traderMenu;
		
		/// <summary>
		/// The constructor is private, so this factory is the only way to create the scene, and the
		/// scene is always named menu.
		/// </summary>
		public static MenuScene CreateMenuScene()
		{
			return new MenuScene(SCENE_MAINMENU);
		}
		
		private MenuScene(string name)
		{
			this.name = name;
		}
		
		public void OnInitialize()
		{
			
		}
		
		public void OnEnter()
		{
			objectManager = ObjectManager.Instance;
			objectManager.LoadScene(name);
			// Matrices are updated before buttons are sorted and before TraderMenu.Start, whose
			// dialogs read world positions from matrices.
			objectManager.UpdateMatrixes();
			objectManager.InitButtons();
			objectManager.Start();
			
			objectManager.UpdateMatrixes();
			objectManager.SortButtons();
			
			traderMenu = objectManager.Find("Main Camera").GetComponent<TraderMenu>();
			traderMenu.Start();
			
			Camera.wantClearScreen = false;
		}
		
		public void OnLeave()
		{
			// The menu is left before the scene objects are unloaded.
			traderMenu.OnLeave();
			traderMenu = null;
			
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
			// The active dialog updates before the scene objects.
			traderMenu.Update();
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
			get { return name; }
			private set { name = value; }
		}
	}
}
