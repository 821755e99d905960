/*
 * Keeps one scene-wide registry of objects keyed by integer id, together with root game objects,
 * cameras, buttons and timed callbacks, and drives them through a scene's life. LoadScene reads a
 * binary scene file section by section, then wakes the behaviours, sorts cameras by depth and
 * offers each renderable object to every camera. Start binds animation targets before starting
 * objects, and Update advances animations, touch-driven buttons and due invokes each frame. Render
 * refreshes world matrices and lets active cameras draw in depth order, while UseMaterial and
 * UseLayerClip skip graphics state changes that would repeat the current one. Unload releases
 * every registered object's resources and empties the collections.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using _Vector2 = Sce.PlayStation.Core.Vector2;
using _Camera = Sce.PlayStation.Core.Graphics.Camera;
using _GraphicsContext = Sce.PlayStation.Core.Graphics.GraphicsContext;
using _Matrix4 = Sce.PlayStation.Core.Matrix4;
using _DrawMode = Sce.PlayStation.Core.Graphics.DrawMode;
using _EnableMode = Sce.PlayStation.Core.Graphics.EnableMode;
using _ClearMask = Sce.PlayStation.Core.Graphics.ClearMask;
using _ColorMask = Sce.PlayStation.Core.Graphics.ColorMask;
using _CullFace = Sce.PlayStation.Core.Graphics.CullFace;
using _CullFaceMode = Sce.PlayStation.Core.Graphics.CullFaceMode;
using _CullFaceDirection = Sce.PlayStation.Core.Graphics.CullFaceDirection;
using _BlendEquation = Sce.PlayStation.Core.Graphics.BlendEquation;
using _ImageRect = Sce.PlayStation.Core.Imaging.ImageRect;

namespace VelroNor
{
	public class ObjectManager
	{
		/// <summary>
		/// LoadScene compares the first SIGNATURE.Length characters of a scene file against these
		/// characters and the following 32-bit integer against VERSION, throwing on any mismatch.
		/// </summary>
		public	static readonly char[]		SIGNATURE 		= "SCENE".ToCharArray();
		public	static readonly int			VERSION 		= 1;
		/// <summary>
		/// LoadScene wraps a scene name as SCENEPATH + name + SCENEEXT, so "menu" opens
		/// /Application/scenes/menu.scene.
		/// </summary>
		public	static readonly string		SCENEPATH 		= "/Application/scenes/";
		public	static readonly string		SCENEEXT 		= ".scene";

		public	static readonly int			ID_CAMERA2D		= 0x2bba;

		public static _CullFace defaultCullFace = new _CullFace(_CullFaceMode.Back, _CullFaceDirection.Cw);

		private static readonly char[] GAMEOBJNAME_SPLITS = new char[] { '/' };

		/// <summary>
		/// Instance creates this on first access. ClearInstance only drops the reference, so the
		/// next access builds a fresh manager with empty collections, and ClearInstance never calls
		/// Unload on the old one.
		/// </summary>
		private static ObjectManager instance;
		public static ObjectManager Instance {
			get {
				if (instance == null) {
					instance = new ObjectManager ();
				}
				return instance;
			}
		}

		public static void ClearInstance()
		{
			instance		= null;
		}

		private ObjectManager ()
		{
			// Ids are handed out above this value, so the first GenerateUniqueId call returns
			// 0x40000000.
			prevUniqueId	= 0x3fffffff;
			objects			= new Dictionary<int, BaseObject> ();
			gameObjects		= new List<GameObject> ();
			renderers		= new List<GameObject>();
			animations		= new List<GameObject>();
			cameras			= new List<Camera> ();
			// The context reference is copied once at construction, and UseLayerClip and Render
			// use this copy, while Unload goes through Game.graphics directly.
			graphics		= Game.graphics;
			invokes			= new List<InvokeData>();
			buttons 		= new List<Button>();
			perLayerClip 	= new Dictionary<int, _ImageRect>();
			// -666 marks that no layer has been applied yet, so the first UseLayerClip call with
			// any other layer goes past its early return.
			currentLayerClip = -666;

			buttonsReceiver = null;
			buttonsCamera	= null;
		}

		protected Rect defaultClip;
		protected int currentLayerClip;

		/// <summary>
		/// Maps a layer number to the scissor rectangle used while that layer is drawn. In
		/// UseLayerClip, layers without an entry fall back to the global scissor state.
		/// </summary>
		protected Dictionary<int, _ImageRect> perLayerClip;

		private int prevUniqueId;

		private Dictionary<int, BaseObject> objects;
		private List<GameObject> gameObjects;

		/// <summary>
		/// renderers holds loaded objects whose rendererId is not -1, and animations holds those
		/// with an animation. Only LoadScene fills them.
		/// </summary>
		private List<GameObject> renderers;
		private List<GameObject> animations;
		private List<Camera> cameras;
		protected List<Button> buttons;
		protected Camera buttonsCamera;
		protected object buttonsReceiver;
		private List<InvokeData> invokes;

		public _Matrix4		currentWorldToCameraMatrix;
		public Camera			currentCamera;


		private _GraphicsContext 	graphics;
		/// <summary>
		/// Holds the material last applied through UseMaterial. Render resets it to null each
		/// frame, so the first material of a frame is always applied.
		/// </summary>
		private Material			lastMaterial;

		/// <summary>
		/// When no camera was set, this falls back to the first entry in cameras, which after
		/// SortCameras is the one with the lowest depth. The choice is cached, so a camera added
		/// later does not replace it until null is assigned or Unload runs.
		/// </summary>
		public Camera ButtonsCamera {
			get {
				if (buttonsCamera == null) {
					if (cameras.Count > 0) {
						buttonsCamera	= cameras[0];
					}
				}
				return buttonsCamera;
			}
			set {
				buttonsCamera		= value;
			}
		}

		/// <summary>
		/// Lazily defaults to Game.CurrentScene. Single-part button commands look up their Button_
		/// methods on this object.
		/// </summary>
		public object ButtonsReceiver {
			get {
				if (buttonsReceiver == null) {
					buttonsReceiver	= Game.CurrentScene;
				}
				return buttonsReceiver;
			}
			set {
				buttonsReceiver = value;
			}
		}

		/// <summary>
		/// Binds each registered button to a method by reflection, using its Command string split
		/// on '@' with empty parts dropped. A one-part command such as "Play" looks up a public
		/// Button_Play on ButtonsReceiver. A two-part command such as "Panel@Close" finds the game
		/// object named Panel and takes the first component whose type has Button_Close. Any lookup
		/// that fails disables the button instead of throwing.
		/// </summary>
		public void InitButtons()
		{
			char[] separator = "@".ToCharArray();

			for (int i = 0; i < buttons.Count; i++) {
				// This local shadows the field of the same name and is the receiver passed to
				// Init. A component found below therefore replaces the receiver only for this
				// button.
				object buttonsReceiver						= ButtonsReceiver;

				string cmd									= buttons[i].Command;
				MethodInfo method							= null;
				string fullMethodName						= null;

				string[]methodInfo							= cmd.Split(separator, StringSplitOptions.RemoveEmptyEntries);

				// A command made only of separators, such as "@@", splits into zero parts and
				// disables the button.
				if (methodInfo == null || methodInfo.Length == 0) {
					buttons[i].enabled					= false;
					continue;
				}
				
				// button method

				if (methodInfo.Length == 1) {

					fullMethodName						= "Button_" + methodInfo[0];

					// try get method

					method								= ButtonsReceiver.GetType().GetMethod(fullMethodName);
					if (method == null) {
						buttons[i].enabled				= false;
						continue;
					}

					// ButtonReceiver is formed already

					buttonsReceiver						= ButtonsReceiver;
				}

				else 
				{

					// button method (from some component, may be from GameObject behind Button object component)

					GameObject	gameObject				= null;

					// go up to parent, one level per char

					if (methodInfo[0].StartsWith("%")) {

						// Every character of the first part counts as one level, including the
						// leading '%'. For example, "%%@Close" climbs two parents from the
						// button's own object, and the climb stops early at a root.
						int		len						= methodInfo[0].Length;
						gameObject						= buttons[i].gameObject;
						
						while (len > 0 && gameObject.parent != null) {
							gameObject					= gameObject.parent;
							len--;
						}
					}

					// find game object

					else {
						// Searches the whole scene tree by exact name through Find and uses only
						// the first match.
						gameObject						= Instance.Find(methodInfo[0]);
						if (gameObject == null) {
							buttons[i].enabled			= false;
							continue;
						}
					}

					// find component

					foreach(KeyValuePair<System.Type, MonoBehaviour> component in gameObject.components) {

						// Only the second part names the method, and any parts after it are
						// ignored. Components are tried in the dictionary's enumeration order, and
						// the first type that exposes the method wins.
						fullMethodName					= "Button_" + methodInfo[1];

						method							= component.Key.GetMethod(fullMethodName);
						if (method != null) {
							buttonsReceiver				= component.Value;
							break;
						}
					}
					
					// component not found

					if (method == null) {
						buttons[i].enabled				= false;
						continue;
					}


				}




				// initialize button

				buttons[i].Init(ButtonsCamera, buttonsReceiver, method);
			}
		}

		public void AddButton(Button button)
		{
			buttons.Add( button );
		}

		/// <summary>
		/// Increments until it reaches an id not already in objects, so ids registered explicitly
		/// in this range are skipped. For example, with 0x40000000 taken, the first call after a
		/// reset returns 0x40000001.
		/// </summary>
		public int GenerateUniqueId()
		{
			do {
				prevUniqueId++;
			} while(objects.ContainsKey(prevUniqueId));
			return prevUniqueId;
		}

		public void AddRootGameObject(GameObject go)
		{
			if (!gameObjects.Contains(go)) gameObjects.Add (go);
		}

		/// <summary>
		/// When obj.id is -1, the passed id is replaced with a generated one; otherwise it is used
		/// as given. Dictionary.Add throws on an id that is already registered, and callers should
		/// keep the returned id.
		/// </summary>
		public int AddObject(int id, BaseObject obj)
		{
			if (obj.id == -1) {
				id = GenerateUniqueId();
			}
			objects.Add(id, obj);

			return id;
		}

		public void AddCamera(Camera cam)
		{
			if (!cameras.Contains(cam) )cameras.Add (cam);
		}

		/// <summary>
		/// Returns null both for an unknown id and for an object that is not a T.
		/// </summary>
		public T GetObject<T>(int id) where T : class
		{
			BaseObject bobj;
			if (objects.TryGetValue(id, out bobj)) return bobj as T;
			return null as T;
		}

		/// <summary>
		/// Builds a new array parallel to ids, discarding the old contents of objs. Entries that
		/// are missing or of another type become null.
		/// </summary>
		public void GetObjects<T>(ref T[] objs, ref int[] ids) where T : BaseObject
		{
			objs = new T[ids.Length];
			for (int i = 0; i < ids.Length; i++) {
				objs[i] = GetObject<T>(ids[i]);
			}
		}

		/// <summary>
		/// Runs a depth-first, pre-order search over each root in the order the roots were added.
		/// It returns the first object whose name matches exactly, or null when none does.
		/// </summary>
		public GameObject Find(string name)
		{
			for (int i = 0; i < gameObjects.Count; i++) {
				GameObject go = FindNow(gameObjects[i], name);
				if (go != null) return go;
			}
			return null;
		}

		private GameObject FindNow(GameObject go, string name)
		{
			if (name.Equals(go.name)) return go;
			else {
				for (int i = 0; i < go.children.Count; i++) {
					GameObject go2 = FindNow(go.children[i], name);
					if (go2 != null) return go2;
				}
				return null;
			}
		}

		public void SetRendererRecursively(GameObject go, bool state)
		{
			go.SetRendererEnabled(state);
			for (int i = 0; i < go.children.Count; i++) {
				SetRendererRecursively(go.children[i], state);
			}
		}


		public void DeleteObject(int id)
		{
			objects.Remove(id);
		}

		/// <summary>
		/// Ends the scene in this order: objects get OnLeave first, and the graphics context drops
		/// its shader plus the textures and vertex buffers in slots 0 and 1. Then every registered
		/// object releases its resources, the collections are emptied, and the id counter returns
		/// to its starting value.
		/// </summary>
		public void Unload()
		{
			OnLeaveGameObject();

			Game.graphics.SetShaderProgram(null);
			Game.graphics.SetTexture(0, null);
			Game.graphics.SetTexture(1, null);
			Game.graphics.SetVertexBuffer(0, null);
			Game.graphics.SetVertexBuffer(1, null);


			foreach (KeyValuePair<int, BaseObject> kv in objects) {
				kv.Value.ReleaseResources();
			}


			objects.Clear();

			gameObjects.Clear();
			renderers.Clear();
			animations.Clear();
			cameras.Clear();
			invokes.Clear();
			buttons.Clear();
			buttonsInfo.Clear();

			lastMaterial = null;
			currentCamera = null;

			prevUniqueId = 0x3fffffff;

			buttonsCamera = null;
			buttonsReceiver = null;

			// After this the buttons, buttonsInfo and perLayerClip fields are null, so AddButton,
			// UpdateButtons and the layer clip methods need a newly constructed manager, such as
			// ClearInstance followed by Instance gives.
			buttonsInfo = null;
			buttons = null;
			perLayerClip = null;
		}

		/// <summary>
		/// Sections must appear in this fixed order, each as a 32-bit count followed by that many
		/// records: textures, shaders, materials, animation clips, animations, meshes, assets, game
		/// objects, behaviours. The loops keep no reference to what they construct. Each
		/// constructor reads its own record from the shared reader, so a record read with the wrong
		/// length shifts every record after it.
		/// </summary>
		public void LoadScene(string fileName)
		{
			int loadCount 	= 0;

			string fullName = SCENEPATH + fileName + SCENEEXT;

			PSSBinaryReader	br	= new PSSBinaryReader(File.OpenRead(fullName));

			// read signature

			char[] sig = br.ReadChars(SIGNATURE.Length);
			if (sig == null || sig.Length != SIGNATURE.Length) throw new Exception("Invalid scene file signautre");

			int i = 0;
			for (; i < sig.Length; i++) if (sig[i] != SIGNATURE[i]) throw new Exception("Invalid scene file signature");

			// version

			int version = br.ReadInt32();
			if (version != VERSION) throw new Exception(String.Format("Invalid scene file version {0}. Expected {1}", version, VERSION));

			// load size

			int loadSize = br.ReadInt32();

			// The total is reported negated before any progress step, and each later call passes a
			// running count. With 2 textures, the calls are -total, 1, 2, and then 3 after the
			// texture loop.
			Game.LoadingSceneUpdate(-loadSize);

			// textures

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {

				Game.LoadingSceneUpdate(++loadCount);

				Texture tex = new Texture(br);
			}

			Game.LoadingSceneUpdate(++loadCount);

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {
				Shader shader = new Shader(br);
			}

			Game.LoadingSceneUpdate(++loadCount);

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {
				Material mat = new Material(br);
			}

			Game.LoadingSceneUpdate(++loadCount);

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {
				AnimationClip clip = new AnimationClip(br);
			}

			Game.LoadingSceneUpdate(++loadCount);

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {
				Animation anim = new Animation(br);
			}

			Game.LoadingSceneUpdate(++loadCount);

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {
				Mesh mesh = new Mesh(br);
			}

			Game.LoadingSceneUpdate(++loadCount);

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {
				// Each asset record carries a type tag ahead of its data, and the constructor for
				// that type reads the rest.
				AssetType type = (AssetType)br.ReadInt32();
				switch(type) {
				case AssetType.SpriteFont:
					SpriteFont sfont = new SpriteFont(br);
					break;
				case AssetType.SpriteAsset:
					SpriteAsset sasset = new SpriteAsset(br);
					break;
				}
			}

			Game.LoadingSceneUpdate(++loadCount);

			loadSize = br.ReadInt32();
			for (i = 0; i < loadSize; i++) {
				GameObjectType type = (GameObjectType)br.ReadInt32();

				GameObject go = null;

				switch(type) {
				case GameObjectType.GameObject:
					go = new GameObject(br);
					break;
				case GameObjectType.Camera:
					go = new Camera(br);
					break;
				case GameObjectType.SpriteText:
					go = new SpriteText(br);
					break;
				case GameObjectType.Sprite:
					go = new Sprite(br);
					break;
				case GameObjectType.MapWater:
					go = new MapWater(br);
					break;
				default:
					throw new Exception(String.Format("Unknown object type id {0}", type));
				}

				// Only objects loaded here are put into renderers and animations; this class adds
				// objects created any other way to neither list.
				if (go.rendererId != -1) renderers.Add(go);
				if (go.animation != null) animations.Add(go);
			}
			
			// load MonoBehaviours
			
			Game.LoadingSceneUpdate(++loadCount);
			
			loadSize = br.ReadInt32();
			// prev appears only in the unknown-type message. It names the last behaviour read
			// successfully, or ScreenCollider when the very first record is unknown.
			PSSMonoBehaviourType prev = PSSMonoBehaviourType.ScreenCollider;

			for (i = 0; i < loadSize; i++)
			{
				MonoBehaviour mono = null;

				PSSMonoBehaviourType type = (PSSMonoBehaviourType)br.ReadInt32();
				
				switch(type)
				{
				case PSSMonoBehaviourType.ScoreEmitter:
					mono = new ScoreEmitter(br);
					break;
					
				case PSSMonoBehaviourType.ScreenCollider:
					mono = new ScreenCollider(br);
					break;
					
				case PSSMonoBehaviourType.AdjustPlacement:
					mono = new AdjustPlacement(br);
					break;
					
				case PSSMonoBehaviourType.Button:
					mono = new Button(br);
					break;
					
				case PSSMonoBehaviourType.CreditsPopup:
					mono = new CreditsPopup(br);
					break;

				case PSSMonoBehaviourType.MainButtons:
					mono = new MainButtons(br);
					break;

				case PSSMonoBehaviourType.TraderMenu:
					mono = new TraderMenu(br);
					break;
					
				case PSSMonoBehaviourType.Map:
					mono = new Map(br);
					break;
					
				case PSSMonoBehaviourType.TraderGame:
					mono = new TraderGame(br);
					break;

				case PSSMonoBehaviourType.Town:
					mono = new Town(br);
					break;

				case PSSMonoBehaviourType.Tilebar:
					mono = new Tilebar(br);
					break;

				case PSSMonoBehaviourType.Tavern:
					mono = new Tavern(br);
					break;

				case PSSMonoBehaviourType.Cantor:
					mono = new Cantor(br);
					break;

				case PSSMonoBehaviourType.Market:
					mono = new Market(br);
					break;

				case PSSMonoBehaviourType.Calculator:
					mono = new Calculator(br);
					break;

				case PSSMonoBehaviourType.SellDiamonds:
					mono = new SellDiamondsPopup(br);
					break;

				case PSSMonoBehaviourType.BuyCartPopup:
					mono = new BuyCartPopup(br);
					break;

				case PSSMonoBehaviourType.SellCartPopup:
					mono = new SellCartPopup(br);
					break;

				case PSSMonoBehaviourType.FireManPopup:
					mono = new FireManPopup(br);
					break;

				case PSSMonoBehaviourType.HireManPopup:
					mono = new HireManPopup(br);
					break;

				case PSSMonoBehaviourType.BuyBeerPopup:
					mono = new BuyBeerPopup(br);
					break;

				case PSSMonoBehaviourType.BeerBoughtPopup:
					mono = new BeerBoughtPopup(br);
					break;

				case PSSMonoBehaviourType.QuestLogPopup:
					mono = new QuestLogPopup(br);
					break;

				case PSSMonoBehaviourType.QuestPopup:
					mono = new QuestPopup(br);
					break;

				case PSSMonoBehaviourType.SaveGamePopup:
					mono = new SaveGamePopup(br);
					break;

				case PSSMonoBehaviourType.TileAchievementPopup:
					mono = new TitleAchievementPopup(br);
					break;

				case PSSMonoBehaviourType.TravelPopup:
					mono = new TravelPopup(br);
					break;

				case PSSMonoBehaviourType.LevelOptions:
					mono = new LevelOptions(br);
					break;

				case PSSMonoBehaviourType.SearchPopup:
					mono = new SearchPopup(br);
					break;
			
				case PSSMonoBehaviourType.SellBuyGoodsPopup:
					mono = new SellBuyGoodsPopup(br);
					break;

				case PSSMonoBehaviourType.TraderSlideShow:
					mono = new TraderSlideShow(br);
					break;

				case PSSMonoBehaviourType.LoadGamePopup:
					mono = new LoadGamePopup(br);
					break;

				case PSSMonoBehaviourType.LanguagePopup:
					mono = new LanguageSelectPopup(br);
					break;

				case PSSMonoBehaviourType.NewGamePopup:
					mono = new NewGamePopup(br);
					break;

				case PSSMonoBehaviourType.NoGoodsPopup:
					mono = new NoGoodsPopup(br);
					break;

				case PSSMonoBehaviourType.TutorialPopup:
					mono = new TutorialPopup(br);
					break;

				case PSSMonoBehaviourType.HelpPopup:
					mono = new HelpPopup(br);
					break;

				case PSSMonoBehaviourType.StatsPopup:
					mono = new StatsPopup(br);
					break;
					
				default:
					// An unknown behaviour type stops the load, since its data cannot be skipped and
					// the records after it would be read from the wrong position.
					throw new Exception("UNKNOWN: " + (int)type + " prev " + prev);
					break;
				}

				prev = type;
			}
			
			br.Close();

			// After the file is closed, behaviours are woken first, then cameras are sorted by
			// depth before each renderable object is offered to them, so camera lists are filled
			// in draw order.
			Game.LoadingSceneUpdate(++loadCount);
			AwakeMonoBehs();
			
			Game.LoadingSceneUpdate(++loadCount);
			SortCameras();
			Game.LoadingSceneUpdate(++loadCount);
			FetchCameraGameObjects();
		}

		/// <summary>
		/// Visits every registered object, not only those loaded by this call, and wakes those that
		/// are MonoBehaviours in the dictionary's enumeration order.
		/// </summary>
		private void AwakeMonoBehs()
		{

			foreach (KeyValuePair<int, BaseObject> kv in objects) {
				if (kv.Value is MonoBehaviour) {
					(kv.Value as MonoBehaviour).AwakeFromLoad();
				}
			}
		}

		// sort cameras depending on their depth

		public void SortCameras()
		{
			// Sorts by ascending depth, so a camera with depth 0 renders before one with depth 1,
			// and Render clears only for the first active camera.
			cameras.Sort(delegate(Camera c1, Camera c2) {
				return c1.depth.CompareTo(c2.depth);
			});
		}

		// fetch cameras objects, for each camera
		// *** they are filtered further by rendering (frustrum culling & camera mask)
		// cameras must be sorted after

		private void FetchCameraGameObjects()
		{
			for (int i = 0; i < gameObjects.Count; i++)
			{
				FetchCameraGameObjectsNow(gameObjects[i]);
			}
		}

		/// <summary>
		/// Offers every object in the tree to every camera whenever IsRenderable holds. Children
		/// are visited whether or not the parent was renderable, and each camera's
		/// TryAddRenderableGameObject decides whether to keep the object.
		/// </summary>
		private void FetchCameraGameObjectsNow(GameObject gameObject)
		{
			int i = 0;
			for (; i < cameras.Count; i++) {
				if (gameObject.IsRenderable) cameras[i].TryAddRenderableGameObject(gameObject);
			}
			i = 0;
			for (; i < gameObject.children.Count; i++) {
				FetchCameraGameObjectsNow(gameObject.children[i]);
			}
		}

		/// <summary>
		/// Animation targets are bound for all animated objects before any Start method runs.
		/// </summary>
		public void Start()
		{
			int i = 0;
			for (; i < animations.Count; i++) {
				AttachAnimationNow(animations[i]);
			}
			i = 0;
			for (; i < gameObjects.Count; i++)
			{
				StartNow(gameObjects[i]);
			}
		}

		private void AttachAnimationNow(GameObject go)
		{
			if (go.animation != null) go.animation.SetTargets();
			for (int i = 0; i < go.children.Count; i++) AttachAnimationNow(go.children[i]);
		}

		private void StartNow(GameObject go)
		{
			// Inactive objects are not started and keep _startFired false, but their children are
			// still visited and may start.
			if (go.active) {
				go._startFired = true;
				go.Start();
			}

			for (int i = 0; i < go.children.Count; i++) StartNow(go.children[i]);
		}

		public void OnLeaveGameObject()
		{
			for (int i = 0; i < gameObjects.Count; i++)
			{
				OnLeaveGameObjectNow(gameObjects[i]);
			}
		}

		private void OnLeaveGameObjectNow(GameObject go)
		{
			go.OnLeave();

			for (int i = 0; i < go.children.Count; i++) OnLeaveGameObjectNow(go.children[i]);
		}

		/// <summary>
		/// This identity matrix is passed by reference as the parent transform for each root in
		/// UpdateMatrixes.
		/// </summary>
		_Matrix4 _mat = _Matrix4.Identity;

		public void UpdateMatrixes()
		{
			
			for (int i = 0; i < gameObjects.Count; i++)
			{
				gameObjects[i].UpdateMatrix(ref _mat);
			}
		}

		/// <summary>
		/// Each frame runs in this order: playing animations advance, then touches become button
		/// focus and clicks, then due invokes run.
		/// </summary>
		public void Update()
		{
			for (int i = 0; i < animations.Count; i++)
			{
				if (animations[i].IsPlayingAnimation) {
					animations[i].animation.Update();
				}
			}

			UpdateButtons();
			UpdateInvokes();
		}

		/// <summary>
		/// Holds a scheduled callback. Its time field holds the absolute Time.time at which the
		/// callback becomes due, not the delay.
		/// </summary>
		internal class InvokeData
		{
			public InvokeDelegate	method;
			public float					time;
			public object			param;

			internal InvokeData(InvokeDelegate method, object param, float time)
			{
				this.method		= method;
				this.param		= param;
				this.time		= time;
			}

			internal void Invoke()
			{
				method(param);
			}
		}

		/// <summary>
		/// Tracks each finger's state: Push while the finger holds focus on a button, Moving once
		/// that focus was taken away, and None after a click.
		/// </summary>
		internal enum ButtonInfoState
		{
			None 						= 0,
			Push						,
			Moving					
		}

		internal class ButtonInfo
		{
			public Button			focus;
			public int				fingerId;
			public ButtonInfoState	state;
			public _Vector2			startPos;

			internal ButtonInfo(int fingerId)
			{
				focus					= null;
				this.fingerId			= fingerId;
				state					= ButtonInfoState.None;
			}

			internal void FocusOn(Button button, ref _Vector2 pos)
			{
				startPos				= pos;
				focus 					= button;
				state 					= ButtonInfoState.Push;
				focus.OnFocusOn();
			}

			/// <summary>
			/// Dereferences focus, so the callers in this class call it only when focus is set.
			/// </summary>
			internal void FocusOff()
			{
				focus.OnFocusOff();
				state					= ButtonInfoState.Moving;
				focus					= null;
			}

			/// <summary>
			/// The button gets OnFocusOff before Click, so its focus-off handling runs before its
			/// click handler.
			/// </summary>
			internal void Click()
			{
				focus.OnFocusOff();
				focus.Click();
				state					= ButtonInfoState.None;
				focus 					= null;
			}
		}

		/// <summary>
		/// Holds one ButtonInfo per touch ID, from Down until Up or Canceled. A Down that hits no
		/// button creates no entry.
		/// </summary>
		private Dictionary<int, ButtonInfo> buttonsInfo = new Dictionary<int, ButtonInfo>();
		public bool backgroundMoving = false;
		/// <summary>
		/// Compared with the squared distance, so 0.02 allows a drag of about 0.141 before focus is
		/// dropped. The check applies only while backgroundMoving is true.
		/// </summary>
		public float MIN_DRAG = 0.02f;


		public bool AnyButtonFocused()
		{
			foreach(KeyValuePair<int, ButtonInfo> kv in buttonsInfo) {
				if(kv.Value.focus !=null) return true;
			}
			return false;
		}

		/// <summary>
		/// Sorts descending by M43 of each button's world matrix. On a touch Down, the button with
		/// the larger M43 is hit-tested first and wins where buttons overlap.
		/// </summary>
		public void SortButtons()
		{
			buttons.Sort( delegate(Button x, Button y) {
				return y.gameObject.matrix.M43.CompareTo( x.gameObject.matrix.M43);
			});
		}

		/// <summary>
		/// Turns this frame's touches into focus changes and clicks. On Down, an untracked finger
		/// takes the first enabled button it hits; if another finger already holds that button, the
		/// new finger is tracked without focus, otherwise it takes focus and every other finger
		/// loses its focus. On Move, focus is dropped when the finger leaves the button or drags
		/// too far. On Up or Canceled, a still-focused, enabled button under the finger is clicked,
		/// and the finger's entry is removed.
		/// </summary>
		private void UpdateButtons()
		{
			_Vector2 touchWorldPos = _Vector2.Zero;

			// go through touches

			for (int c = 0; c < Game.touchData.Count; c++) 
			{
				if (Game.touchData[c].Skip)
					continue;

				touchWorldPos.X = Game.touchData[c].X;
				touchWorldPos.Y = Game.touchData[c].Y;

				ButtonInfo buttonInfo = null;

				switch(Game.touchData[c].Status) {
				case Sce.PlayStation.Core.Input.TouchStatus.Down:
		
					// new touch

					if (!buttonsInfo.TryGetValue(Game.touchData[c].ID, out buttonInfo)) 
					{

						// test buttons

						for (int i = 0; i < buttons.Count; i++) {

							// Disabled buttons are skipped before hit-testing, and the break below
							// means at most one button counts as hit for each new touch.
							if (!buttons[i].IsButtonEnabled || !buttons[i].HitTest(ref touchWorldPos))
								continue;

							// test if touch pos leaves inside buttons focus before

							bool anyButtonsFocus = false;

							foreach(KeyValuePair<int, ButtonInfo> kv in buttonsInfo) {
								if (kv.Value.focus == buttons[i]) { 
									anyButtonsFocus = true;
									break;
								}
							}

							// on new touch

							buttonInfo			= new ButtonInfo(Game.touchData[c].ID);
							buttonsInfo.Add(buttonInfo.fingerId, buttonInfo);

							if (!anyButtonsFocus) 
							{
							
								buttonInfo.FocusOn(buttons[i], ref touchWorldPos);

								foreach(KeyValuePair<int, ButtonInfo> kv in buttonsInfo) {

									if(buttonInfo.fingerId == kv.Key) {
										continue;
									}

									if (kv.Value.focus != null) kv.Value.FocusOff();
								}
							}

							// focus on only one button

							break;
						}
					}

					break;

				case Sce.PlayStation.Core.Input.TouchStatus.Move:
						
					// try get button data
						
					if (buttonsInfo.TryGetValue(Game.touchData[c].ID, out buttonInfo)) {
							
						// Once dropped, focus does not come back if the finger returns onto the
						// button, so that finger cannot click until it lifts and touches again.
						if (buttonInfo.focus != null && 
						    (!buttonInfo.focus.HitTest(ref touchWorldPos) 
						 ||  (backgroundMoving && _Vector2.DistanceSquared(touchWorldPos, buttonInfo.startPos) > MIN_DRAG))	) 
						{
							buttonInfo.FocusOff();
						}
					}
						
					break;
						
				case Sce.PlayStation.Core.Input.TouchStatus.Up:
				case Sce.PlayStation.Core.Input.TouchStatus.Canceled:

					// try get button data

					if (buttonsInfo.TryGetValue(Game.touchData[c].ID, out buttonInfo)) {

						if (buttonInfo.focus != null) {
							// Canceled is handled like Up, so a cancelled touch that still lies on
							// the button clicks it.
							if (buttonInfo.focus.IsButtonEnabled && buttonInfo.focus.HitTest(ref touchWorldPos)) {
								buttonInfo.Click();
							} else {
								buttonInfo.FocusOff();
							}
						}

						buttonsInfo.Remove(Game.touchData[c].ID);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Adds or replaces the rectangle for the layer. The change takes effect at the next
		/// UseLayerClip call that switches to this layer.
		/// </summary>
		public void SetLayerClip(int layer, Sce.PlayStation.Core.Imaging.ImageRect rc)
		{
			if(perLayerClip.ContainsKey(layer))
				perLayerClip[layer] = rc;
			else
				perLayerClip.Add(layer, rc);
		}

		public void ClearLayerClip(int layer)
		{
			perLayerClip.Remove(layer);
		}

		/// <summary>
		/// Asking again for the current layer returns at once. Switching to a layer with a
		/// rectangle enables scissoring with that rectangle. Switching to a layer without one
		/// restores the global state only if the previous layer had a rectangle: Game.ScissosrsRect
		/// when Game.NeedScissors holds, otherwise scissoring off. For example, going from clipped
		/// layer 2 to unclipped layer 5 restores the global state, while going from 5 to an
		/// unclipped 7 changes nothing.
		/// </summary>
		public void UseLayerClip(int layer)
		{
			if (layer == currentLayerClip) {
				return;
			}
			bool current = perLayerClip.ContainsKey(currentLayerClip);
			currentLayerClip = layer;
			
			if(perLayerClip.ContainsKey(layer))
			{
				graphics.Enable(_EnableMode.ScissorTest);
				graphics.SetScissor(perLayerClip[layer]);
			}
			else if(current)
			{
				if(Game.NeedScissors)
				{
					graphics.Enable(_EnableMode.ScissorTest);
					graphics.SetScissor(Game.ScissosrsRect);
				}
				else
				{
					graphics.Disable(_EnableMode.ScissorTest);
				}
			}
		}

		// GameObject update

		private void UpdateNow(GameObject go)
		{
			// Update runs only on objects that are both enabled and active, but children are
			// always visited, so an enabled child under a disabled parent still updates.
			if (go.enabled && go.active) go.Update();
			for(int i=0;i<go.children.Count;i++) UpdateNow(go.children[i]);
		}

		// GameObject Internal Update

		private void InternalUpdateNow(GameObject go)
		{
			if (go.enabled && go.active) go.InternalUpdate();
			for(int i=0;i<go.children.Count;i++) InternalUpdateNow(go.children[i]);
		}

		// GameObject late composition update

		private void LateUpdateNow(GameObject go)
		{
			if (go.enabled && go.active) go.LateUpdate();
			for(int i=0;i<go.children.Count;i++) LateUpdateNow(go.children[i]);
		}

		// GameObject rendering

		public void Render()
		{
			// update local to world matrix for each game object

			UpdateMatrixes();

			// Clearing this makes the first UseMaterial call of the frame apply its material
			// instead of comparing against the previous frame's last one.
			lastMaterial				= null;


			currentLayerClip = -666;
			
			graphics.SetDepthFunc(Camera.overlayDepthFunc);
			// Alpha is left out of the colour mask, so drawing leaves the target's alpha channel
			// unchanged.
			graphics.SetColorMask(_ColorMask.R | _ColorMask.G | _ColorMask.B);
			
			// Only the first active camera clears colour and depth. clearMask becomes 0 after it,
			// so later cameras draw over its result.
			_ClearMask clearMask = _ClearMask.Color | _ClearMask.Depth;

			for (int i = 0; i < cameras.Count; i++) {
				if(cameras[i].active) {
					currentCamera = cameras[i];

					cameras[i].OnCameraRender(clearMask);
					clearMask = 0;
				}
			}
		}

		// helper method to find an GameObject child by concatenated names separated by /

		public GameObject FindByName(GameObject parent, string name)
		{
			// A null or empty name returns parent itself. Otherwise the name is split on '/',
			// dropping empty parts, and each part must match a direct child. For example,
			// "hud//score" walks from parent to hud to score, using the first child with each
			// name, and any missing step returns null.
			if (String.IsNullOrEmpty(name)) return parent;
			else {
				string[] toks		= name.Split(GAMEOBJNAME_SPLITS, StringSplitOptions.RemoveEmptyEntries);
				int i				= 0;
				GameObject curr		= parent;

				while (i < toks.Length) 
				{
					bool found		= false;

					for (int j = 0; j < curr.children.Count; j++) {
						if (curr.children[j].name.Equals(toks[i])) {
							found	= true;
							curr	= curr.children[j];
							i++;
							break;
						}
					}

					if (!found) return null;
				}

				return curr;
			}
		}

		public void UseMaterial (Material mat)
		{
			// Repeated calls with the same material do nothing. Otherwise Use receives the
			// previously applied material, which is null at the start of a frame.
			if (mat == lastMaterial) return;

			mat.Use(lastMaterial);

			lastMaterial = mat;
		}

		/// <summary>
		/// In the code shown, FetchCameraGameObjects runs only in LoadScene, so this and
		/// TryAddGameObjectToCamera are how an object's camera membership changes after loading.
		/// </summary>
		public void TryRemoveGameObjectFromCamera(GameObject go)
		{
			for (int j = 0; j < cameras.Count; j++) {
				cameras[j].TryRemoveRenderableGameObject(go);
			}

		}

		public void TryAddGameObjectToCamera(GameObject go)
		{
			for (int j = 0; j < cameras.Count; j++) {
				cameras[j].TryAddRenderableGameObject(go);
			}
		}

		public void Invoke(InvokeDelegate method, float time)
		{
			Invoke(method, null, time);
		}

		public void Invoke(InvokeDelegate method, object param, float time)
		{
			// time is a delay in the same units as Time.time, and the entry stores the absolute
			// due time.
			invokes.Add(new InvokeData(method, param, Time.time + time));
		}

		/// <summary>
		/// Removes every pending entry whose delegate equals method, stepping the index back after
		/// each removal so the next entry is not skipped.
		/// </summary>
		public void CancelInvoke(InvokeDelegate method)
		{
			for (int i = 0; i < invokes.Count; i++) {
				if (invokes[i].method == method) {
					invokes.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Each due entry is removed before it runs, so a callback can schedule or cancel invokes.
		/// A new entry that is already due is appended and reached later in this same pass.
		/// </summary>
		public void UpdateInvokes()
		{
			for (int i = 0; i < invokes.Count; i++) {
				if (invokes[i].time <= Time.time) {
					InvokeData data = invokes[i];
					invokes.RemoveAt(i);
					i--;
					data.Invoke();
				}
			}
		}

		public void DumpSceneObjects()
		{
			string indent = "";
			for (int i = 0; i < gameObjects.Count; i++) {
				DumpGameObject(indent, gameObjects[i]);
			}
		}

		public void DumpGameObject(string indent, GameObject go)
		{
			go.Dump(indent);
			if (go.children.Count == 0) return;
			// Each nesting level adds one tab in front of the child's dump.
			indent		+= "\t";
			for (int i = 0; i < go.children.Count; i++){
				DumpGameObject(indent, go.children[i]);
			}
			indent		= indent.Remove(indent.Length - 1, 1);
		}

		public void DumpAllObjects()
		{
			foreach (KeyValuePair<int, BaseObject> kv in objects) {
				kv.Value.Dump();
			}
		}

		public void ResourceMemoryInfo()
		{
			Console.WriteLine("------------- Memory usage -----------" );
			// GetTotalMemory(false) returns bytes without forcing a collection, and dividing by
			// 1048576 gives megabytes.
			Console.WriteLine(string.Format("Memory: {0} mb", GC.GetTotalMemory(false) / 1048576.0f));
			Console.Write("------------------------------------");
		}
	}
}
