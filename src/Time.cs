/*
 * Keeps a global game clock driven by a Stopwatch, which CreateTime must start before any other
 * member is used. Tick, called once per frame, measures real time since the previous tick, caps
 * and scales it into deltaTime, advances time, and refreshes the fps estimate every 30 frames.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using System.Diagnostics;

namespace VelroNor {
	public class Time {

		public const float MAX_DELTA_TIME = 0.1f;
		public static readonly int FPS_FRAMES_COUNT = 30;
		public static float time;
		public static float deltaTime;
		public static float realtimeSinceStartup;
		public static float fps;
		public static int frames;
		static float lastTime;
		static float fpsTime;
		static int lastFrames;
		public static Stopwatch stopwatch;
		public static float timeScale = 1.0f;

		public static void CreateTime () {
			stopwatch = new Stopwatch ();
			stopwatch.Start ();
			Reset ();
		}

		public static float Realtime {
			get {
				return stopwatch.ElapsedTicks / (float)Stopwatch.Frequency;
			}
		}

		public static void Reset () {
			lastTime = stopwatch.ElapsedTicks / (float)Stopwatch.Frequency;
			time = lastTime;
			frames = 0;
			lastFrames = 0;
			fpsTime = lastTime;
		}

		/// <summary>
		/// Unlike Reset, keeps the frame counters; moving lastTime to now makes the next Tick
		/// measure only from this call.
		/// </summary>
		public static void Restore () {
			lastTime = stopwatch.ElapsedTicks / (float)Stopwatch.Frequency;
			time = lastTime;
		}

		public static void Tick () {
			realtimeSinceStartup = stopwatch.ElapsedTicks / (float)Stopwatch.Frequency;
			deltaTime = realtimeSinceStartup - lastTime;
			// The cap is applied before scaling: a 0.25 s stall becomes 0.1, and with timeScale
			// 0.5 deltaTime ends as 0.05.
			if (deltaTime > MAX_DELTA_TIME) deltaTime = MAX_DELTA_TIME;
			deltaTime *= timeScale;
			time += deltaTime;
			lastTime = realtimeSinceStartup;
			frames++;
			if (frames == (lastFrames + FPS_FRAMES_COUNT)) {
				// Uses unscaled real time, so 30 frames over 0.5 s gives fps 60.
				fps = (frames - lastFrames) / (lastTime - fpsTime);
				lastFrames = frames;
				fpsTime = lastTime;
			}
		}

	}
}
