#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// An explosion in the making: it trails puffs for a moment where a ship died,
    /// then bursts into fire and smoke at that spot and is done.
    /// </summary>
    public class Projectile
    {
        #region Fields

        // How long the projectile lives before it explodes.
        static readonly TimeSpan Fuse = TimeSpan.FromSeconds(0.25);
        const int TrailParticlesPerUpdate = 2;
        const int ExplosionParticles = 30;
        const int ExplosionSmokeParticles = 50;

        readonly ParticleSystem explosionParticles;
        readonly ParticleSystem explosionSmokeParticles;
        readonly ParticleSystem projectileTrailParticles;
        readonly Vector3 position;
        TimeSpan age;
        bool exploded;

        #endregion

        public Projectile(ParticleSystem explosionParticles, ParticleSystem explosionSmokeParticles,
            ParticleSystem projectileTrailParticles, Vector3 position)
        {
            this.explosionParticles = explosionParticles;
            this.explosionSmokeParticles = explosionSmokeParticles;
            this.projectileTrailParticles = projectileTrailParticles;
            this.position = position;
        }

        /// <summary>
        /// Trails, or explodes once the fuse is out. Returns false once it has exploded.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            if (exploded)
            {
                return false;
            }

            age += gameTime.ElapsedGameTime;
            if (age < Fuse)
            {
                for (int i = 0; i < TrailParticlesPerUpdate; i++)
                {
                    projectileTrailParticles.AddParticle(position, Vector3.Zero);
                }
                return true;
            }

            for (int i = 0; i < ExplosionParticles; i++)
            {
                explosionParticles.AddParticle(position, Vector3.Zero);
            }
            for (int i = 0; i < ExplosionSmokeParticles; i++)
            {
                explosionSmokeParticles.AddParticle(position, Vector3.Zero);
            }
            exploded = true;
            return false;
        }
    }
}
