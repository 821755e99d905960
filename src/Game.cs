/*
 * Static entry point and shared state of the game. Main calls Initialize once, then loops forever
 * over system events, Update and Render. Initialize registers the menu, game and slideshow scenes
 * by Name, calls OnInitialize on each, sets up the graphics context, and requests the main menu.
 * Scene switches are deferred: ChangeScene only records nextScene. The next Update then leaves the
 * old scene, drops the music and the object manager, unbinds graphics resources, collects garbage
 * and enters the new scene before calling its OnUpdate. Touch input is polled in Update only while
 * allowInput is true.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

public delegate void FadeFinished();
public delegate void GameOverEvent();

namespace VelroNor
{
	public class SceneEventArgs : EventArgs
	{
		public SceneEvent sceneEvent;
		public SceneEventArgs(SceneEvent sceneEvent)
		{
			this.sceneEvent = sceneEvent;
		}
	}
}

namespace VelroNor
{

	public class Game
	{
		public static int lastSelectedMovieBoard;
		public static GraphicsContext graphics;
		public static readonly float MUSIC_VOLUME = 0.9f;
		public static readonly float SFX_VOLUME = 0.9f;

		private static ObjectManager objectManager;
		public static Localization localization;
		public static Dictionary<string, IScene> scenes;
		private static MenuScene menuScene;
		private static GameScene gameScene;
		private static TraderSlideShowScene slideScene;

		private static IScene currentScene = null;
		private static IScene nextScene = null;
		public static bool NeedScissors = false;
		public static ImageRect ScissosrsRect;
		/// <summary>
		/// Screens whose width-to-height ratio exceeds this value are drawn through a centered
		/// scissor rectangle; see Initialize.
		/// </summary>
		public static readonly float MAX_ASPECT_RATIO = 1.7791667f;

		public static List<TouchData> touchData;
		/// <summary>
		/// ClearInput puts this empty list in touchData, so scenes see no touches until Update
		/// polls again.
		/// </summary>
		private static List<TouchData> nullTouchData = new List<TouchData>();

		public static ImageRect screenRect;

		private static Random random;

		public static Loading loading;

		public static bool allowInput;
		public static bool clearAudioSource = true;

		public static IScene CurrentScene { get { return currentScene; } }

		public static System.Random GameRandom { get { return random; } }

		public static GameStatistics GameStats;

		public static BgmPlayer bgmPlayer;
		public static float bgmVolume;
		public static BgmState bgmState;
		public static float bgmFadeElapsed;

		private static bool isVita = false;

		/// <summary>
		/// Creates the player at zero volume, plays it and pauses it at once, so StartBgm can later
		/// Resume it. The new player also becomes the shared bgmPlayer.
		/// </summary>
		public static BgmPlayer CreateBgm(string path)
		{
			bgmPlayer = new Bgm(path).CreatePlayer();
			bgmPlayer.Volume = 0.0f;
			bgmPlayer.Play();
			bgmPlayer.Pause();

			return bgmPlayer;
		}

		public static BgmPlayer GetBgmPlayer()
		{
			return bgmPlayer;
		}

		public static void StartBgm()
		{
			StartBgm(true);
		}

		/// <summary>
		/// Needs a player from CreateBgm first, or bgmPlayer is null and this throws. With fade,
		/// Update raises the volume toward MUSIC_VOLUME; without it, full volume is set at once.
		/// </summary>
		public static void StartBgm(bool fade)
		{
			bgmPlayer.Volume = 0.0f;
			bgmPlayer.Resume();

			if (fade)
			{
				bgmState = BgmState.FadeIn;
				bgmFadeElapsed = 0.0f;
			}
			else
			{
				bgmPlayer.Volume = MUSIC_VOLUME;
			}
		}

		/// <summary>
		/// Update calls this on every scene switch, so setting clearAudioSource to false keeps the
		/// current music playing into the next scene.
		/// </summary>
		public static void DisposeBgm()
		{
			if (bgmPlayer != null && clearAudioSource)
			{
				bgmPlayer.Stop();
				bgmPlayer.Dispose ();
				bgmPlayer = null;
			}
		}

		public static void Main(string[] args)
		{
			Initialize();

			Time.Reset();

			while (true)
			{
				SystemEvents.CheckEvents();

				Update();
				Render();
			}
		}

		public static void Initialize()
		{
			allowInput = true;

			random = new Random();

			PlayerPrefs.Load();
			PlayerPrefs.SetLanguageHint(SystemParameters.Language);

			localization = new Localization();

			scenes = new Dictionary<string, IScene>();
			GameStats = new GameStatistics();

			menuScene = MenuScene.CreateMenuScene();
			AddScene(menuScene);

			gameScene = GameScene.CreateGameScene();
			AddScene(gameScene);

			slideScene = TraderSlideShowScene.CreateTraderSlideShowScene();
			AddScene(slideScene);

			foreach(KeyValuePair<string, IScene> entry in scenes)
			{
				entry.Value.OnInitialize();
			}

			foreach(ImageSize size in GraphicsContext.ScreenSizes)
			{
				if(size.Width==960 && size.Height==544)
					isVita = true;
			}

			graphics = new GraphicsContext(0, 0, isVita ? PixelFormat.Rgba : PixelFormat.Rgb565, PixelFormat.Depth16, MultiSampleMode.Msaa4x);
			graphics.Disable(EnableMode.DepthTest);
			graphics.Disable(EnableMode.CullFace);
			graphics.Enable(EnableMode.Blend, true);

			NeedScissors = (graphics.Screen.AspectRatio > MAX_ASPECT_RATIO);

			// Example: a 1920x800 screen has a ratio of 2.4, so w = floor(800 * 1.7791667) = 1423
			// and x = (1920 - 1423) / 2 = 248.
			if (NeedScissors)
			{
				graphics.Enable(EnableMode.ScissorTest);

				int w = (int)FMath.Floor(graphics.Screen.Height * MAX_ASPECT_RATIO);
				int x = (graphics.Screen.Width - w) / 2;

				ScissosrsRect = new ImageRect(x, 0, w, graphics.Screen.Height);
				graphics.SetScissor(ScissosrsRect);
			}
			else
			{
				graphics.Disable(EnableMode.ScissorTest);
			}

			screenRect = new ImageRect(0, 0, graphics.Screen.Width, graphics.Screen.Height);

			objectManager = ObjectManager.Instance;

			ShaderFactory.Instance.WarmupAllShaders();

			Time.CreateTime();

			SystemEvents.OnRestored += OnRestore;

			loading = new Loading(graphics);
			loading.Initialize();
			
			bgmState = BgmState.Nothing;

			SoundSystem.Create();
			// This only queues the menu; the first Update performs the switch, so currentScene
			// stays null until then.
			ChangeScene(MenuScene.SCENE_MAINMENU);
		}

		private static void OnRestore(object sender, Sce.PlayStation.Core.Environment.RestoredEventArgs e)
		{
			Time.Restore();
		}

		/// <summary>
		/// An unknown name throws KeyNotFoundException. Null clears a pending request, and when a
		/// scene is already active, Update then leaves and re-enters that scene.
		/// </summary>
		public static void ChangeScene(string newScene)
		{
			if (newScene == null)
				nextScene = null;
			else
				nextScene = scenes[newScene];
		}

		public static void ClearInput()
		{
			touchData = nullTouchData;
		}

		/// <summary>
		/// The touch is copied out, marked Skip and written back into the list; without the
		/// write-back the mark would be lost.
		/// </summary>
		public static void UseTouch(int index)
		{
			TouchData d = touchData[index];
			d.Skip = true;
			touchData[index] = d;
		}

		/// <summary>
		/// Names are dictionary keys, so a second scene with the same Name throws
		/// ArgumentException.
		/// </summary>
		public static void AddScene(IScene scene)
		{
			scenes.Add(scene.Name, scene);
		}

		public static void RemoveScene(IScene scene)
		{
			scenes.Remove(scene.Name);
		}

		public static void Slideshow(string scene)
		{
			// The slide name is set before the switch is requested, so it is in place when the
			// slideshow scene's OnEnter runs in the next Update.
			slideScene.slideName = scene;
			ChangeScene(TraderSlideShowScene.SLIDESHOW_SCENE);
		}

		public static void Update()
		{
			Time.Tick();

			if (allowInput)
			{
				touchData = Touch.GetData(0);
			}
			
			switch(bgmState)
			{
			case BgmState.FadeIn:
				// The fade advances only while the music is playing. bgmFadeElapsed grows by three
				// times the frame time and reaches 1 after about a third of a second; with a
				// deltaTime of 0.1 it is 0.3 after one frame, giving a volume of 0.27.
				if(bgmPlayer!=null && bgmPlayer.Status == BgmStatus.Playing)
				{
					bgmFadeElapsed += Time.deltaTime * 3.0f;
					if(bgmFadeElapsed > 1.0f)
					{
						bgmFadeElapsed = 1.0f;
						bgmState = BgmState.Nothing;
					}
					
					bgmVolume = FMath.Lerp(0.0f, MUSIC_VOLUME, bgmFadeElapsed);
					
					bgmPlayer.Volume = bgmVolume;
				}
				break;
			}

			if (currentScene != nextScene)
			{
				float startTime = Time.Realtime;

				// A null request while a scene is active re-enters that scene rather than leaving
				// to nothing.
				if (nextScene == null) nextScene = currentScene;
				if (currentScene != null) currentScene.OnLeave();

				DisposeBgm();

				ObjectManager.ClearInstance();
				objectManager = null;

				LoadingSceneUpdate(-1);

				// The old scene's shader, textures and vertex buffers are unbound, so the context
				// no longer refers to them when garbage is collected below.
				graphics.SetShaderProgram(null);
				graphics.SetTexture(0, null);
				graphics.SetTexture(1, null);
				graphics.SetVertexBuffer(0, null);
				graphics.SetVertexBuffer(1, null);

				GC.Collect();
				GC.WaitForPendingFinalizers();
				SystemEvents.CheckEvents();
				System.Threading.Thread.Sleep(100);

				// Fade turns input off, and this is where it comes back on.
				allowInput = true;

				// currentScene is assigned before OnEnter, so CurrentScene already reports the new
				// scene inside it.
				currentScene = nextScene;
				nextScene.OnEnter();

				GC.Collect();
				GC.WaitForPendingFinalizers();
				SystemEvents.CheckEvents();
			}

			currentScene.OnUpdate();
		}

		public static void LoadingSceneUpdate(int nr)
		{
			loading.UpdateLoading(nr);
		}

		/// <summary>
		/// Input stays off and touchData stays empty until the next scene switch sets allowInput
		/// again.
		/// </summary>
		public static void Fade(FadeMode fadeMode)
		{
			allowInput = false;
			ClearInput();
			loading.Fade(fadeMode);
		}

		public static void Render()
		{
			graphics.SetViewport(screenRect);

			currentScene.OnRender();

			loading.RenderFade();

			graphics.SwapBuffers();
		}

		/// <summary>
		/// Returns a value from min to max - 1; for example, RandomRange(1, 5) gives 1 to 4. Equal
		/// bounds divide by zero.
		/// </summary>
		public static int RandomRange(int min, int max)
		{
			return min + random.Next() % (max - min);
		}

		public static float RandomFloatRange(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}

		public static float RandomFloatRange(float max)
		{
			return (float)random.NextDouble() * max;
		}
	}
}
