/*
 * Drives the real Game1 through scripted scenarios, one per part of the game. Each scenario is a
 * local iterator: every yielded number is a wait handed to GameHarness.Run, and the loops that
 * yield 1 per frame show the unit is frames. Between waits, the scenario reads and writes game
 * fields by name through h.Get and h.Set. Helpers such as ToMainMenu, ToBattle, Tap and
 * RamTheLastEnemy are iterators of waits too, so a scenario forwards each of their values with
 * foreach before it asserts. Runs stay in trial mode unless bought: true is passed. A test that
 * expects the game to quit asserts that the run did not finish.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
using Xunit;

namespace Honor_in_Vengeance.Tests
{
    /// <summary>
    /// One test for each part of the game, each through the real Game1 and the virtual pad.
    /// </summary>
    public class GameTests
    {
        [Fact]
        public void Start_LoadsEverythingAndEscapeQuits()
        {
            IEnumerable<int> Scenario(GameHarness h)
            {
                // Two frames let the game initialise and load its content before any loaded field
                // is read.
                yield return 2;
                GraphicsDeviceManager graphics = h.Get<GraphicsDeviceManager>("graphics");
                Assert.True(graphics.IsFullScreen);
                Assert.Equal(new Point(1280, 720), new Point(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight));
                Assert.Equal(4, h.game.Components.OfType<ParticleSystem>().Count());
                Assert.NotNull(h.Get<WaveBank>("waveBank"));
                // Each of these models must have loaded at least one mesh.
                foreach (string model in new[] { "ghoul", "eris", "cobra", "skyboxModel", "morena" })
                {
                    Assert.NotEmpty(h.Get<Model>(model).Meshes);
                }
                Assert.NotNull(h.Get<SpriteFont>("spriteFont"));
                Assert.Equal(1280, h.Get<Texture2D>("splashScreen").Width);
                // Escape is held for 30 frames. If the game quits in that time the scenario never
                // reaches its end, which is what the assert on finished below checks.
                h.PressKey(Keys.Escape);
                yield return 30;
            }
            Assert.False(GameHarness.Run(Scenario).finished);
        }

        [Fact]
        public void Splash_FadesInThenOutToTheMainMenuMusic()
        {
            // Run is called above the local function's declaration, which C# allows for local
            // functions.
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                yield return 3;
                Assert.Equal("splashScreen", h.Mode);
                // Three frames in, the splash has only begun to fade in, so alpha is still between
                // 1 and 10.
                Assert.InRange(h.Get<Color>("splashAlpha").A, 1, 10);
                // Alpha is pushed close to full to skip the slow fade-in. Eight frames later the
                // fade has turned round: endSplashScreen is 1 and alpha is falling but still above
                // 240.
                h.Set("splashAlpha", new Color(255, 255, 255, 250));
                yield return 8;
                Assert.Equal(1, h.Get<int>("endSplashScreen"));
                Assert.InRange(h.Get<Color>("splashAlpha").A, 240, 254);
                // Alpha near zero lets the fade-out finish within four frames and hand over to the
                // main menu and its music.
                h.Set("splashAlpha", new Color(255, 255, 255, 3));
                yield return 4;
                Assert.Equal("mainMenu", h.Mode);
                h.AssertCue("music", "menumusic");
            }
        }

        [Fact]
        public void MainMenu_StartSignsInAndPlayOpensDifficulty()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                // After ToMainMenu, Player One is signed in under the operating-system user name,
                // that pad is the active controller, and the start sound plays.
                foreach (int wait in h.ToMainMenu()) yield return wait;
                Assert.Equal(1, h.Get<int>("activeControllerSet"));
                Assert.Equal(PlayerIndex.One, h.Get<PlayerIndex>("activeController"));
                Assert.Equal(System.Environment.UserName, Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
                Assert.Contains("startpressed", h.Playing());
                // Right moves from item 1 to item 2 with a menumove sound, and left moves back to
                // 1. A on item 1 opens difficulty selection.
                foreach (int wait in h.Tap(Buttons.DPadRight)) yield return wait;
                Assert.Equal(2, h.Get<int>("selectedMenuItem"));
                Assert.Contains("menumove", h.Playing());
                foreach (int wait in h.Tap(Buttons.DPadLeft)) yield return wait;
                Assert.Equal(1, h.Get<int>("selectedMenuItem"));
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.Equal("difficultySelection", h.Mode);
                // Entering difficulty selection loads a 64-pixel-wide gamer picture.
                Assert.Equal(64, h.Get<Texture2D>("gamerPicture").Width);
            }
        }

        [Fact]
        public void Difficulty_TrialLocksHardcoreAndNormalStartsTheScene()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToMainMenu()) yield return wait;
                // A opens difficulty selection. In trial, Down stays on item 1 because hardcore is
                // locked, so the next A starts Normal, which is difficulty 1, and the intro music
                // begins.
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                foreach (int wait in h.Tap(Buttons.DPadDown)) yield return wait;
                Assert.Equal(1, h.Get<int>("selectedMenuItem"));
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.Equal("openingScene", h.Mode);
                Assert.Equal(1, h.Get<int>("difficulty"));
                h.AssertCue("music", "introscenebgmusic");
            }
        }

        [Fact]
        public void OpeningScene_PagesThenTheBattleBegins()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToMainMenu()) yield return wait;
                // The first A opens difficulty selection. The second picks Normal and starts the
                // opening scene, whose first text page is fading in.
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.StartsWith("The year is 2313", h.Get<string>("screenText"));
                Assert.True(h.Get<Color>("introColor").A > 0);
                // In trial mode A does not skip before the first trigger pull.
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.Equal("openingScene", h.Mode);
                // An introTimer of 1 runs out within two frames, which moves textLine from 1 to 2.
                h.Set("introTimer", 1);
                yield return 2;
                Assert.Equal(2, h.Get<int>("textLine"));
                h.Set("textLine", 6);
                h.Set("introTimer", 1);
                yield return 2;
                Assert.Equal("gameMode", h.Mode);
                // On Normal the ship starts with 6 health. The first wave of 150 enemies spawns
                // between 59000 and 80000 units ahead of the ship along -Z.
                Assert.Equal(6, h.Ship.health);
                Assert.Equal(150, h.Get<int>("numOfAliveEnemies"));
                Assert.All(h.Enemies, e => Assert.InRange(e.position.Z - h.Ship.Position.Z, -80000, -59000));
                h.AssertCue("playerEngine", "player_idle");
                h.AssertCue("music", "Battle Theme");
            }
        }

        [Fact]
        public void Flight_StickSteersTriggerPushesCameraFollows()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                // With triggerPulled: false, firstPlayThrough stays 1. The trigger pull below is
                // what clears it to 0 and plays voice cue 2.
                foreach (int wait in h.ToBattle(triggerPulled: false)) yield return wait;
                Assert.Equal(1, h.Get<int>("firstPlayThrough"));
                h.pad.SetLeftStick(new Vector2(1, 0));
                h.pad.SetRightTrigger(1);
                yield return 30;
                Assert.True(h.Ship.Direction.X > 0.3f);
                // After 30 frames of full trigger, the speed along the heading is above 1000, and
                // the engine cue has switched to accelerate.
                Assert.True(Vector3.Dot(h.Ship.Velocity, h.Ship.Direction) > 1000);
                h.AssertCue("playerEngine", "player_accelerate");
                h.AssertCue("VO", "2");
                Assert.Equal(0, h.Get<int>("firstPlayThrough"));
                ChaseCameraSample.ChaseCamera camera = h.Get<ChaseCameraSample.ChaseCamera>("camera");
                // After the update, the chase camera's target and the 3D audio listener both sit
                // on the ship.
                Assert.Equal(h.Ship.Position, camera.ChasePosition);
                Assert.Equal(h.Ship.Position, h.Get<Microsoft.Xna.Framework.Audio.AudioListener>("audioListener").Position);
                // Releasing the stick and trigger switches the engine cue back to idle within
                // three frames.
                h.pad.SetRightTrigger(0);
                h.pad.SetLeftStick(Vector2.Zero);
                yield return 3;
                h.AssertCue("playerEngine", "player_idle");
            }
        }

        [Fact]
        public void Shooting_BulletsKillAnEnemyWithAnExplosion()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                // OnlyEnemy leaves a single enemy, with the given health, at the given place.
                h.OnlyEnemy(new Vector3(60, 550, -9000), 2);
                h.pad.Press(Buttons.A);
                // While A is held for 40 frames, the highest number of bullets alive at once must
                // stay between 2 and 5. Two hits kill the 2-health enemy.
                int most = 0;
                for (int frame = 0; frame < 40; frame++)
                {
                    yield return 1;
                    most = System.Math.Max(most, h.Count("bulletList"));
                }
                h.pad.Release(Buttons.A);
                Assert.InRange(most, 2, 5);
                Assert.Equal(1, h.Get<int>("enemiesDestroyed"));
                Assert.Contains(h.Playing(), n => n == "explosion1" || n == "explosion2");
                // The last one of the wave is gone: a new wave came.
                Assert.Equal(150, h.Get<int>("numOfAliveEnemies"));
                // Twenty frames later the kill's projectile has gone, but its explosion fire and
                // smoke particles are still alive.
                yield return 20;
                Assert.Equal(0, h.Count("projectiles"));
                Assert.True(Live(h.Get<ParticleSystem>("explosionParticles")) > 0);
                Assert.True(Live(h.Get<ParticleSystem>("explosionSmokeParticles")) > 0);
                // A bullet that runs out on the frame it meets an enemy hits it and goes, alone.
                h.Get<System.Collections.IList>("bulletList").Clear();
                h.OnlyEnemy(new Vector3(0, 0, 30000), 2);
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.Equal(1, h.Count("bulletList"));
                // Two positions one frame apart give the bullet's per-frame step. Placing the
                // enemy one step further on puts it where the bullet lands on the next frame.
                Vector3 from = h.GetBullet<Vector3>("bulletList", 0, "position");
                yield return 1;
                Vector3 to = h.GetBullet<Vector3>("bulletList", 0, "position");
                h.Enemies[0].position = to + (to - from);
                // A timer of 100 makes the bullet expire on that same frame. The hit must still
                // count, taking the enemy from 2 to 1 health, and the list must end empty.
                h.SetBullet("bulletList", 0, "timer", 100);
                yield return 1;
                Assert.Equal(0, h.Count("bulletList"));
                Assert.Equal(1, h.Enemies[0].health);
            }
        }

        [Fact]
        public void Enemies_FireAtThePlayerAndHurtOnlyAfterTheFirstTriggerPull()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle(triggerPulled: false)) yield return wait;
                // A lone enemy with 3 health, far ahead, gets 50 frames in which to shoot.
                h.OnlyEnemy(new Vector3(0, 0, -30000), 3);
                int most = 0;
                HashSet<int> canons = new HashSet<int>();
                for (int frame = 0; frame < 50; frame++)
                {
                    yield return 1;
                    most = System.Math.Max(most, h.Count("enemyBulletList"));
                    // Recording canon every frame shows that shots come from both of the enemy's
                    // guns, 1 and 2.
                    canons.Add(h.Enemies[0].canon);
                }
                Assert.True(most > 0);
                Assert.Equal(new HashSet<int> { 1, 2 }, canons);
                // Before the first trigger pull, playerIsANoob keeps the ship at 6 health.
                // Clearing it lets the next 50 frames of fire do harm.
                Assert.Equal(6, h.Ship.health);
                h.Set("playerIsANoob", 0);
                yield return 50;
                Assert.True(h.Ship.health < 6);
                // An enemy bullet that runs out on the frame it hits the ship costs one health and goes, alone.
                System.Collections.IList bullets = h.Get<System.Collections.IList>("enemyBulletList");
                while (bullets.Count > 1) bullets.RemoveAt(0);
                // lastEnemyBulletTime at double.MaxValue keeps new shots out of the list, so only
                // the one bullet kept above is tracked.
                h.Set("lastEnemyBulletTime", double.MaxValue);
                h.Ship.health = 6;
                Vector3 from = h.GetBullet<Vector3>("enemyBulletList", 0, "position");
                yield return 1;
                Vector3 to = h.GetBullet<Vector3>("enemyBulletList", 0, "position");
                // The bullet is moved one step short of a point 400 above the ship, so its next
                // step lands there on the frame its timer runs out.
                h.SetBullet("enemyBulletList", 0, "position", h.Ship.Position + Vector3.Up * 400 - (to - from));
                h.SetBullet("enemyBulletList", 0, "timer", 100);
                yield return 1;
                Assert.Equal(5, h.Ship.health);
                Assert.Equal(0, h.Count("enemyBulletList"));
                // On 1 health the ship trails smoke from above and behind it, an enemy from above it.
                h.pad.SetLeftStick(new Vector2(1, 0.5f));
                yield return 30;
                h.pad.SetLeftStick(Vector2.Zero);
                yield return 2;
                ParticleSystem smoke = h.Get<ParticleSystem>("smokePlumeParticles");
                // At 1 health, the ship and the enemy each emit smoke on the next frame: particle
                // 0 within 20 units of (0, 500, 600) in ship space, and particle 1 within 20 units
                // of a point 500 above the enemy.
                h.Ship.health = 1;
                h.Enemies[0].health = 1;
                yield return 1;
                Assert.InRange(Vector3.Distance(Particle(smoke, 0), Vector3.Transform(new Vector3(0, 500, 600), h.Ship.World)), 0, 20);
                Assert.InRange(Vector3.Distance(Particle(smoke, 1), h.Enemies[0].position + new Vector3(0, 500, 0)), 0, 20);
            }
        }

        [Fact]
        public void GameOver_ShipExplodesAndTheMainMenuReturns()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                h.Ship.health = 1;
                // An enemy 400 above the ship collides on the next frame, taking the ship from 1
                // to 0 health, spawning one projectile and stopping the engine cue.
                h.OnlyEnemy(new Vector3(0, 400, 0), 3);
                yield return 1;
                Assert.Equal(0, h.Ship.health);
                Assert.Equal(1, h.Count("projectiles"));
                Assert.False(h.Get<Cue>("playerEngine").IsPlaying);
                // Within 300 frames the game-over sequence returns to the main menu. That reset
                // zeroes the kill count and deactivates every enemy.
                yield return 300;
                Assert.Equal("mainMenu", h.Mode);
                Assert.Equal(0, h.Get<int>("enemiesDestroyed"));
                Assert.DoesNotContain(h.Enemies, e => e.isActive);
                h.AssertCue("music", "menumusic");
            }
        }

        [Fact]
        public void Pause_StartPausesAndExitEndsTheRun()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                foreach (int wait in h.Tap(Buttons.Start)) yield return wait;
                Assert.Equal("pauseMenu", h.Mode);
                Assert.Contains("pausemenuintro", h.Playing());
                Assert.True(h.Get<Cue>("music").IsPaused);
                Assert.False(h.Get<ParticleSystem>("explosionParticles").Enabled);
                h.Set("pauseMonitorPosition", new Vector2(0, 10));
                yield return 3;
                // Down selects item 2, Exit. A then leaves the pause menu for gameMode with the
                // ship's health at 0.
                foreach (int wait in h.Tap(Buttons.DPadDown)) yield return wait;
                Assert.Equal(2, h.Get<int>("selectedMenuItem"));
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.Equal("gameMode", h.Mode);
                Assert.Equal(0, h.Ship.health);
            }
        }

        [Fact]
        public void Transports_ComeAt36KillsInTheFullVersion()
        {
            GameHarness.Run(h => Scenario(h), bought: true);
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                // Health is set to 4 so that it can be checked afterwards: RamTheLastEnemy(36)
                // must not cost the ship any health.
                h.Ship.health = 4;
                foreach (int wait in h.RamTheLastEnemy(36)) yield return wait;
                Assert.Equal(36, h.Get<int>("enemiesDestroyed"));
                Assert.Equal(4, h.Ship.health);
                Assert.Equal(2, h.Get<int>("storyObjective"));
                h.AssertCue("VO", "5");
                // At 36 kills in the full version, every capitol ship becomes an active transport
                // with speed 3500. storyObjective moves to 2 and voice cue 5 plays.
                CapitolShip[] transports = h.Get<CapitolShip[]>("capitolList");
                Assert.All(transports, t => Assert.True(t.isActive && t.name == "transport" && t.transportSpeed == 3500));
                float z = transports[2].position.Z;
                // The third transport starts 1.1 to 1.21 million units along +Z from the ship, and
                // its Z falls over the next ten frames.
                Assert.InRange(z - h.Ship.Position.Z, 1100000, 1210000);
                yield return 10;
                Assert.True(transports[2].position.Z < z);
                // Vector3.Backward is +Z, so this puts the transport 19500 units along -Z from the
                // ship. Contact within two frames destroys the ship despite its 4 health.
                transports[2].position = h.Ship.Position - Vector3.Backward * 19500;
                yield return 2;
                Assert.Equal(0, h.Ship.health);
            }
        }

        [Fact]
        public void PurchaseScreen_StopsTheTrialAt36KillsAndStaysUnpaid()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                foreach (int wait in h.RamTheLastEnemy(36)) yield return wait;
                Assert.Equal("purchaseScreen", h.Mode);
                Assert.True(h.Get<Cue>("music").IsPaused);
                Assert.True(h.Get<Cue>("playerEngine").IsPaused);
                // With purchaseCoolDown at 0, A registers at once, but IsTrialMode stays true, so
                // the screen remains. Setting it false by hand moves the game to the pause menu
                // within two frames.
                h.Set("purchaseCoolDown", 0);
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.True(Guide.IsTrialMode);
                Assert.Equal("purchaseScreen", h.Mode);
                Guide.IsTrialMode = false;
                yield return 2;
                Assert.Equal("pauseMenu", h.Mode);
            }
        }

        [Fact]
        public void Credits_ScrollAfterTheLastKillThenTheMainMenu()
        {
            GameHarness.Run(h => Scenario(h), bought: true);
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                // At 63 kills, voice cue 7 plays and endTimer is set to 3000.
                foreach (int wait in h.RamTheLastEnemy(63)) yield return wait;
                h.AssertCue("VO", "7");
                Assert.Equal(3000, h.Get<int>("endTimer"));
                // With 71 kills and an endTimer of 1, the end fires on the next frame. It starts
                // the credits, plays cue 8 and deactivates every enemy.
                h.Set("enemiesDestroyed", 71);
                h.Set("endTimer", 1);
                yield return 2;
                Assert.Equal("credits", h.Mode);
                h.AssertCue("VO", "8");
                Assert.DoesNotContain(h.Enemies, e => e.isActive);
                yield return 300;
                h.AssertCue("music", "creditmusic");
                Assert.True(h.Get<Vector2>("creditsScroll").Y < 0);
                // Stopping the credit music ends the credits: within 60 frames the main menu and
                // its music return.
                h.Get<Cue>("music").Stop(AudioStopOptions.AsAuthored);
                yield return 60;
                Assert.Equal("mainMenu", h.Mode);
                h.AssertCue("music", "menumusic");
            }
        }

        [Fact]
        public void MainMenu_ExitQuits()
        {
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToMainMenu()) yield return wait;
                // Right selects item 2, Exit. A then quits the game, so the 30-frame wait never
                // completes.
                foreach (int wait in h.Tap(Buttons.DPadRight)) yield return wait;
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                yield return 30;
            }
            Assert.False(GameHarness.Run(Scenario).finished);
        }

        [Fact]
        public void FullVersion_HardcoreStartsOnFourHealthAndASkipsTheScene()
        {
            GameHarness.Run(h => Scenario(h), bought: true);
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToMainMenu()) yield return wait;
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                // In the full version Down reaches item 2, hardcore, which sets difficulty 2. The
                // next A skips the opening scene straight into battle, with the ship on 4 health.
                foreach (int wait in h.Tap(Buttons.DPadDown)) yield return wait;
                Assert.Equal(2, h.Get<int>("selectedMenuItem"));
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.Equal(2, h.Get<int>("difficulty"));
                foreach (int wait in h.Tap(Buttons.A)) yield return wait;
                Assert.Equal("gameMode", h.Mode);
                Assert.Equal(4, h.Ship.health);
            }
        }

        [Fact]
        public void Pause_StartResumesAndAPulledPadPauses()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                foreach (int wait in h.Tap(Buttons.Start)) yield return wait;
                // A second Start resumes the battle and unpauses the music.
                foreach (int wait in h.Tap(Buttons.Start)) yield return wait;
                Assert.Equal("gameMode", h.Mode);
                Assert.False(h.Get<Cue>("music").IsPaused);
                // Detaching the pad sends the game to the pause menu within five frames.
                h.pad.Detach();
                yield return 5;
                Assert.Equal("pauseMenu", h.Mode);
            }
        }

        [Fact]
        public void Enemies_CollisionsHurtAfterTheFirstTriggerPullAndTheHitEnemyEscapes()
        {
            GameHarness.Run(h => Scenario(h));
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle(triggerPulled: false)) yield return wait;
                // This enemy, placed 400 above the ship, overlaps it. While playerIsANoob is set,
                // two frames pass with neither side losing health.
                h.OnlyEnemy(new Vector3(0, 400, 0), 3);
                yield return 2;
                Assert.Equal(6, h.Ship.health);
                Assert.Equal(3, h.Enemies[0].health);
                // Once the flag is cleared, one collision costs each side one health and sets
                // accelerateEscape. Two frames later the enemy's thrust is above 0.5.
                h.Set("playerIsANoob", 0);
                yield return 1;
                Assert.Equal(5, h.Ship.health);
                Assert.Equal(2, h.Enemies[0].health);
                Assert.Equal(1, h.Enemies[0].accelerateEscape);
                yield return 2;
                Assert.True(h.Enemies[0].thrust > 0.5f);
            }
        }

        [Fact]
        public void PurchaseScreen_BQuits()
        {
            IEnumerable<int> Scenario(GameHarness h)
            {
                foreach (int wait in h.ToBattle()) yield return wait;
                foreach (int wait in h.RamTheLastEnemy(36)) yield return wait;
                Assert.Equal("purchaseScreen", h.Mode);
                // B on the purchase screen quits the game.
                h.pad.Press(Buttons.B);
                yield return 30;
            }
            Assert.False(GameHarness.Run(Scenario).finished);
        }

        /// <summary>
        /// Reads the private liveCount of a particle system by reflection. RuleTests uses it as
        /// well, which is why it is internal.
        /// </summary>
        internal static int Live(ParticleSystem system)
        {
            return (int)typeof(ParticleSystem).GetField("liveCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(system);
        }

        /// <summary>
        /// Reads the public position field of the particle at the given index in the system's
        /// private particles array, both through reflection.
        /// </summary>
        static Vector3 Particle(ParticleSystem system, int index)
        {
            object particle = ((System.Array)typeof(ParticleSystem).GetField("particles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(system)).GetValue(index);
            return (Vector3)particle.GetType().GetField("position").GetValue(particle);
        }
    }
}
