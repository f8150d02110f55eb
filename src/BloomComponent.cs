using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BloomPostprocess
{
    /// <summary>
    /// A post-process that makes the bright parts of the 3D scene glow. BeginDraw points the
    /// drawing at the component's own target; Draw then takes what is brighter than a threshold,
    /// blurs it through smaller and smaller targets and adds it back over the scene on the screen.
    /// Only built-in blend states are used, as no effect of the project's own can be compiled.
    /// </summary>
    public class BloomComponent : DrawableGameComponent
    {
        // One fixed set of settings: how bright a part must be to glow, and how strongly it glows.
        const float BloomThreshold = 0.25f;
        const float BloomIntensity = 1.0f;
        const int BlurSteps = 3;

        // Destination minus source: the scene less the threshold, clamped at black.
        readonly BlendState extractBlend = new BlendState
        {
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One,
        };

        SpriteBatch spriteBatch;
        Texture2D pixel;
        RenderTarget2D sceneRenderTarget;
        RenderTarget2D[] blurRenderTargets = new RenderTarget2D[BlurSteps];

        public BloomComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            pixel = new Texture2D(GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });

            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            sceneRenderTarget = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false,
                pp.BackBufferFormat, pp.DepthStencilFormat);

            // Half, quarter and eighth size: each step down averages the step above it.
            for (int i = 0; i < BlurSteps; i++)
            {
                blurRenderTargets[i] = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth >> (i + 1), pp.BackBufferHeight >> (i + 1),
                    false, pp.BackBufferFormat, DepthFormat.None);
            }
        }

        /// <summary>
        /// Called where the 3D scene begins, so that it is drawn into the bloom's own target.
        /// </summary>
        public void BeginDraw()
        {
            if (Visible)
            {
                GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The bright parts, at half size.
            GraphicsDevice.SetRenderTarget(blurRenderTargets[0]);
            DrawFullscreen(sceneRenderTarget, BlendState.Opaque, Color.White);
            DrawFullscreen(pixel, extractBlend, new Color(new Vector3(BloomThreshold)));

            // Blurred by linear filtering down through the smaller targets and back up again.
            for (int i = 1; i < BlurSteps; i++)
            {
                GraphicsDevice.SetRenderTarget(blurRenderTargets[i]);
                DrawFullscreen(blurRenderTargets[i - 1], BlendState.Opaque, Color.White);
            }
            for (int i = BlurSteps - 2; i >= 0; i--)
            {
                GraphicsDevice.SetRenderTarget(blurRenderTargets[i]);
                DrawFullscreen(blurRenderTargets[i + 1], BlendState.Opaque, Color.White);
            }

            // The scene as it was, with the glow added on top. What draws after this is not part
            // of the scene, so the depth of the screen starts afresh.
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
            DrawFullscreen(sceneRenderTarget, BlendState.Opaque, Color.White);
            DrawFullscreen(blurRenderTargets[0], BlendState.Additive, new Color(new Vector3(BloomIntensity)));
        }

        void DrawFullscreen(Texture2D texture, BlendState blendState, Color color)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            spriteBatch.Begin(SpriteSortMode.Immediate, blendState, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            spriteBatch.Draw(texture, new Rectangle(0, 0, viewport.Width, viewport.Height), color);
            spriteBatch.End();
        }
    }
}
