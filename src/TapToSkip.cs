/*
 * Shows a pulsing prompt quad near the top-right of the screen. Initialize builds an orthographic
 * projection, fetches the alpha-opacity shader and bakes the quad into vertexBuffer, so it must
 * run before RenderTapToSkip. Enable turns the prompt on only when available is already set.
 * UpdateTapToSkip, called each frame, ramps the alpha in fadeValue.W up to 1, back down, and then
 * clears enabled once it drops below 0. RenderTapToSkip draws with that alpha only while enabled.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;

namespace VelroNor {
	public class TapToSkip {

		/// <summary>
		/// Alpha units per second of Time.deltaTime; at 1.0 one pulse takes about two seconds, one
		/// to fade in and one to fade out.
		/// </summary>
		public static readonly float FADE_SPEED = 1.0f;

		public bool enabled;
		public bool available;
		private GraphicsContext graphicsContext;
		public ShaderProgram alphaOpacProg;
		public Matrix4 matrix;
		public Vector4 fadeValue = new Vector4 (1.0f, 1.0f, 1.0f, 0.1f);
		public float dir = 1.0f;
		public Rectangle skipUVs;
		public Rectangle skipVerts;
		public VertexBuffer vertexBuffer;

		public TapToSkip (GraphicsContext graphicsContext) {
			this.graphicsContext = graphicsContext;
		}

		public void Enable () {
			if (available) {
				enabled = true;
			}
		}

		public void Initialize () {
			enabled = false;
			available = false;
			float aspectRatio = graphicsContext.GetFrameBuffer ().AspectRatio;
			float ortY = 5.0f;
			float ortX = ortY * aspectRatio;
			// The view is 10 units tall and 10 times the aspect ratio wide, centered on the
			// origin; at 16:9 x spans about -8.89 to 8.89.
			Matrix4.Ortho (-ortX, ortX, -ortY, ortY, 0.3f, 100.0f, out matrix);
			UpdateShaderProgram ();

			// The quad's left edge sits 4.6 units in from the right border, so at 16:9 it starts
			// near 4.29 and the 4-unit-wide quad ends near 8.29; with scissoring the maximum
			// aspect ratio sets the border instead.
			float xPosition = ortY * aspectRatio - 4.6f;
			if (Game.NeedScissors) {
				xPosition = ortY * Game.MAX_ASPECT_RATIO - 4.6f;
			}

			skipVerts = new Rectangle (xPosition, 4.25f, 4f, 0.5f);
			skipUVs = new Rectangle (0f, .52f, .87f, .49f);
			Helpers.UpdateQuad (skipVerts, skipUVs, -1.5f, ref vertexBuffer);
		}

		public void UpdateShaderProgram () {
			alphaOpacProg = ShaderFactory.Instance.FindShaderProgram (ShaderType.UnlitAlphaOpacity);
		}

		public void UpdateTapToSkip () {
			if (!enabled) {
				// Resetting here makes the next pulse start fully transparent and fading in.
				dir = 1.0f;
				fadeValue.W = 0.0f;
			} else {
				fadeValue.W += Time.deltaTime * FADE_SPEED * dir;
				if (fadeValue.W > 1.0f) {
					fadeValue.W = 1.0f;
					dir = -dir;
				} else if (fadeValue.W < 0.0f) {
					fadeValue.W = 0.0f;
					enabled = false;
					dir = 1.0f;
				}
			}
		}

		public void RenderTapToSkip () {
			if (enabled) {
				graphicsContext.SetTexture (0, Loading.loadingTexture);
				graphicsContext.Enable (EnableMode.Blend);
				graphicsContext.SetColorMask (ColorMask.Rgba);
				graphicsContext.SetBlendFunc (BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
				alphaOpacProg.SetUniformValue (0, ref matrix);
				alphaOpacProg.SetUniformValue (1, ref fadeValue);
				graphicsContext.SetShaderProgram (alphaOpacProg);
				graphicsContext.SetVertexBuffer (0, vertexBuffer);
				graphicsContext.DrawArrays (DrawMode.Triangles, 0, 6);
			}
		}

	}
}
