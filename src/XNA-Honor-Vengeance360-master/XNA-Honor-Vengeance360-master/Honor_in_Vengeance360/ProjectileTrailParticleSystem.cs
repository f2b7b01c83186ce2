/*
 * Sets the base particle system up for the small light-gray puffs a projectile leaves before it
 * explodes: slow, lasting one second, with no gravity, and growing from 150–250 to 500–800 units
 * across.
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
    /// Small short puffs left behind an explosion projectile.
    /// </summary>
    public class ProjectileTrailParticleSystem : ParticleSystem
    {
        public ProjectileTrailParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            textureName = "smoke";
            maxParticles = 1000;
            duration = TimeSpan.FromSeconds(1);
            // Keeps a tenth of any velocity passed to AddParticle: 500 units a second becomes 50
            // before the random spread is added.
            emitterVelocitySensitivity = 0.1f;
            minHorizontalVelocity = 0;
            maxHorizontalVelocity = 100;
            minVerticalVelocity = -100;
            maxVerticalVelocity = 100;
            gravity = new Vector3(0, 0, 0);
            minStartSize = 150;
            maxStartSize = 250;
            minEndSize = 500;
            maxEndSize = 800;
            color = Color.LightGray;
            blendState = BlendState.NonPremultiplied;
        }
    }
}
