/*
 * Keeps a fixed pool of particles for one visual effect. AddParticle fills the next free slot with
 * a random velocity and size, Update ages and moves the live particles and removes expired ones,
 * and Draw builds a camera-facing quad for each one and sends them all in one indexed draw.
 * Subclasses set the protected settings in their constructors, which run before Initialize and
 * LoadContent size the pool and buffers from maxParticles. SetCamera supplies the view and
 * projection that Draw uses.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// A set of 3D particles that move, age, grow and fade, drawn as camera-facing textured quads.
    /// Subclasses choose the look in their constructors.
    /// </summary>
    public class ParticleSystem : DrawableGameComponent
    {
        #region Settings

        protected string textureName = "smoke";
        /// <summary>
        /// Only Initialize and LoadContent read this, so changing it later resizes nothing. Indices
        /// are shorts, so the highest quad vertex, maxParticles * 4 - 1, must fit in 32767, which
        /// allows at most 8192 particles.
        /// </summary>
        protected int maxParticles = 100;
        protected TimeSpan duration = TimeSpan.FromSeconds(1);
        // How much of the emitter's velocity the particles keep.
        protected float emitterVelocitySensitivity = 1.0f;
        /// <summary>
        /// AddParticle turns these into a horizontal speed in a random direction on the XZ plane
        /// plus a vertical speed along Y.
        /// </summary>
        protected float minHorizontalVelocity = 0.0f;
        protected float maxHorizontalVelocity = 0.0f;
        protected float minVerticalVelocity = 0.0f;
        protected float maxVerticalVelocity = 0.0f;
        protected Vector3 gravity = Vector3.Zero;
        protected float minStartSize = 100.0f;
        protected float maxStartSize = 100.0f;
        protected float minEndSize = 100.0f;
        protected float maxEndSize = 100.0f;
        protected Color color = Color.White;
        protected BlendState blendState = BlendState.NonPremultiplied;

        #endregion

        #region Fields

        /// <summary>
        /// One live particle.
        /// </summary>
        struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float age;
            public float startSize;
            public float endSize;
        }

        readonly ContentManager content;
        Particle[] particles;
        /// <summary>
        /// Slots 0 to liveCount - 1 hold the live particles; Update and Draw never read slots past
        /// that.
        /// </summary>
        int liveCount;

        BasicEffect effect;
        VertexPositionColorTexture[] vertices;
        short[] indices;
        Matrix view;
        Matrix projection;

        static readonly Random random = new Random();

        #endregion

        #region Initialization

        public ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        public override void Initialize()
        {
            particles = new Particle[maxParticles];
            base.Initialize();
        }

        protected override void LoadContent()
        {
            effect = new BasicEffect(GraphicsDevice);
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            effect.Texture = content.Load<Texture2D>(textureName);
            // Each particle gets four vertices and six indices: triangles (0,1,2) and (0,2,3) over
            // the corners in the order Draw writes them (top-left, top-right, bottom-right,
            // bottom-left). The indices never change, so they are built once here.
            vertices = new VertexPositionColorTexture[maxParticles * 4];
            indices = new short[maxParticles * 6];
            for (int i = 0; i < maxParticles; i++)
            {
                indices[i * 6] = (short)(i * 4);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Ages and moves the particles and drops those whose time is up.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float lifetime = (float)duration.TotalSeconds;
            // An expired particle is replaced by the last live one and i is not advanced, so the
            // moved particle is aged in this same pass, and order is not kept. Example: with 5
            // live and slot 1 expiring, slot 4 moves into slot 1, liveCount becomes 4, and slot 1
            // is checked again.
            int i = 0;
            while (i < liveCount)
            {
                particles[i].age += elapsed;
                if (particles[i].age >= lifetime)
                {
                    liveCount--;
                    particles[i] = particles[liveCount];
                    continue;
                }
                particles[i].velocity += gravity * elapsed;
                particles[i].position += particles[i].velocity * elapsed;
                i++;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws each particle facing the camera, growing from its start to its end size and fading out.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (liveCount == 0)
            {
                return;
            }

            // The inverse of the view is the camera's world matrix; its Right and Up axes lie in
            // the screen plane, so quads built from them face the camera.
            Matrix cameraWorld = Matrix.Invert(view);
            Vector3 cameraRight = cameraWorld.Right;
            Vector3 cameraUp = cameraWorld.Up;
            float lifetime = (float)duration.TotalSeconds;

            for (int i = 0; i < liveCount; i++)
            {
                // life runs from 0 to 1 over the particle's lifetime. Example: start 100, end 300,
                // halfway through gives size 200 and half 100, and the tint is color * 0.5, which
                // also halves alpha, so the particle fades as it grows.
                float life = MathHelper.Clamp(particles[i].age / lifetime, 0.0f, 1.0f);
                float half = MathHelper.Lerp(particles[i].startSize, particles[i].endSize, life) / 2;
                Color tint = color * (1.0f - life);
                Vector3 center = particles[i].position;
                Vector3 r = cameraRight * half;
                Vector3 u = cameraUp * half;
                vertices[i * 4] = new VertexPositionColorTexture(center - r + u, tint, new Vector2(0, 0));
                vertices[i * 4 + 1] = new VertexPositionColorTexture(center + r + u, tint, new Vector2(1, 0));
                vertices[i * 4 + 2] = new VertexPositionColorTexture(center + r - u, tint, new Vector2(1, 1));
                vertices[i * 4 + 3] = new VertexPositionColorTexture(center - r - u, tint, new Vector2(0, 1));
            }

            GraphicsDevice.BlendState = blendState;
            // Particles are tested against depth already drawn but do not write it, so overlapping
            // translucent quads don't hide each other. Culling is off, so a quad shows whatever
            // its winding on screen.
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            effect.World = Matrix.Identity;
            effect.View = view;
            effect.Projection = projection;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // One call draws liveCount * 4 vertices as liveCount * 2 triangles from the start
                // of the arrays.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, liveCount * 4, indices, 0, liveCount * 2);
            }
            // Puts the rasterizer and depth states back for later drawing; the blend state stays
            // as set.
            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the camera the particles are drawn from.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Adds a particle at a position, moving with a share of the given velocity plus this system's random spread.
        /// A full system drops the new particle.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // A full pool ignores the new particle rather than replacing an old one.
            if (liveCount >= particles.Length)
            {
                return;
            }

            float horizontalSpeed = MathHelper.Lerp(minHorizontalVelocity, maxHorizontalVelocity, (float)random.NextDouble());
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;

            Particle particle;
            particle.position = position;
            particle.velocity = velocity * emitterVelocitySensitivity;
            particle.velocity.X += horizontalSpeed * (float)Math.Cos(horizontalAngle);
            particle.velocity.Z += horizontalSpeed * (float)Math.Sin(horizontalAngle);
            particle.velocity.Y += MathHelper.Lerp(minVerticalVelocity, maxVerticalVelocity, (float)random.NextDouble());
            particle.age = 0.0f;
            particle.startSize = MathHelper.Lerp(minStartSize, maxStartSize, (float)random.NextDouble());
            particle.endSize = MathHelper.Lerp(minEndSize, maxEndSize, (float)random.NextDouble());

            particles[liveCount] = particle;
            liveCount++;
        }

        #endregion
    }
}
