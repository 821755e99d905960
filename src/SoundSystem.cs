/*
 * Plays sound effects and shuffled background music, using a background worker thread. Effects
 * below STATIC_SFX_COUNT are loaded at Create and played directly on the caller's thread. Higher
 * indices are discardable: their play and stop requests are queued as commands that the worker
 * runs, loading them on demand and disposing them afterwards. The worker wakes about every 30 ms,
 * frees finished one-shot effects, drains the queue, then steps a music state machine that picks a
 * random new track, fades it in over two seconds, and picks another when it ends. Callers and the
 * worker synchronize on the players array. Create must run before Instance is used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;

namespace VelroNor {
public class SoundSystem
{
	private const string MUSIC_PATH = "/Application/music/{0}.mp3";
	private const string SFX_PATH = "/Application/sfx/{0}.wav";
	private const int STATIC_SFX_COUNT = 8;

	public static SoundSystem Instance { get {
		return instance;
	}}

	public static SoundSystem Create()
	{
		instance = new SoundSystem();
		instance.Start();

		return instance;
	}

	private interface ISoundCommand
	{
		void Execute();
	}

	private class PlaySfxCommand : ISoundCommand
	{
		public SFX sfx;
		public bool loop;

		public PlaySfxCommand(SFX sfx) : this(sfx, false) { }
		public PlaySfxCommand(SFX sfx, bool loop)
		{
			this.sfx = sfx;
			this.loop = loop;
		}

		#region ISoundCommand implementation

		public void Execute()
		{
			SoundSystem.Instance.PlayDiscardableSfx(sfx, loop);
		}

		#endregion
	}

	private class StopSfxCommand : ISoundCommand
	{
		public SFX sfx;
		public StopSfxCommand(SFX sfx)
		{
			this.sfx = sfx;
		}

		#region ISoundCommand implementation

		public void Execute()
		{
			SoundSystem.Instance.StopDiscardableSfx(sfx);
		}
		#endregion
	}

	private SoundSystem()
	{
		cmdQueue = new Queue<ISoundCommand>();
		random = new Random();
		stopwatch = new Stopwatch();
		stopwatch.Start();
		enabled = PlayerPrefs.IsFlagEnabled(PlayerPrefsFlags.AudioEnabled);
		state = MusicState.None;
	}

	private void Start()
	{
		//Init
		players = new SoundPlayer[sfxNames.Length];
		sounds = new Sound[sfxNames.Length];

		for (int i = 0; i < STATIC_SFX_COUNT; ++i)
		{
			players[i] = LoadSfx(sfxNames[i]).CreatePlayer();
		}

		thread = new Thread(CommmandDispatch);
		thread.IsBackground = true;
		thread.Start();
	}

	private int RandomRange(int min, int max)
	{
		return min + random.Next() % (max - min);
	}

	/// <summary>
	/// Seconds elapsed since construction, computed from stopwatch ticks.
	/// </summary>
	private float CurrentTime { get { return (float)stopwatch.ElapsedTicks / (float)Stopwatch.Frequency; } }

	public void PlaySfx(SFX sfx)
	{
		PlaySfx(sfx, false);
	}

	/// <summary>
	/// Discardable effects start when the worker next drains the queue, roughly within 30 ms.
	/// </summary>
	public void PlaySfx(SFX sfx, bool loop)
	{
		if (sfx == SFX.None)
			return;

		// players and the preloaded effects are created by Create, before the worker starts.
		lock (players)
		{
			if ((int)sfx >= STATIC_SFX_COUNT) //is discardable
			{
				cmdQueue.Enqueue(new PlaySfxCommand(sfx, loop));
			}
			else //static play
			{
				players[(int)sfx].Loop = loop;
				players[(int)sfx].Volume = getVolume();
				players[(int)sfx].Play();
			}
		}
	}

	/// <summary>
	/// Disabling keeps sounds playing at volume 0. Players that are already loaded and the music
	/// change now; effects loaded later take the volume when they are played.
	/// </summary>
	public void SetAudioEnabled(bool state)
	{
		lock(players)
		{
			enabled = state;
			float vol = getVolume();

			for(int i=0; i<players.Length; ++i)
				if(players[i]!=null)
					players[i].Volume = vol;
			
			if(bgmPlayer!=null)
				bgmPlayer.Volume = getVolume();
		}
	}

	public float getVolume()
	{
		return enabled?0.9f:0.0f;
	}

	/// <summary>
	/// If a discardable effect's play is still queued, its player is null and nothing happens here,
	/// so the queued play still runs.
	/// </summary>
	public void StopSfx(SFX sfx)
	{
		if (sfx == SFX.None)
			return;

		lock (players)
		{
			if (players[(int)sfx] != null)
			{
				players[(int)sfx].Stop();
				if ((int)sfx >= STATIC_SFX_COUNT) //discardable
				{
					cmdQueue.Enqueue(new StopSfxCommand(sfx));
				}
			}
		}
	}

	int discardableSFXPlaying = 0;

	/// <summary>
	/// The effect is loaded only when it has no player. discardableSFXPlaying counts loaded
	/// effects, and the worker skips its cleanup scan while the count is 0.
	/// </summary>
	protected void PlayDiscardableSfx(SFX sfx, bool loop)
	{
		lock (players)
		{
			if (players[(int)sfx] == null)
			{
				sounds[(int)sfx] = LoadSfx(sfxNames[(int)sfx]);
				players[(int)sfx] = sounds[(int)sfx].CreatePlayer();
				discardableSFXPlaying++;
			}
			players[(int)sfx].Loop = loop;
			players[(int)sfx].Volume = getVolume();
			players[(int)sfx].Play();
		}
	}

	protected void StopDiscardableSfx(SFX sfx)
	{
		lock (players)
		{
			if (players[(int)sfx] != null)
			{
				players[(int)sfx].Dispose();
				players[(int)sfx] = null;
				sounds[(int)sfx].Dispose();
				sounds[(int)sfx] = null;

				discardableSFXPlaying--;

				GC.Collect();
			}
		}
	}

	private Sound LoadSfx(string name)
	{
		string path = string.Format(SFX_PATH, name);
		return new Sound(path);
	}

	public BgmPlayer MusicPlayer { get { return bgmPlayer; } }

	private void CommmandDispatch()
	{
		int currentMusic = -1;

		while (true)
		{
			Thread.Sleep(30);
			time = CurrentTime;

			// Looping effects are never freed here, only through StopSfx. StopDiscardableSfx takes
			// the same lock again, which a C# lock allows on the same thread.
			if (discardableSFXPlaying > 0)
			{
				lock (players)
				{
					for (int i=STATIC_SFX_COUNT; i<players.Length; ++i)
					{
						if (players[i] != null && !players[i].Loop && players[i].Status == SoundStatus.Stopped)
						{
							StopDiscardableSfx((SFX)i);
						}
					}
				}
			}

			// The queue is filled from other threads under the players lock and drained here
			// under it too.
			lock (players)
			while (cmdQueue.Count > 0)
			{
				ISoundCommand cmd = cmdQueue.Dequeue();
				cmd.Execute();
			}

			switch (state)
			{
				case MusicState.None:
					lock (players)
					if (bgmPlayer != null)
					{
						bgmPlayer.Stop();
						bgmPlayer.Dispose();
						bgmPlayer = null;
						bgm.Dispose();
					}

					// Picks a track from 1 to 4 that differs from the last one; after track 3, it
					// picks 1, 2 or 4.
					int rnd = 1;

					do
						rnd = RandomRange(1, 5);
					while(rnd == currentMusic);

					currentMusic = rnd;

					bgm = new Bgm(string.Format(MUSIC_PATH, currentMusic));
					bgmPlayer = bgm.CreatePlayer();
					bgmPlayer.Volume = 0.0f;
					bgmPlayer.Play();


					startTime = CurrentTime;
					state = MusicState.FadeIn;
					break;
				case MusicState.FadeIn:
					// t reaches 1 two seconds after the track started; the volume then goes to
					// full and the state moves to Playing.
					float t = (time - startTime) * 0.5f;

					if (t > 1.0f)
					{
						t = 1.0f;
						bgmPlayer.Volume = getVolume();
						state = MusicState.Playing;
					}
					else
					{
						float normalized = Helpers.InverseLerp(startTime, startTime + 1.0f, startTime + t);
						bgmPlayer.Volume = FMath.Lerp(0.0f, getVolume(), normalized);
					}

					break;
				case MusicState.Playing:
					// A track that ends on its own is released, and the state returns to None,
					// which starts the next track on the next pass.
					lock (players)
					if (bgmPlayer.Status == BgmStatus.Stopped)
					{
						bgmPlayer.Stop();
						bgmPlayer.Dispose();
						bgmPlayer = null;
						bgm.Dispose();
						state = MusicState.None;
					}
					break;
			}
		}
	}

	/// <summary>
	/// This array is indexed by the numeric SFX value, so its order must match SFX. The first eight
	/// names are the preloaded effects.
	/// </summary>
	protected string[] sfxNames = new string[]
		{
			"click", "map", "map1", "gold", "sakiewka", "scroll", "skrzyp_1", "skrzyp_2",
			"diament", "bazar", "karczma", "bandyci", "drzewo", "kraken", "mokradroga", "most", "niedzwiedz", "sztorm", "wiatr", "wyjazd"
		};

	protected SoundPlayer[] players;
	protected Sound[] sounds;

	protected BgmPlayer bgmPlayer = null;
	protected Bgm bgm;

	//music thread variables
	private static SoundSystem instance;
	private Thread thread;
	private Queue<ISoundCommand> cmdQueue;
	private Random random;
	private Stopwatch stopwatch;

	private enum MusicState
	{
		None,
		Loading,
		FadeIn,
		Playing,
		FadeOut,
	}

	private MusicState state;
	private float time, startTime;
	private bool enabled;
}

}
