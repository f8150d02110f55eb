/*
 * Runs a fixed-size pool of particles for one effect. A subclass sets the protected fields in its
 * constructor, and LoadContent then sizes every array from MaxParticles and loads TextureName.
 * AddParticle stamps each particle with the system's own clock. Update advances that clock and
 * drops expired particles from the front of the ring. Draw works out each live particle's
 * position, size and fade from its age alone and builds one quad per particle. SetCamera must have
 * supplied view and projection before the first Draw, because Draw inverts the view.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particles3DSample
{
    /// <summary>
    /// A pool of particles drawn as camera-facing textured quads. Each particle moves on with the
    /// velocity it was given, changes size and fades out over the system's duration. Subclasses
    /// only set the look: texture, blend state, duration, sizes and colours.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        /// <summary>
        /// Only the birth state is kept; Draw recomputes where the particle is from its age, so
        /// nothing is stepped forward each frame.
        /// </summary>
        struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float BirthTime;
            public float StartSize;
            public float EndSize;
            public Color Color;
        }

        protected string TextureName;
        /// <summary>
        /// Fixes the array sizes in LoadContent, so it must be set before then. The vertex indices
        /// are shorts, so the highest index, MaxParticles * 4 - 1, must stay within 32767; that
        /// allows up to 8192 particles.
        /// </summary>
        protected int MaxParticles = 100;
        protected TimeSpan Duration = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Sizes are the full width of the quad in world units; Draw halves them. When the minimum
        /// equals the maximum, as in these defaults of 10, every particle gets exactly that size.
        /// </summary>
        protected float MinStartSize = 10;
        protected float MaxStartSize = 10;
        protected float MinEndSize = 10;
        protected float MaxEndSize = 10;
        protected Color MinColor = Color.White;
        protected Color MaxColor = Color.White;
        protected BlendState BlendState = BlendState.NonPremultiplied;
        // A steady drift added to every particle's own velocity, such as smoke rising.
        protected Vector3 Rise = Vector3.Zero;

        static Random random = new Random();

        ContentManager content;
        Texture2D texture;
        BasicEffect effect;
        Matrix view;
        Matrix projection;

        // A ring of particles in the order they were added, so the oldest are always first.
        Particle[] particles;
        /// <summary>
        /// Index of the oldest live particle; the i-th oldest sits at (firstParticle + i) %
        /// MaxParticles.
        /// </summary>
        int firstParticle;
        int particleCount;
        /// <summary>
        /// Seconds this system has been updated. Birth times are read from this clock, not from the
        /// game's total time.
        /// </summary>
        float currentTime;

        /// <summary>
        /// Four vertices and six indices per quad. Draw fills quad i with the i-th oldest particle,
        /// not with ring slot i.
        /// </summary>
        VertexPositionColorTexture[] vertices;
        short[] indices;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        protected override void LoadContent()
        {
            texture = content.Load<Texture2D>(TextureName);

            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.Texture = texture;

            particles = new Particle[MaxParticles];
            vertices = new VertexPositionColorTexture[MaxParticles * 4];
            indices = new short[MaxParticles * 6];
            for (int i = 0; i < MaxParticles; i++)
            {
                // Corners go top-left, top-right, bottom-right, bottom-left, the same order in
                // which Draw places the positions.
                vertices[i * 4 + 0].TextureCoordinate = new Vector2(0, 0);
                vertices[i * 4 + 1].TextureCoordinate = new Vector2(1, 0);
                vertices[i * 4 + 2].TextureCoordinate = new Vector2(1, 1);
                vertices[i * 4 + 3].TextureCoordinate = new Vector2(0, 1);

                // Two triangles, (0,1,2) and (0,2,3), per quad. These never change, so only
                // positions and colours are rewritten each frame.
                indices[i * 6 + 0] = (short)(i * 4 + 0);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4 + 0);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }
        }

        /// <summary>
        /// Adds a particle; when the pool is full, it takes the place of the oldest.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particleCount == MaxParticles)
            {
                // Example: with MaxParticles 100, firstParticle 5 and 100 live, firstParticle
                // becomes 6 and the count 99. The new particle is then written to (6 + 99) % 100 =
                // 5, the slot just freed.
                firstParticle = (firstParticle + 1) % MaxParticles;
                particleCount--;
            }

            Particle particle;
            particle.Position = position;
            particle.Velocity = velocity;
            particle.BirthTime = currentTime;
            // Each property draws its own random fraction, so size and colour vary independently
            // of each other.
            particle.StartSize = MathHelper.Lerp(MinStartSize, MaxStartSize, (float)random.NextDouble());
            particle.EndSize = MathHelper.Lerp(MinEndSize, MaxEndSize, (float)random.NextDouble());
            particle.Color = Color.Lerp(MinColor, MaxColor, (float)random.NextDouble());

            // The slot just after the newest particle.
            particles[(firstParticle + particleCount) % MaxParticles] = particle;
            particleCount++;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Ages the particles and retires those that have lived out the duration.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Birth times rise along the ring, so the oldest particles expire first and the loop
            // can stop at the first survivor. Example: with a 1 s duration, a particle born at 0.2
            // is retired once currentTime reaches 1.2.
            while (particleCount > 0 && currentTime - particles[firstParticle].BirthTime >= Duration.TotalSeconds)
            {
                firstParticle = (firstParticle + 1) % MaxParticles;
                particleCount--;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // With no particles there is no draw call at all.
            if (particleCount == 0)
            {
                return;
            }

            // The camera's right and up axes in world space, which the quads are spread along.
            Matrix cameraWorld = Matrix.Invert(view);
            Vector3 right = cameraWorld.Right;
            Vector3 up = cameraWorld.Up;

            for (int i = 0; i < particleCount; i++)
            {
                Particle particle = particles[(firstParticle + i) % MaxParticles];
                float age = currentTime - particle.BirthTime;
                // After Update, each live particle's life lies between 0 and just under 1.
                float life = age / (float)Duration.TotalSeconds;

                // Straight-line motion. Example: with velocity zero and Rise (0,20,0), a particle
                // is 40 units higher after 2 s.
                Vector3 position = particle.Position + (particle.Velocity + Rise) * age;
                // Example: start size 15 and end size 150 at life 0.5 give a width of 82.5 and a
                // halfSize of 41.25.
                float halfSize = MathHelper.Lerp(particle.StartSize, particle.EndSize, life) * 0.5f;
                // Scales all four channels, alpha included. Under additive blending the dimmed
                // colour fades the particle; under non-premultiplied blending the alpha does.
                Color color = particle.Color * (1 - life);

                vertices[i * 4 + 0].Position = position - right * halfSize + up * halfSize;
                vertices[i * 4 + 1].Position = position + right * halfSize + up * halfSize;
                vertices[i * 4 + 2].Position = position + right * halfSize - up * halfSize;
                vertices[i * 4 + 3].Position = position - right * halfSize - up * halfSize;
                for (int corner = 0; corner < 4; corner++)
                {
                    vertices[i * 4 + corner].Color = color;
                }
            }

            GraphicsDevice.BlendState = BlendState;
            // Particles are tested against the scene's depth but write none of their own, so walls
            // hide them while particles never hide one another.
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            effect.View = view;
            effect.Projection = projection;
            // World is left at BasicEffect's default identity, because the positions are already
            // in world space.
            effect.CurrentTechnique.Passes[0].Apply();
            // Only the first particleCount quads are drawn, and their indices reference only those
            // vertices.
            GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, particleCount * 4, indices, 0, particleCount * 2);
        }
    }
}
