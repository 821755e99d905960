/*
 * Runs a sequence of slides, then either shows a stats popup or changes scene. The constructor
 * reads the target scene, the skip flag, the shared text, the optional popup object and the slides
 * from the reader in a fixed order. Start hides every slide and shows the first, and each OK press
 * moves on one slide. After the last slide the stats popup is shown if one was set up; otherwise
 * NextScene switches to the game or main menu scene.
 */
namespace VelroNor
{
	/// <summary>
	/// Trader slide show.
	/// </summary>
	public class TraderSlideShow : MonoBehaviour
	{
		#region Variables
		protected TargetScene target;

		protected bool canSkip;

		// menu scene objects
		protected SpriteText text;

		protected SlideShowItem[] slides;

		protected int currentSlide;
		
		protected GameObject nextPopup;
		protected StatsPopup nextPopupBeh;
		#endregion
		
		public TraderSlideShow(PSSBinaryReader reader) : base(reader)
		{
			target = (TargetScene)reader.ReadInt32();
			canSkip = reader.ReadBoolean();

			text = (SpriteText)ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
			nextPopup = (GameObject)ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
			
			// The slide count comes before the slides, and each SlideShowItem reads its own
			// fields, so the stream order must match.
			int slidesNo = reader.ReadInt32();
			slides = new SlideShowItem[slidesNo];
			for (int i = 0; i < slidesNo; i++)
				slides[i] = new SlideShowItem(reader);
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}

		public void Start()
		{
			if (nextPopup != null)
			{
				nextPopupBeh = nextPopup.GetComponent<StatsPopup>();
				nextPopupBeh.Initialize(this);
				nextPopupBeh.Hide();
			}
			for (int i = 0; i < slides.Length; i++)
				slides[i].Hide();

			currentSlide = 0;
			// Needs at least one slide; with an empty array this index throws.
			slides[currentSlide].Show(text);
		}

		public void Update()
		{
		}

		public void OnLeave()
		{
		}

		#region Public methods
		public void Button_OK(Button source)
		{
			NextSlide(source);
		}

		public void NextSlide(Button source)
		{
			slides[currentSlide].Hide();
			if (++currentSlide < slides.Length)
			{
				slides[currentSlide].Show(text);
			}
			else
			{
				if (nextPopupBeh != null)
				{
					// Text and the pressed button are hidden so only the popup remains on screen.
					text.SetActiveRecursively(false);

					source.gameObject.SetActiveRecursively(false);
				
					nextPopupBeh.Show();
				}
				else
				{	
					NextScene();
				}
			}
		}
		
		public void NextScene()
		{
			// Any target other than Game or Menu leaves the scene unchanged.
			switch (target)
			{
                case TargetScene.Game:
                    Game.ChangeScene(GameScene.SCENE_GAME);
                    break;
                case TargetScene.Menu:
                    Game.ChangeScene(MenuScene.SCENE_MAINMENU);
                    break;
			}
		}
		#endregion
	}
}
