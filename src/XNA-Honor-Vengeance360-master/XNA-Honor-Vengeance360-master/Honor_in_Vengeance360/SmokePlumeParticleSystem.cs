/*
 * Sets up a grey smoke plume by filling in settings inherited from ParticleSystem; the constructor
 * only assigns these fields and adds no behaviour of its own.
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
    /// Grey smoke rising from a damaged ship.
    /// </summary>
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
            textureName = "smoke";
            maxParticles = 600;
            duration = TimeSpan.FromSeconds(3);
            emitterVelocitySensitivity = 1.0f;
            minHorizontalVelocity = 0;
            maxHorizontalVelocity = 150;
            minVerticalVelocity = 200;
            maxVerticalVelocity = 400;
            gravity = new Vector3(0, 0, 0);
            minStartSize = 100;
            maxStartSize = 200;
            // End sizes of 600 to 1000 are three to ten times the start sizes of 100 to 200.
            minEndSize = 600;
            maxEndSize = 1000;
            color = Color.DarkGray;
            blendState = BlendState.NonPremultiplied;
        }
    }
}
