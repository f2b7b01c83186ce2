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
            duration = TimeSpan.FromSeconds(4);
            emitterVelocitySensitivity = 1.0f;
            minHorizontalVelocity = 0;
            maxHorizontalVelocity = 1500;
            minVerticalVelocity = -1000;
            maxVerticalVelocity = 1500;
            gravity = new Vector3(0, -200, 0);
            minStartSize = 1000;
            maxStartSize = 1500;
            minEndSize = 4000;
            maxEndSize = 6000;
            color = Color.Gray;
            blendState = BlendState.NonPremultiplied;
        }
    }
}
