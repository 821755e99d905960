using Sce.PlayStation.Core.Graphics;
using VelroNor;

namespace Trader.Tests
{
	/// <summary>
	/// The parts of Game.Initialize the tests need: prefs, messages, the graphics context, time, the
	/// loading screen and the sound system, created once.
	/// </summary>
	public static class TestGame
	{
		public static void Start()
		{
			PlayerPrefs.Load();
			Game.localization = new Localization();
			if (Game.graphics != null)
				return;
			Game.graphics = new GraphicsContext(0, 0, PixelFormat.Rgba, PixelFormat.Depth16, MultiSampleMode.Msaa4x);
			Time.CreateTime();
			Game.loading = new Loading(Game.graphics);
			Game.loading.Initialize();
			SoundSystem.Create();
		}
	}
}
