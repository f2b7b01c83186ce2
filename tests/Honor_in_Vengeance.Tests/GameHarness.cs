using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Honor_in_Vengeance.Tests
{
    /// <summary>
    /// Runs the real Game1 in its own loop with the virtual pad plugged in. A scenario is a coroutine
    /// run after each of Game1's updates: it yields how many frames to let pass.
    /// </summary>
    public class GameHarness
    {
        /// <summary>
        /// Public, NonPublic, Instance and Static together let one lookup find a field whatever its
        /// access and whether it is static.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

        public readonly Game1 game;
        public readonly VirtualGamePad pad;
        public int frames;
        public bool finished;

        GameHarness(Game1 game, VirtualGamePad pad)
        {
            this.game = game;
            this.pad = pad;
        }

        /// <summary>
        /// Runs a scenario to its end (or until the game quits); bought marks the game bought through the stand-in.
        /// </summary>
        public static GameHarness Run(Func<GameHarness, IEnumerable<int>> scenario, bool bought = false, int maxFrames = 3000)
        {
            // Every run is trial unless it asks to be bought. The finally block puts trial back,
            // so a test that buys mid-run cannot leave the full version on for the next test.
            Guide.IsTrialMode = !bought;
            // The game runs in the test process, so without this a gamer signed in by an earlier
            // test would still be signed in.
            Array.Clear(Gamer.SignedInGamers.gamers);
            Game1 game = new Game1();
            // The pad is made after Game1, so SDL is already started when the virtual controller
            // attaches.
            GameHarness harness = new GameHarness(game, new VirtualGamePad());
            // The scenario is a lazy iterator, so none of its code runs until the driver's first
            // update.
            Driver driver = new Driver(game, harness, scenario(harness).GetEnumerator(), maxFrames);
            game.Components.Add(driver);
            try
            {
                game.Run();
            }
            finally
            {
                harness.pad.Dispose();
                // Keep OpenAL up for the next game: shut down, it would hand this game's buffer and source
                // ids to the next one while their finalizers still delete them. Stop the sounds instead.
                Type pool = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool");
                // The list is copied first because stopping an instance may take it out of the
                // pool's list during the loop.
                foreach (SoundEffectInstance sound in new List<SoundEffectInstance>((List<SoundEffectInstance>)pool.GetField("_playingInstances", Private).GetValue(null)))
                {
                    sound.Stop();
                }
                FieldInfo soundState = typeof(SoundEffect).GetField("_systemState", Private);
                soundState.SetValue(null, System.Enum.ToObject(soundState.FieldType, 0));
                game.Dispose();
                // Only one Game at a time: drop the disposed GL contexts (MonoGame issue 7353).
                FieldInfo contexts = typeof(GraphicsDevice).GetField("_disposeContexts", Private);
                // The clear happens under the lock object kept beside the list, so it cannot
                // interleave with other code holding that lock.
                lock (typeof(GraphicsDevice).GetField("_disposeContextsLock", Private).GetValue(null))
                {
                    ((IList)contexts.GetValue(null)).Clear();
                }
                Guide.IsTrialMode = true;
            }
            // The scenario's error is rethrown only after all cleanup. ExceptionDispatchInfo keeps
            // the stack trace from inside the scenario.
            if (driver.error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(driver.error).Throw();
            }
            return harness;
        }

        #region Game1's state

        public T Get<T>(string field)
        {
            // An unknown field name makes GetField return null, so a misspelt name fails here with
            // a NullReferenceException.
            return (T)typeof(Game1).GetField(field, Private).GetValue(game);
        }

        public void Set(string field, object value)
        {
            typeof(Game1).GetField(field, Private).SetValue(game, value);
        }

        /// <summary>
        /// Reads a field of a bullet in one of Game1's bullet lists.
        /// </summary>
        public T GetBullet<T>(string listField, int index, string field)
        {
            object bullet = Get<IList>(listField)[index];
            // GetField without binding flags finds only public fields of the bullet.
            return (T)bullet.GetType().GetField(field).GetValue(bullet);
        }

        /// <summary>
        /// Sets a field of a bullet in one of Game1's bullet lists.
        /// </summary>
        public void SetBullet(string listField, int index, string field, object value)
        {
            IList bullets = Get<IList>(listField);
            object bullet = bullets[index];
            bullet.GetType().GetField(field).SetValue(bullet, value);
            // If a bullet is a struct, the indexer handed back a boxed copy. Writing it back is
            // what changes the list.
            bullets[index] = bullet;
        }

        public string Mode
        {
            get { return Get<string>("gameMode"); }
        }

        public ChaseCameraSample.Ship Ship
        {
            get { return Get<ChaseCameraSample.Ship>("ship"); }
        }

        public Enemy[] Enemies
        {
            get { return Get<Enemy[]>("enemyList"); }
        }

        public int Count(string listField)
        {
            return ((IList)typeof(Game1).GetField(listField, Private).GetValue(game)).Count;
        }

        /// <summary>
        /// Names of the cues the audio engine is playing.
        /// </summary>
        public List<string> Playing()
        {
            AudioEngine engine = Get<AudioEngine>("engine");
            IList cues = (IList)typeof(AudioEngine).GetField("ActiveCues", Private).GetValue(engine);
            List<string> names = new List<string>();
            foreach (Cue cue in cues)
            {
                if (cue.IsPlaying)
                {
                    names.Add(cue.Name);
                }
            }
            return names;
        }

        public void AssertCue(string field, string name, bool playing = true)
        {
            Cue cue = Get<Cue>(field);
            Assert.Equal(name, cue.Name);
            Assert.Equal(playing, cue.IsPlaying);
        }

        #endregion

        #region Input

        /// <summary>
        /// Each half lasts 3 updates, 6 in all. The release lets a second Tap be seen as a new
        /// press.
        /// </summary>
        public IEnumerable<int> Tap(Buttons button)
        {
            pad.Press(button);
            yield return 3;
            pad.Release(button);
            yield return 3;
        }

        public void PressKey(Keys key)
        {
            // Nothing in the harness removes the key again.
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", Private).GetValue(null);
            keys.Add(key);
        }

        #endregion

        #region Getting there

        /// <summary>
        /// Ends the splash at once (through Game1's fade) and presses Start: the main menu with an active pad.
        /// </summary>
        public IEnumerable<int> ToMainMenu()
        {
            yield return 3;
            // With endSplashScreen at 1 the splash is fading out. An alpha of 1 leaves almost none
            // of the fade to run.
            Set("splashAlpha", new Color(255, 255, 255, 1));
            Set("endSplashScreen", 1);
            yield return 2;
            foreach (int wait in Tap(Buttons.Start)) yield return wait;
        }

        /// <summary>
        /// Play, a difficulty, and the opening scene cut short: the battle.
        /// </summary>
        public IEnumerable<int> ToBattle(bool hardcore = false, bool triggerPulled = true)
        {
            foreach (int wait in ToMainMenu()) yield return wait;
            foreach (int wait in Tap(Buttons.A)) yield return wait;
            if (hardcore)
            {
                foreach (int wait in Tap(Buttons.DPadDown)) yield return wait;
            }
            foreach (int wait in Tap(Buttons.A)) yield return wait;
            // This cuts the opening scene short. The assert below checks that the next updates
            // reach the battle.
            Set("endofIntroScene", 1);
            yield return 2;
            Assert.Equal("gameMode", Mode);
            if (triggerPulled)
            {
                // One full pull turns on enemy damage; the tests show none before it. Pass false
                // to keep the player unhurt.
                pad.SetRightTrigger(1);
                yield return 3;
                pad.SetRightTrigger(0);
                yield return 3;
            }
            // Let the battle's fade-in end (the pause waits for it).
            yield return 52;
        }

        /// <summary>
        /// Leaves one enemy, at rest and facing the player's start, at a place in the ship's frame; the others are gone.
        /// </summary>
        public void OnlyEnemy(Vector3 shipSpaceOffset, int health)
        {
            // Enemy 0 is always the one kept, so the list must not be empty.
            Enemy[] enemies = Enemies;
            for (int i = 1; i < enemies.Length; i++)
            {
                enemies[i].isActive = false;
            }
            Set("numOfAliveEnemies", 1);
            // Reset comes first so it cannot undo the fields set after it.
            enemies[0].Reset();
            // The offset is in the ship's frame: Ship.World turns it into a world position.
            enemies[0].position = Vector3.Transform(shipSpaceOffset, Ship.World);
            enemies[0].health = health;
            enemies[0].thrust = 0;
            // Large timers keep the enemy from changing speed or direction during a test.
            enemies[0].speedTimer = 10000;
            enemies[0].directionTimer = 10000;
            enemies[0].isActive = true;
        }

        /// <summary>
        /// Brings the kill count to one short of a number and rams the one enemy left, on 1 health, to reach it.
        /// </summary>
        public IEnumerable<int> RamTheLastEnemy(int kills)
        {
            // Example: kills 36 sets the count to 35, and ramming the last enemy makes it 36.
            Set("enemiesDestroyed", kills - 1);
            // An enemy 400 above the ship in its frame is close enough to collide on the next
            // update.
            OnlyEnemy(new Vector3(0, 400, 0), 1);
            yield return 3;
        }

        #endregion

        /// <summary>
        /// The component that steps the scenario after each of Game1's updates.
        /// </summary>
        class Driver : GameComponent
        {
            readonly GameHarness harness;
            readonly IEnumerator<int> scenario;
            readonly int maxFrames;
            int wait;
            public Exception error;

            public Driver(Game game, GameHarness harness, IEnumerator<int> scenario, int maxFrames)
                : base(game)
            {
                this.harness = harness;
                this.scenario = scenario;
                this.maxFrames = maxFrames;
            }

            public override void Update(GameTime gameTime)
            {
                harness.frames++;
                // A yield of n resumes the scenario n updates later. Example: 3 returns early
                // twice and steps on the third. A yield of 0 or 1 steps on the very next update.
                if (--wait > 0)
                {
                    return;
                }
                try
                {
                    // The limit is checked only when the scenario is due to step, so a long final
                    // wait can overrun it.
                    if (harness.frames > maxFrames)
                    {
                        throw new TimeoutException("The scenario did not end in " + maxFrames + " frames.");
                    }
                    if (scenario.MoveNext())
                    {
                        wait = scenario.Current;
                        return;
                    }
                    // This is set only when the scenario runs out. A game that quits itself, or an
                    // error, leaves it false.
                    harness.finished = true;
                }
                catch (Exception e)
                {
                    error = e;
                }
                // The run ends on a finished scenario, an error or a timeout alike.
                Game.Exit();
            }
        }
    }
}
