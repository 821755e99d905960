/*
 * Draws the loading screen and the full-screen fade overlay with one shader program and the
 * localized loading texture. Initialize must run first: it loads the texture, builds an
 * orthographic matrix and three quads, and fetches the shader. UpdateLoading renders and presents
 * one whole frame per call, and a negative argument starts a run and sets the total count. Fade
 * arms a fade, and RenderFade advances it each frame; at either end it raises the static Finished
 * event and sets Game.allowInput, and on fade-out it can also lower the music volume.
 */
using System.Threading;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
    public class Loading
    {
        /// <summary>
        /// Static, so every handler is shared across instances; it is raised once when a fade
        /// reaches 0 or 1.
        /// </summary>
        public static event FadeFinished Finished;
        public static Texture2D	loadingTexture;

        public readonly float loadingFPS = 1.0f / 60;
        public float lastLoadingFrameTime;
        /// <summary>
        /// Total set from the negative argument to UpdateLoading; it is a float so nr / objectCount
        /// divides as floats.
        /// </summary>
        public float objectCount;
        public bool isFadeEnabled;
        public float fadeTime;
        public float fadeDir;
        /// <summary>
        /// W is the overlay opacity that RenderFade moves between 0 and 1 and passes as the colour
        /// uniform.
        /// </summary>
        public Vector4 fadeValue        = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
        /// <summary>
        /// The 0.7 scales all four components, alpha included.
        /// </summary>
        public Vector4 loadingColor     = new Vector4(1.0f, 1.0f, 1.0f, 1.0f) * 0.7f;
        public Vector4 loadingColorMask = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        public Vector2 loadingProgress  = Vector2.One;

        public VertexBuffer screenVB, loadingVB, loadingMaskVB;
        public Rectangle screenVerts, screenUVs;
        public Rectangle loadingVerts, loadingUVs, maskUVs, maskVerts;
        public Matrix4 fadeMatrix;

        public ShaderProgram alphaOpacityProgram;

        GraphicsContext graphics;
        public bool fadeBgm;
        float lastLoadingTime;

        /// <summary>
        /// W changes by 3 per second, so a full fade takes about a third of a second.
        /// </summary>
        public static readonly float FADE_SPEED = 3;

        public Loading(GraphicsContext graphics)
        {
            this.graphics = graphics;
        }

        public void Initialize()
        {
            isFadeEnabled = false;

            loadingTexture = new Texture2D(Localization.current.GetLocalizedPath("/Application/textures/loading.png"), false, PixelFormat.Rgba4444);
            float aspectRatio = graphics.GetFrameBuffer().AspectRatio;

            float targetHeight = 5.0f;
            float targetWidth = targetHeight * aspectRatio;

            // The view is 10 units tall and 10 × aspect wide, centred on the origin, and every
            // quad's Z lies between the near and far planes.
            Matrix4.Ortho(-targetWidth, targetWidth, -targetHeight, targetHeight, 0.3f, 100.0f, out fadeMatrix);

            screenVerts = new Rectangle(-targetWidth, -targetHeight, targetWidth * 2, targetHeight * 2);
            screenUVs = new Rectangle(0.0f, 0.5f, 0.5f, 0.5f);

            loadingProgress = Vector2.One;
            Helpers.UpdateQuad(screenVerts, screenUVs, -1.0f, ref loadingProgress, ref screenVB);

            // The loading graphic and its mask come from different halves of the same texture (V
            // origin 0 and 0.5) and share one 2×2 quad at the centre.
            loadingVerts = new Rectangle(-1, -1, 2, 2);
            loadingUVs = new Rectangle(0.0f, 0.0f, 1.0f, 0.5f);
            maskUVs = new Rectangle(0.0f, 0.5f, 1, 0.5f);

            Helpers.UpdateQuad(loadingVerts, loadingUVs, -2.0f, ref loadingVB);
            // The mask is first built at full size and is rebuilt with the current progress in
            // UpdateLoading.
            Helpers.UpdateQuad(loadingVerts, maskUVs, -1.5f, ref loadingMaskVB);


            UpdateShaderProgram();
        }

        public void OnLanguageChanged()
        {
            // The texture is static and shared, so the old one is disposed before the localized
            // replacement loads.
            loadingTexture.Dispose();
            loadingTexture = null;

            loadingTexture = new Texture2D(Localization.current.GetLocalizedPath("/Application/textures/loading.png"), false, PixelFormat.Rgba4444);

        }

        public void UpdateShaderProgram()
        {
            alphaOpacityProgram = ShaderFactory.Instance.FindShaderProgram(ShaderType.UnlitAlphaOpacity);
        }

        public void UpdateLoading(int nr)
        {
			// Ticks the clock and sleeps about one 60 Hz frame, so each call paces itself.
			Time.Tick();
            Thread.Sleep(16);
            lastLoadingTime = Time.time;
            // A negative nr starts a run: the clear colour is set to white with scissoring briefly
            // off so the whole framebuffer clears, the total becomes -nr, and this frame draws at
            // progress 0; UpdateLoading(-40) then UpdateLoading(10) gives progress 0.25.
            if (nr < 0)
            {
                if (Game.NeedScissors)
                {
                    graphics.Enable(EnableMode.ScissorTest, false);
                }
            	graphics.SetClearColor(Color.White);
                graphics.Clear();
                if (Game.NeedScissors)
                {
                    graphics.Enable(EnableMode.ScissorTest, true);
                }
                lastLoadingFrameTime = Time.time;
                objectCount = -nr;

                nr = 0;
            }
            // Clears with whatever clear colour is currently set, white after a start call.
            graphics.Clear();

            lastLoadingFrameTime = Time.time;
            loadingProgress.Y = nr / objectCount;
            // The clamp keeps an nr above the total from growing the mask past the full quad.
            loadingProgress.Y = FMath.Clamp(loadingProgress.Y, 0.0f, 1.0f);

            graphics.SetTexture(0, loadingTexture);
            graphics.Enable(EnableMode.Blend);
            // Only RGB is written, so the framebuffer alpha stays as it was.
            graphics.SetColorMask(ColorMask.Rgb);
            graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
            graphics.SetShaderProgram(alphaOpacityProgram);
            alphaOpacityProgram.SetUniformValue(0, ref fadeMatrix);

            graphics.SetVertexBuffer(0, loadingVB);
            alphaOpacityProgram.SetUniformValue(1, ref loadingColor);
            graphics.DrawArrays(DrawMode.Triangles, 0, 6);

            // The mask's height and UVs are scaled by progress, so it grows upward from the quad's
            // bottom edge at Y = -1.
            if (nr > 0)
            {
                Helpers.UpdateQuad(loadingVerts, maskUVs, -1.5f, ref loadingProgress, ref loadingMaskVB);
                alphaOpacityProgram.SetUniformValue(1, ref loadingColorMask);
                graphics.SetVertexBuffer(0, loadingMaskVB);
                graphics.DrawArrays(DrawMode.Triangles, 0, 6);
            }
            graphics.SwapBuffers();

            // Events are polled here because each call produces a whole frame on its own.
            SystemEvents.CheckEvents();
        }

        public void Fade(FadeMode mode)
        {
            // Fade-in starts opaque and falls, and fade-out starts clear, rises and fades the
            // music; any other mode keeps the current values but still enables the fade.
            if (mode == FadeMode.In)
            {
                fadeValue.W = 1;
                fadeDir = -FADE_SPEED;
                fadeBgm = false;
            }
            else if (mode == FadeMode.Out)
            {
                fadeValue.W = 0;
                fadeDir = FADE_SPEED;
                fadeBgm = true;
            }
            isFadeEnabled = true;
        }
        public void RenderFade()
        {
            if (isFadeEnabled == false)
                return;

            // At 60 fps, each frame moves W by about 0.016 × 3 = 0.048.
            fadeValue.W += Time.deltaTime * fadeDir;
            // An overshoot clamps W, stops the fade, fires Finished and re-enables input, and this
            // frame still draws at the clamped value.
            if (fadeValue.W > 1.0f)
            {
                fadeValue.W = 1.0f;
                isFadeEnabled = false;
                if (Finished != null)
                    Finished();
                Game.allowInput = true;
            }
            else if (fadeValue.W < 0.0f)
            {
                fadeValue.W = 0.0f;
                isFadeEnabled = false;
                if (Finished != null)
                    Finished();
                Game.allowInput = true;
            }

            // Volume = (1 - W) × MUSIC_VOLUME, silent when fully covered, and it is adjusted only
            // while the music is playing.
            if (fadeBgm == true)
            {
                if (Game.bgmPlayer != null)
                {
                    if (Game.bgmPlayer.Status == BgmStatus.Playing)
                    {
                        float fadeVal = 1.0f - fadeValue.W;
                        Game.bgmPlayer.Volume = fadeVal * Game.MUSIC_VOLUME;
                    }
                }
            }

            graphics.SetTexture(0, loadingTexture);
            graphics.Enable(EnableMode.Blend);
            graphics.SetColorMask(ColorMask.Rgb);
            graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
            alphaOpacityProgram.SetUniformValue(0, ref fadeMatrix);
            alphaOpacityProgram.SetUniformValue(1, ref fadeValue);
            graphics.SetShaderProgram(alphaOpacityProgram);
            graphics.SetVertexBuffer(0, screenVB);
            graphics.DrawArrays(DrawMode.Triangles, 0, 6);
        }
    }
}
