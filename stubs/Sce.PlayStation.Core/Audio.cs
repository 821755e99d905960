// Stand-in for the handheld SDK's Sce.PlayStation.Core.Audio: there is no sound device, so no file
// is opened and nothing is heard. Players keep volume and loop; music reports Playing from
// Play/Resume until Stop, and an effect is always Stopped since it finishes at once.
namespace Sce.PlayStation.Core.Audio
{
	public class Bgm
	{
		public Bgm(string path)
		{
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer();
		}

		public void Dispose()
		{
		}
	}

	public class BgmPlayer
	{
		private BgmStatus status = BgmStatus.Stopped;

		internal BgmPlayer()
		{
		}

		public float Volume { get; set; }

		public BgmStatus Status { get { return status; } }

		public void Play()
		{
			status = BgmStatus.Playing;
		}

		// Status stays as it is.
		public void Pause()
		{
		}

		public void Resume()
		{
			status = BgmStatus.Playing;
		}

		public void Stop()
		{
			status = BgmStatus.Stopped;
		}

		public void Dispose()
		{
		}
	}

	public enum BgmStatus
	{
		Stopped,
		Playing,
	}

	public class Sound
	{
		public Sound(string path)
		{
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer();
		}

		public void Dispose()
		{
		}
	}

	public class SoundPlayer
	{
		internal SoundPlayer()
		{
		}

		public float Volume { get; set; }

		public bool Loop { get; set; }

		public SoundStatus Status { get { return SoundStatus.Stopped; } }

		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Dispose()
		{
		}
	}

	public enum SoundStatus
	{
		Stopped,
	}
}
