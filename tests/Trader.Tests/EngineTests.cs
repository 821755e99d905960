/*
 * Builds a small binary scene in memory order, loads it through ObjectManager and checks the
 * engine against it: object lookup, button touches, sprite frame changes, text layout, camera
 * projection and animation playback. WriteScene lays the records down in the order the loader
 * reads them, and LoadScene then drives ObjectManager through its set-up calls before any
 * assertion. Touch and the animation test advance the scene by putting touches in Game.touchData
 * and calling Update once per frame. Every test works on shared statics (Game,
 * ObjectManager.Instance, PlayerPrefs, Localization.current), so each one begins with
 * TestGame.Start or PlayerPrefs.Load rather than relying on earlier state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using VelroNor;
using Xunit;

namespace Trader.Tests
{
	/// <summary>
	/// The engine as a scene joins it: a scene file written here and loaded by ObjectManager.
	/// </summary>
	public class EngineTests
	{
		/// <summary>
		/// Counts calls to Button_X: one miss and then a Down and Up on the button must leave it at
		/// 1.
		/// </summary>
		public int clicks;

		/// <summary>
		/// The scene's button record names "X", and the click test expects this method to run when
		/// the button is pressed.
		/// </summary>
		public void Button_X(VelroNor.Button button)
		{
			clicks++;
		}

		/// <summary>
		/// Every record begins with its id and then its name; the ids are what GetObject looks up
		/// later, such as 20 for the sprite.
		/// </summary>
		static void Header(PSSBinaryWriter w, int id, string name)
		{
			w.Write(id);
			w.Write(name);
		}

		/// <summary>
		/// The transform gets id + 1 and the renderer id + 2, or -1 when there is no mesh. For the
		/// sprite (20, mesh 3) that gives 22, and the first test expects
		/// GetObject&lt;GameObject&gt;(22) to return the sprite itself.
		/// </summary>
		static void GameObjectRecord(PSSBinaryWriter w, GameObjectType type, int id, string name, Vector3 pos, int parent, int mesh, int material, int animation = -1)
		{
			w.Write((int)type);
			Header(w, id, name);
			w.Write(pos);
			w.Write(new Quaternion { W = 1 });
			w.Write(new Vector3(1, 1, 1));
			w.Write(0);			// layer
			w.Write(true);		// active
			w.Write(true);		// enabled
			w.Write(id + 1);	// transform id
			w.Write(mesh == -1 ? -1 : id + 2);	// renderer id
			w.Write(parent);
			w.Write(mesh);
			w.Write(material);
			w.Write(animation);
			w.Write(true);		// renderer enabled
		}

		/// <summary>
		/// Four floats in the order x, y, width, height.
		/// </summary>
		static void WriteRect(PSSBinaryWriter w, float x, float y, float width, float height)
		{
			w.Write(x); w.Write(y); w.Write(width); w.Write(height);
		}

		/// <summary>
		/// Sections follow the header in a fixed order, each led by its count: textures, shaders,
		/// materials, clips, animations, meshes, assets, game objects and behaviours.
		/// </summary>
		static void WriteScene(string path)
		{
			using (PSSBinaryWriter w = new PSSBinaryWriter(File.Create(path)))
			{
				w.Write("SCENE".ToCharArray());
				w.Write(1);
				w.Write(10);
				w.Write(0);		// textures
				w.Write(1);		// shaders
				Header(w, 1, "font shader");
				w.Write((int)ShaderType.Font); w.Write(100); w.Write(3000);
				w.Write(1);		// materials
				Header(w, 2, "material");
				w.Write(1); w.Write(3000); w.Write(new Vector4(1, 1, 1, 1)); w.Write(1); w.Write(8);	// no texture 8
				w.Write(1);		// clips
				Header(w, 6, "wave");
				w.Write(2f); w.Write(30f); w.Write((int)WrapMode.Loop);
				w.Write(3);		// curves: the caption's Y rises 2 in 2 s, its X has no data, a colour has no object
				// Two keys, at 0 s with value 0 and at 2 s with value 2, so sampling at 1 s is
				// expected to give 1 and sampling past 2 s to hold at 2.
				w.Write("caption"); w.Write((int)PSSAnimationCurveDataTarget.LocalPositionY); w.Write(1);
				w.Write((int)AnimationCurveType.Keyframes); w.Write(2);
				w.Write(0f); w.Write(0f); w.Write(0f); w.Write(1f);
				w.Write(2f); w.Write(2f); w.Write(1f); w.Write(0f);
				w.Write("caption"); w.Write((int)PSSAnimationCurveDataTarget.LocalPositionX); w.Write(0);
				w.Write("missing"); w.Write((int)PSSAnimationCurveDataTarget.ColorR); w.Write(1);
				w.Write((int)AnimationCurveType.Const); w.Write(0.5f);
				w.Write(1);		// events
				// A single clip event at 0.5 s named "Ping"; the animation test counts how often
				// it fires.
				w.Write(0.5f); w.Write("Ping"); w.Write(""); w.Write(0f); w.Write(0); w.Write(-1);
				w.Write(1);		// animations
				Header(w, 7, "animation");
				// Refers to clip 6 ("wave") twice, as a single id and as a one-item list.
				w.Write(false); w.Write(true); w.Write((int)WrapMode.Default); w.Write(6); w.Write(new int[] { 6 });
				w.Write(1);		// meshes
				Header(w, 3, "quad");
				w.Write((int)DrawMode.Triangles);
				// A 2x2 quad with corners at ±1, UVs from (0,0) to (1,1), and the two triangles
				// 0-1-2 and 2-1-3. The first test checks that these shared UVs stay unchanged.
				w.Write(new Vector3[] { new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(-1, -1, 0), new Vector3(1, -1, 0) });
				w.Write(new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) });
				w.Write((Vector2[])null);
				w.Write((Vector4[])null);
				w.Write((Vector3[])null);
				w.Write(new ushort[] { 0, 1, 2, 2, 1, 3 });
				w.Write(2);		// assets
				w.Write((int)AssetType.SpriteAsset);
				Header(w, 4, "atlas");
				w.Write(2);
				for (int f = 0; f < 2; f++)
				{
					w.Write("frame" + f);
					WriteRect(w, 0, 0, 0, 0);
					// Frame f covers u from f × 0.5 to f × 0.5 + 0.5 and v from 0 to 0.5, so
					// frame1 spans u 0.5..1.
					float u = f * 0.5f;
					w.Write(new Vector2[] { new Vector2(u, 0), new Vector2(u + 0.5f, 0), new Vector2(u, 0.5f), new Vector2(u + 0.5f, 0.5f) });
					w.Write(false); w.Write(false);
					WriteRect(w, 0, 0, 0, 0);
					w.Write(new Vector2(32, 32));
				}
				w.Write((int)AssetType.SpriteFont);
				Header(w, 5, "font");
				// Font asset 5: the glyphs 'O' and 'K', each with an advance of 10; any other
				// character has no glyph.
				w.Write(10f);
				w.Write(2);
				foreach (char c in "OK")
				{
					w.Write((int)c);
					WriteRect(w, 0, 0, 0.1f, 0.1f);
					WriteRect(w, 0, 0, 8, 10);
					w.Write(10f);
				}
				w.Write(3);		// game objects
				GameObjectRecord(w, GameObjectType.Camera, 10, "Main Camera", new Vector3(0, 0, 10), -1, -1, -1);
				w.Write(2f); w.Write(0.3f); w.Write(100f); w.Write(0f); w.Write((int)ClearMask.Color);
				w.Write(60f); w.Write(true); w.Write(-1); w.Write(new Vector4(0, 0, 0, 1));
				// The sprite uses mesh 3, material 2 and animation 7, then names atlas asset 4 and
				// frame 0.
				GameObjectRecord(w, GameObjectType.Sprite, 20, "button", Vector3.Zero, -1, 3, 2, 7);
				w.Write(4); w.Write(0);
				GameObjectRecord(w, GameObjectType.SpriteText, 30, "caption", Vector3.Zero, 20, -1, 2);
				// The caption draws text id "M_Ok" with font 5; the first test expects that id to
				// resolve to "OK".
				w.Write(5); w.Write("M_Ok"); w.Write(true);
				w.Write((int)Anchor_Pos.Middle_Center); w.Write((int)Alignment_Type.Center);
				w.Write(1.5f); w.Write(0.1f);
				w.Write(2);		// behaviours
				w.Write((int)PSSMonoBehaviourType.ScreenCollider);
				Header(w, 40, "collider");
				w.Write(20); w.Write(true);
				// The collider on object 20 spans -1..1 on both axes, the quad's own extent.
				w.Write(-1f); w.Write(-1f); w.Write(1f); w.Write(1f); w.Write((Vector3[])null);
				w.Write((int)PSSMonoBehaviourType.Button);
				Header(w, 41, "button");
				w.Write(20); w.Write(true);
				// The string "X" is the handler name that Button_X answers to.
				w.Write(20); w.Write(30); w.Write(40); w.Write(-1);
				w.Write("X");
				w.Write(new int[0]);
			}
		}

		/// <summary>
		/// Each call runs exactly one Update with exactly one touch, so a Down and an Up take two
		/// calls.
		/// </summary>
		static void Touch(int id, float x, float y, TouchStatus status)
		{
			Game.touchData = new List<TouchData> { new TouchData { ID = id, X = x, Y = y, Status = status } };
			ObjectManager.Instance.Update();
		}

		/// <summary>
		/// The scene file is deleted in finally, so a failed load leaves no file behind.
		/// ClearInstance runs first so the load starts from a fresh singleton rather than an
		/// earlier test's scene. ButtonsReceiver is set before InitButtons so the button can find
		/// this object's handler.
		/// </summary>
		ObjectManager LoadScene()
		{
			TestGame.Start();
			Directory.CreateDirectory(ObjectManager.SCENEPATH);
			string path = ObjectManager.SCENEPATH + "enginetest" + ObjectManager.SCENEEXT;
			WriteScene(path);
			ObjectManager.ClearInstance();
			ObjectManager om = ObjectManager.Instance;
			try
			{
				om.LoadScene("enginetest");
			}
			finally
			{
				File.Delete(path);
			}
			om.UpdateMatrixes();
			om.ButtonsReceiver = this;
			om.InitButtons();
			om.Start();
			om.UpdateMatrixes();
			om.SortButtons();
			return om;
		}

		[Fact]
		public void SceneLoadsAndItsButtonClicks()
		{
			ObjectManager om = LoadScene();

			Sprite sprite = om.GetObject<Sprite>(20);
			SpriteText caption = om.GetObject<SpriteText>(30);
			Assert.Same(sprite, om.Find("button"));
			Assert.Same(sprite, om.GetObject<GameObject>(22));
			Assert.Same(caption, om.FindByName(sprite, "caption"));
			Assert.Equal("OK", Localization.current["M_Ok"]);
			Assert.Equal(2, om.GetObject<Material>(2).texture.width);

			// A touch outside the button does nothing; Down then Up on it calls its handler.
			Touch(1, 0.45f, 0.45f, TouchStatus.Down);
			Touch(1, 0.45f, 0.45f, TouchStatus.Up);
			Assert.Equal(0, clicks);
			Touch(2, 0, 0, TouchStatus.Down);
			Touch(2, 0, 0, TouchStatus.Up);
			Assert.Equal(1, clicks);

			// The frame change writes the frame's UVs, flipped, into the sprite's own mesh only.
			Assert.Equal(0f, sprite.mesh.uvs[0]);
			// Frame1's v range of 0..0.5 is flipped to 1 - v. Its corner (0.5, 0) therefore
			// becomes (0.5, 1) in the sprite's mesh, while mesh 3 keeps its own UVs.
			sprite.ChangeFrame3("frame1");
			Assert.Equal(1, sprite.frameIdx);
			Assert.Equal(new float[] { 0.5f, 1f, 1f, 1f, 0.5f, 0.5f, 1f, 0.5f }, sprite.mesh.uvs);
			Assert.Equal(new float[] { 0, 0, 1, 0, 0, 1, 1, 1 }, om.GetObject<Mesh>(3).uvs);
			sprite.ChangeFrame3("missing");
			Assert.Equal(1, sprite.frameIdx);

			// Two glyphs of advance 10 at size 0.1, centred; an unknown glyph is skipped.
			Assert.Equal(2f, caption.TotalWidth, 3);
			caption.Text = "OKx\nO";
			Bounds box = caption.GetLocalAABB();
			Assert.Equal(-1f, box.min.X, 3);
			Assert.Equal(1f, box.max.X, 3);
			Assert.Equal(3f, box.max.Y - box.min.Y, 3);
			// Three glyphs are drawn (O, K and O, with x skipped), which gives 18, six per glyph.
			Assert.Equal(18, caption.mesh.triangleCount);
			caption.Text = "";
			Assert.Equal(0f, caption.TotalWidth);
			Assert.Equal(0f, caption.GetLocalAABB().max.X);
			Assert.True(caption.IsRenderable);

			// The screen's centre lies under the camera, wherever it has moved.
			VelroNor.Camera camera = om.GetObject<VelroNor.Camera>(10);
			camera.localPosition.X = 1;
			om.UpdateMatrixes();
			// With a 960x544 screen, the pixel (480, 272) is its centre and should map to the
			// camera's x of 1.
			Game.screenRect = new ImageRect(0, 0, 960, 544);
			Vector3 centre = new Vector3(480, 272, 0);
			Vector3 world;
			camera.ScreenToWorldPoint(ref centre, out world);
			Assert.Equal(1f, world.X, 3);
			Assert.Equal(0f, world.Y, 3);
		}

		[Fact]
		public void AnimationPlaysItsClipInLoops()
		{
			ObjectManager om = LoadScene();
			Sprite sprite = om.GetObject<Sprite>(20);
			GameObject caption = om.GetObject<GameObject>(30);
			Animation animation = sprite.animation;
			int pings = 0;
			sprite.clipEventDelegate += e => pings++;

			// Tangents count per second over the 2 s between keys; past the last key its value holds.
			animation.Sample("wave", 1f);
			// 1 s is halfway between the keys at 0 s and 2 s, so the value is 1. At 3 s, past the
			// last key, the value stays at 2.
			Assert.Equal(1f, caption.localPosition.Y, 3);
			animation.Sample("wave", 3f);
			Assert.Equal(2f, caption.localPosition.Y, 3);

			// 4.8 s of a 2 s loop passes the event's time three times.
			animation.Play("wave");
			// An empty list, so these Updates see no touches.
			Game.touchData = new List<TouchData>();
			Time.deltaTime = 0.4f;
			// 12 × 0.4 = 4.8 s, which passes the event at 0.5, 2.5 and 4.5 s: three pings.
			for (int i = 0; i < 12; i++)
				om.Update();
			Assert.Equal(3, pings);
			Assert.True(animation.IsPlaying("wave"));
		}

		[Fact]
		public void StripNormalsFaceOneWay()
		{
			TestGame.Start();
			Mesh strip = new Mesh("strip");
			strip.vertices = new float[] { 0, 0, 0, 0, 1, 0, 1, 0, 0, 1, 1, 0, 2, 0, 0 };
			strip.triangles = new ushort[] { 0, 1, 2, 3, 4 };
			strip.Clear(5, 5, DrawMode.TriangleStrip);
			strip.RecalculateNormals();
			// All five vertices lie in the z = 0 plane. Every normal must therefore be the same
			// unit ±z, even though a strip's triangles alternate in winding.
			for (int v = 0; v < 5; v++)
				Assert.Equal(strip.normals[2], strip.normals[v * 3 + 2]);
			Assert.Equal(1f, Math.Abs(strip.normals[2]));
		}

		[Fact]
		public void LoadingScreenLeavesTheScissorTestOn()
		{
			TestGame.Start();
			Game.NeedScissors = true;
			Game.graphics.Enable(EnableMode.ScissorTest, true);
			Game.LoadingSceneUpdate(-10);
			// The flag is reset before the assertion so later tests do not inherit it.
			Game.NeedScissors = false;
			Assert.True(Game.graphics.IsEnabled(EnableMode.ScissorTest));
		}

		[Fact]
		public void PlayerPrefsKeepChangesAndResetOtherVersions()
		{
			PlayerPrefs.Load();
			PlayerPrefs.SetAchFinished(3);
			PlayerPrefs.Commit();
			// Only the in-memory copy is cleared; Load must bring the committed flag back from the
			// file.
			PlayerPrefs.achievements[3] = 0;
			PlayerPrefs.Load();
			Assert.Equal(AchFlags.Finished, PlayerPrefs.achievements[3] & AchFlags.Finished);

			using (BinaryWriter w = new BinaryWriter(File.Create(PlayerPrefs.ProfileSavePath)))
			{
				// A version one past the current one, which Load is expected to reject, resetting
				// achievements and the language to 0.
				w.Write(PlayerPrefs.VERSION_CURRENT + 1);
				for (int i = 0; i < 18; i++)
					w.Write(1);
			}
			PlayerPrefs.Load();
			Assert.Equal((AchFlags)0, PlayerPrefs.achievements[3]);
			Assert.Equal(0, PlayerPrefs.LanguageID);
		}

		[Fact]
		public void LocalizedPathIsTakenOnlyWhenItsFileExists()
		{
			TestGame.Start();
			Language german = Game.localization.languages[2];
			string dir = Path.Combine(Path.GetTempPath(), "trader-localized");
			Directory.CreateDirectory(dir);
			// The file is left empty because only its existence matters. b.png has no _DE file, so
			// its path comes back unchanged.
			File.WriteAllText(Path.Combine(dir, "a_DE.png"), "");
			Assert.Equal(Path.Combine(dir, "a_DE.png"), german.GetLocalizedPath(Path.Combine(dir, "a.png")));
			Assert.Equal(Path.Combine(dir, "b.png"), german.GetLocalizedPath(Path.Combine(dir, "b.png")));
			Assert.Equal("", Localization.current["no such id"]);
		}
	}
}
