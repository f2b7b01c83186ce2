/*
 * Sets the base particle system up for an explosion's fire: fast particles thrown in every
 * direction with no gravity, swelling from 300–500 to 1000–1500 units across within one second,
 * drawn additively so that overlapping flames brighten.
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
    /// A short bright burst of fire where a ship blows up.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            textureName = "explosion";
            // At 30 particles a burst, as Projectile adds them, this pool holds 13 full bursts in
            // their one-second life.
            maxParticles = 400;
            duration = TimeSpan.FromSeconds(1);
            emitterVelocitySensitivity = 1.0f;
            minHorizontalVelocity = 500;
            maxHorizontalVelocity = 1500;
            minVerticalVelocity = -1000;
            maxVerticalVelocity = 1000;
            gravity = new Vector3(0, 0, 0);
            minStartSize = 300;
            maxStartSize = 500;
            minEndSize = 1000;
            maxEndSize = 1500;
            color = Color.White;
            blendState = BlendState.Additive;
        }
    }
}
