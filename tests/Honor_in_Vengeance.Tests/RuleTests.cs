/*
 * Checks the rules the game's parts rest on. Enemy, CapitolShip and ChaseCamera are built directly
 * and stepped with hand-made GameTime values from Frame. The audio, Ship, particle and projectile
 * checks run inside GameHarness because they need loaded content, the audio engine or the virtual
 * pad. Turn reproduces the game's turn loop and returns how many updates a turn took. WaveVolume
 * exposes the volume actually applied to a cue's playing wave, so XACT variables can be measured.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ChaseCameraSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
using Xunit;

namespace Honor_in_Vengeance.Tests
{
    /// <summary>
    /// The rules the parts of the game rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void Xact_VolumeTurnsACueDownAndOneShotsEndWhileLoopsGoOn()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                yield return 2;
                AudioEngine engine = h.Get<AudioEngine>("engine");
                SoundBank soundBank = h.Get<SoundBank>("soundBank");
                Cue shot = soundBank.GetCue("woklaser");
                shot.Play();
                Assert.InRange(WaveVolume(shot), 0.99f, 1.02f);
                // A Volume variable of -21 dB must scale the wave volume by 10^(-21/20), about
                // 0.089, once engine.Update applies it.
                shot.SetVariable("Volume", -21.0f);
                engine.Update();
                Assert.InRange(WaveVolume(shot) / MathF.Pow(10, -21.0f / 20), 0.99f, 1.02f);
                Cue oneShot = soundBank.GetCue("menumove");
                Cue loop = soundBank.GetCue("menumusic");
                oneShot.Play();
                loop.Play();
                Assert.True(oneShot.IsPlaying);
                // After 150 frames the one-shot menumove has ended, while the looping menumusic
                // still plays.
                yield return 150;
                Assert.False(oneShot.IsPlaying);
                Assert.True(loop.IsPlaying);
            }
        }

        /// <summary>
        /// The given seconds become the elapsed time, one 60 Hz frame by default, with a total time
        /// of zero.
        /// </summary>
        static GameTime Frame(double seconds = 1.0 / 60)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void Enemy_ResetHeadsAtThePlayerAndClearsTurns()
        {
            // Reset must undo a pending turn and escape and point both forward and direction along
            // +Z, with right perpendicular and left its opposite.
            Enemy enemy = new Enemy();
            enemy.changeDirection = 1;
            enemy.accelerateEscape = 1;
            enemy.direction = Vector3.Left;
            enemy.Reset();
            Assert.Equal(Vector3.Backward, enemy.forward);
            Assert.Equal(enemy.forward, enemy.direction);
            Assert.Equal(0, Vector3.Dot(enemy.forward, enemy.right));
            Assert.Equal(-enemy.right, enemy.left);
            Assert.Equal(0, enemy.changeDirection + enemy.accelerateEscape);
            Assert.Equal("forward", enemy.currentDirection);
        }

        /// <summary>
        /// Turns an enemy as Game1 does: Update, then count the turn's timer down.
        /// </summary>
        static int Turn(ref Enemy enemy, string to, int frames)
        {
            enemy.directionToChange = to;
            enemy.changeDirection = 1;
            // All three timers are set, so the one that matters runs down whichever heading is
            // asked for.
            enemy.rotationToRightTimer = enemy.rotationToLeftTimer = enemy.rotationToFrontTimer = frames;
            int updates = 0;
            // The loop ends when Update clears changeDirection. As the asserts below show, that
            // happens one update after the timer runs out: 66 updates for 65 frames.
            while (enemy.changeDirection == 1)
            {
                enemy.Update(Frame(), 0);
                enemy.rotationToRightTimer--;
                enemy.rotationToLeftTimer--;
                enemy.rotationToFrontTimer--;
                updates++;
                if (updates == frames / 2)
                {
                    // Halfway through, the enemy is halfway round.
                    float halfway = MathF.Acos(Vector3.Dot(enemy.direction, Vector3.Normalize(enemy.forward + enemy.right)));
                    Assert.True(to != "right" || halfway < 0.05f);
                }
            }
            return updates;
        }

        [Fact]
        public void Enemy_TurnsOverTheTimerAndRecordsTheHeadings()
        {
            Enemy enemy = new Enemy();
            enemy.Reset();
            // A 65-frame turn to the right ends on right and records forward as the last heading.
            // A 130-frame turn to the left then takes 131 updates and records right.
            Assert.Equal(66, Turn(ref enemy, "right", 65));
            Assert.True(Vector3.Distance(enemy.right, enemy.direction) < 1e-4f);
            Assert.Equal("right", enemy.currentDirection);
            Assert.Equal("forward", enemy.lastDirection);
            Assert.True(enemy.resetDirectionTimer);

            Assert.Equal(131, Turn(ref enemy, "left", 130));
            Assert.True(Vector3.Distance(enemy.left, enemy.direction) < 1e-4f);
            Assert.Equal("right", enemy.lastDirection);
        }

        [Fact]
        public void Enemy_FliesAlongItsDirectionByThrust()
        {
            Enemy enemy = new Enemy();
            enemy.Reset();
            enemy.position = new Vector3(0, 0, -70000);
            enemy.Update(Frame(1), 0.5f);
            // One second at thrust 0.5 moves the enemy along +Z by 0.5 × Speed. Half a second at
            // 0.9 along right then moves X by -0.45 × Speed, so right here points along -X.
            Assert.Equal(new Vector3(0, 0, -70000 + 0.5f * Enemy.Speed), enemy.position);
            enemy.direction = enemy.right;
            enemy.Update(Frame(0.5), 0.9f);
            Assert.Equal(-0.45f * Enemy.Speed, enemy.position.X, 2);
        }

        [Fact]
        public void CapitolShip_ResetKeepsThePlaceAndUpdateFliesForward()
        {
            CapitolShip transport = new CapitolShip();
            transport.position = new Vector3(70000, 0, 1150000);
            transport.transportSpeed = 99;
            // Reset keeps the position but zeroes transportSpeed. Two seconds at 3500 then lower Z
            // by 2 × 3500 × SpeedScale and leave X unchanged.
            transport.Reset();
            Assert.Equal(new Vector3(70000, 0, 1150000), transport.position);
            Assert.Equal(0, transport.transportSpeed);
            transport.transportSpeed = 3500;
            transport.Update(Frame(2));
            Assert.Equal(1150000 - 2 * 3500 * CapitolShip.SpeedScale, transport.position.Z);
            Assert.Equal(70000, transport.position.X);
        }

        [Fact]
        public void ChaseCamera_ResetSitsBehindAndTheSpringFollowsWithoutOvershoot()
        {
            ChaseCamera camera = new ChaseCamera();
            camera.DesiredPositionOffset = new Vector3(0, 2000, 3500);
            camera.LookAtOffset = new Vector3(0, 150, 0);
            camera.ChasePosition = new Vector3(100, 0, 0);
            camera.ChaseDirection = Vector3.Right;
            camera.Up = Vector3.Up;
            camera.Reset();
            // With ChaseDirection along +X and an offset of (0, 2000, 3500), Reset places the
            // camera at (-3400, 2000, 0), read back from the inverted view matrix.
            Assert.True(Vector3.Distance(new Vector3(100 - 3500, 2000, 0), Matrix.Invert(camera.View).Translation) < 0.5f);

            // The target moves 1000 along +X. Across 120 frames, the camera's X must never fall
            // back and never pass the new rest point of -2400 by more than 0.5, so the spring does
            // not overshoot. It must end within 5 of that point.
            camera.ChasePosition = new Vector3(100 + 1000, 0, 0);
            float last = -3400;
            for (int i = 0; i < 120; i++)
            {
                camera.Update(Frame());
                float x = Matrix.Invert(camera.View).Translation.X;
                Assert.InRange(x, last, 1100 - 3500 + 0.5f);
                last = x;
            }
            Assert.True(last > 1100 - 3500 - 5);
        }

        [Fact]
        public void Ship_ResetSteeringThrustAndDrag()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                yield return 3;
                // A fresh Ship moved right gains +X only. Reset then returns it to the origin,
                // facing Forward (-Z) with Up as up.
                Ship ship = new Ship();
                ship.MoveRight(Frame(1));
                Assert.True(ship.Position.X > 0 && ship.Position.Y == 0 && ship.Position.Z == 0);
                ship.Reset();
                Assert.Equal(Vector3.Zero, ship.Position);
                Assert.Equal(Matrix.CreateWorld(Vector3.Zero, Vector3.Forward, Vector3.Up), ship.World);

                // No stick, no trigger: the ship stays put and keeps its heading.
                ship.Update(Frame(), PlayerIndex.One);
                Assert.Equal(Vector3.Forward, ship.Direction);
                Assert.Equal(Vector3.Zero, ship.Velocity);

                // Half a second of full right stick yaws the heading past 0.5 in X with no pitch
                // or roll. Full forward stick instead pitches it down, keeping Direction
                // perpendicular to Up.
                h.pad.SetLeftStick(new Vector2(1, 0));
                ship.Update(Frame(0.5), PlayerIndex.One);
                Assert.True(ship.Direction.X > 0.5f && MathF.Abs(ship.Direction.Y) < 1e-4f);
                Assert.True(Vector3.Distance(Vector3.Up, ship.Up) < 1e-4f);

                ship.Reset();
                h.pad.SetLeftStick(new Vector2(0, 1));
                ship.Update(Frame(0.5), PlayerIndex.One);
                Assert.True(ship.Direction.Y < -0.5f);
                Assert.Equal(0, Vector3.Dot(ship.Direction, ship.Up), 4);

                ship.Reset();
                h.pad.SetLeftStick(Vector2.Zero);
                h.pad.SetRightTrigger(1);
                // Sixty frames of full trigger build a speed above 5000, almost exactly along
                // Forward, and carry the ship past -1000 in Z with World's translation on
                // Position. One frame without trigger then lowers the speed.
                for (int i = 0; i < 60; i++)
                {
                    ship.Update(Frame(), PlayerIndex.One);
                }
                float speed = ship.Velocity.Length();
                Assert.True(speed > 5000 && Vector3.Dot(ship.Velocity, Vector3.Forward) > speed * 0.9999f);
                Assert.True(ship.Position.Z < -1000);
                Assert.Equal(ship.Position, ship.World.Translation);
                h.pad.SetRightTrigger(0);
                ship.Update(Frame(), PlayerIndex.One);
                Assert.True(ship.Velocity.Length() < speed);
            }
        }

        [Fact]
        public void Particles_AgeOutAndStopAtCapacity()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                yield return 3;
                ParticleSystem smoke = h.Get<ParticleSystem>("smokePlumeParticles");
                // A disabled component is not updated by the game, so only the explicit Update
                // calls below age these particles.
                smoke.Enabled = false;
                for (int i = 0; i < 10; i++)
                {
                    smoke.AddParticle(Vector3.Zero, Vector3.Zero);
                }
                // Ten particles survive 2.9 seconds and are gone after 3.1, which brackets the
                // smoke lifetime. Adding 700 particles stops at 600 alive.
                smoke.Update(Frame(2.9));
                Assert.Equal(10, GameTests.Live(smoke));
                smoke.Update(Frame(0.2));
                Assert.Equal(0, GameTests.Live(smoke));
                for (int i = 0; i < 700; i++)
                {
                    smoke.AddParticle(Vector3.Zero, Vector3.Zero);
                }
                Assert.Equal(600, GameTests.Live(smoke));
            }
        }

        [Fact]
        public void Projectile_TrailsThenExplodesOnce()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                yield return 3;
                ParticleSystem explosion = h.Get<ParticleSystem>("explosionParticles");
                ParticleSystem smoke = h.Get<ParticleSystem>("explosionSmokeParticles");
                ParticleSystem trail = h.Get<ParticleSystem>("projectileTrailParticles");
                // While Update returns true, the projectile only trails. The 0.2-second step ends
                // it with one burst of explosion fire and smoke, and a further Update returns
                // false without adding fire.
                Projectile projectile = new Projectile(explosion, smoke, trail, new Vector3(0, 550, -500));
                Assert.True(projectile.Update(Frame(0.1)));
                Assert.True(GameTests.Live(trail) > 0);
                Assert.Equal(0, GameTests.Live(explosion));
                Assert.False(projectile.Update(Frame(0.2)));
                int fire = GameTests.Live(explosion);
                Assert.True(fire > 0 && GameTests.Live(smoke) > 0);
                Assert.False(projectile.Update(Frame(0.1)));
                Assert.Equal(fire, GameTests.Live(explosion));
            }
        }

        /// <summary>
        /// Reads the cue's private _curSound, then that sound's _wave instance, and returns the
        /// volume actually applied to the playing wave.
        /// </summary>
        static float WaveVolume(Cue cue)
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            object sound = typeof(Cue).GetField("_curSound", Private).GetValue(cue);
            return ((SoundEffectInstance)sound.GetType().GetField("_wave", Private).GetValue(sound)).Volume;
        }
    }
}
