/*
 * One slide of the slide show: a button and a picture shown or hidden together, plus a localized
 * message written to a shared text when the slide is shown.
 */
using Sce.PlayStation.Core;

namespace VelroNor
{
	/// <summary>
	/// A single slide for trader slide show.
	/// </summary>
	public class SlideShowItem
	{
		public GameObject pic;

		public string msg;

		public Button button;

		public SlideShowItem(PSSBinaryReader reader)
		{
			button = ObjectManager.Instance.GetObject<Button>(reader.ReadInt32());
			pic = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
			string str = reader.ReadString();
			// Only the "INT_3" entry is used as a format string, filled with the win cash amount
			// when the slide is read.
			if (str.Equals("INT_3"))
				msg = string.Format(Localization.current[str], Trader.TraderManager.Instance.GetWinCashAmount());
			else
			{
				msg = Localization.current[str];
			}
		}

		public void Show(SpriteText text)
		{
			SetVisible(true, text);
		}

		public void Hide()
		{
			// Hide passes null because the text is touched only when state is true.
			SetVisible(false, null);
		}

		public void SetVisible(bool state, SpriteText text)
		{
			button.gameObject.SetActiveRecursively(state);
			pic.SetActiveRecursively(state);

			// is visible, set text
			if (state)
			{
				text.Text = msg;
			}
		}
	}
}
