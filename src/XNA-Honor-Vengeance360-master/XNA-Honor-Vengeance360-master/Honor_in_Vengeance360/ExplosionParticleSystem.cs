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
            maxParticles = 400;
            duration = TimeSpan.FromSeconds(1.5);
            emitterVelocitySensitivity = 1.0f;
            minHorizontalVelocity = 2000;
            maxHorizontalVelocity = 4000;
            minVerticalVelocity = -2000;
            maxVerticalVelocity = 2000;
            gravity = new Vector3(0, 0, 0);
            minStartSize = 700;
            maxStartSize = 1000;
            minEndSize = 2500;
            maxEndSize = 3500;
            color = Color.White;
            blendState = BlendState.Additive;
        }
    }
}
