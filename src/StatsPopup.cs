/*
 * Popup that fills eight texts from Game.GameStats: cash, day, quests as "finished/total" (3 of 10
 * shows "3/10"), maps, people, carts, diamonds and points. The constructor resolves the text
 * objects from an id array and the OK button from one id. Initialize must run before the OK button
 * is pressed, since Button_OK uses the stored slideshow. The popup shows whatever GameStats held
 * at the last GameStatistics.Update.
 */
using Sce.PlayStation.Core;

namespace VelroNor {
	public class StatsPopup : MonoBehaviour {

		protected SpriteText[] texts;
		protected Button btnOK;
		protected TraderSlideShow slideShow;

		public StatsPopup (PSSBinaryReader reader) : base(reader)
		{
			int[] ints = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<SpriteText>(ref texts, ref ints);
			btnOK = ObjectManager.Instance.GetObject<Button>(reader.ReadInt32());
		}

		public void Initialize(TraderSlideShow slideShow)
		{
			this.slideShow = slideShow;
			texts[0].Text = Game.GameStats.Cash.ToString();
			texts[1].Text = Game.GameStats.Day.ToString();
			texts[2].Text = string.Format("{0}/{1}", Game.GameStats.FinishedQuests, Game.GameStats.TotalQuests);
			texts[3].Text = Game.GameStats.Maps.ToString();
			texts[4].Text = Game.GameStats.People.ToString();
			texts[5].Text = Game.GameStats.Carts.ToString();
			texts[6].Text = Game.GameStats.AmountOfDiamonds.ToString();
			texts[7].Text = Game.GameStats.Points.ToString();
		}

		public void Show()
		{
			SetVisible(true);
		}

		public void Hide()
		{
			SetVisible(false);
		}
		
		/// <summary>
		/// Toggles the button's object along with the popup's own.
		/// </summary>
		public void SetVisible(bool visible)
		{
			gameObject.SetActiveRecursively(visible);
			btnOK.gameObject.SetActiveRecursively(visible);
		}

		public void Button_OK(Button source)
		{
			slideShow.NextScene();
		}		
	}
}
