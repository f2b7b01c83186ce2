/*
 * Sets the base particle system up for explosion smoke: slower gray puffs that last three seconds,
 * grow to 1500–2500 units across, and blend by alpha rather than adding.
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
    /// The grey cloud of smoke left by an explosion.
    /// </summary>
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            textureName = "smoke";
            maxParticles = 600;
            duration = TimeSpan.FromSeconds(3);
            emitterVelocitySensitivity = 1.0f;
            minHorizontalVelocity = 0;
            maxHorizontalVelocity = 600;
            minVerticalVelocity = -300;
            maxVerticalVelocity = 600;
            // Y velocity drops by 200 units a second every second, so a puff thrown up at 600
            // stops rising after 3 seconds, which is its whole life.
            gravity = new Vector3(0, -200, 0);
            minStartSize = 500;
            maxStartSize = 800;
            minEndSize = 1500;
            maxEndSize = 2500;
            color = Color.Gray;
            blendState = BlendState.NonPremultiplied;
        }
    }
}
