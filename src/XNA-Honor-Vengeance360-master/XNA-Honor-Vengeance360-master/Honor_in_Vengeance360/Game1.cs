/*
 * Runs a 3D space-combat game as one XNA Game subclass, driven by a string state machine in
 * gameMode: splash, main menu, difficulty selection, opening text scene, gameplay, pause, trial
 * purchase screen and credits. Update tests each mode with a separate if, in source order, so a
 * block that switches the mode lets later blocks handle the new mode in the same update. Draw
 * renders from the same fields. Gameplay keeps enemies, capital ships and both bullet lists in
 * fields that Update moves and collides and that Draw renders through the shared chase camera.
 * Audio cues, voice-overs tied to the kill count, and fade overlays are coordinated through
 * integer flags such as playVO, voInitialized, fadeIn and fadeOut.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Particle3DSample;
using ChaseCameraSample;
using System.Runtime.InteropServices;
using System.Threading;
#endregion

namespace Honor_in_Vengeance
{
    /// <summary>
    /// This is the main type for the game.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Fields
        /// <summary>
        /// Sets the size of enemyList and the number of enemies placed by each non-horde wave, so a
        /// normal wave fills the whole pool.
        /// </summary>
        public const int startingEnemies = 150;

        /// <summary>
        /// Owns the graphics device; Initialize uses it to request a 1280x720 full-screen back
        /// buffer before anything is loaded.
        /// </summary>
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Cached in LoadContent; the draw helpers set blend and depth state on it directly before
        /// each mesh or bullet quad.
        /// </summary>
        GraphicsDevice device;
        /// <summary>
        /// Shared by every 2D overlay in Draw; the font below renders all menu, story, pause,
        /// tutorial and credits text.
        /// </summary>
        SpriteBatch spriteBatch;
        SpriteFont spriteFont;
        /// <summary>
        /// Menu, overlay and bullet textures, all loaded once in LoadContent by asset name.
        /// </summary>
        Texture2D logo;
        Texture2D playGame;
        Texture2D exitGame;
        Texture2D bulletTexture;
        /// <summary>
        /// Drawn over everything only when debugMode is 1.
        /// </summary>
        Texture2D safeZone;
        Texture2D pauseResume;
        Texture2D pauseExit;
        Texture2D pauseScreen;
        Texture2D enemyBullet;
        /// <summary>
        /// Full-screen sprite tinted by fadeAlpha; its alpha is what every fade in and out changes.
        /// </summary>
        Texture2D fadeScreen;
        Texture2D splashScreen;
        /// <summary>
        /// Stays null until a signed-in gamer chooses Play on the main menu; the pause screen draws
        /// it only when gamer is non-null.
        /// </summary>
        Texture2D gamerPicture;
        Texture2D purchaseScreen;

        /// <summary>
        /// Previous and current pad state of activeController, shifted at the top of every Update
        /// so the pair always describes consecutive updates.
        /// </summary>
        GamePadState lastGamePadState = new GamePadState();
        GamePadState currentGamePadState = new GamePadState();

        
        // A simple abstract model of the ship shown in chase camera mode.
        Ship ship = new Ship();

        // The chase camera that defines where the scene is viewed from.
        ChaseCamera camera;

        /// <summary>
        /// music holds whichever background cue is current and is stopped before each replacement;
        /// playerEngine switches between the idle and accelerate cues; damagecue keeps the last
        /// damage warning so the critical warning can cut it off.
        /// </summary>
        Cue music;
        Cue playerEngine;
        Cue damagecue;
        Cue pauseMenuIntro;
        /// <summary>
        /// The current voice-over cue; it is null until the first voice-over is assigned, so reads
        /// of it in the gameplay and credits code check voInitialized first.
        /// </summary>
        Cue VO;
        Cue shipCollision;

        /// <summary>
        /// ghoul is drawn as the player's ship and its first mesh radius sizes the player's hit
        /// spheres; cobra is drawn for enemies and sizes their spheres; morena is drawn for
        /// transports and sizes every capital-ship sphere.
        /// </summary>
        Model ghoul;
        Model eris;
        Model cobra;
        Model skyboxModel;
        Model morena;

        /// <summary>
        /// XACT objects created in Initialize from the files under Content\Audio; every Cue in the
        /// game is fetched from soundBank by name.
        /// </summary>
        AudioEngine engine;
        SoundBank soundBank;
        WaveBank waveBank;
        /// <summary>
        /// Reused for every 3D-positioned cue: the emitter is moved to the sounding enemy and the
        /// listener to the player's ship before Apply3D.
        /// </summary>
        AudioEmitter audioEmitter = new AudioEmitter();
        AudioListener audioListener = new AudioListener();

        /// <summary>
        /// The three rows of opening-scene text, reassigned each update from textLine.
        /// </summary>
        String screenText;
        String screenText2;
        String screenText3;

        // The current high level mode of the game.
        String gameMode = "splashScreen";

        /// <summary>
        /// Press latch for A, Enter or Space: set while pressed, acted on and cleared once
        /// released, so a held button acts once; gameplay firing clears it every update instead.
        /// </summary>
        int aButtonPressed=0;
        /// <summary>
        /// Count of live enemies; SpawnEnemies adds one per enemy placed and each destruction
        /// subtracts one, and gameplay spawns a new wave when it falls to zero or below.
        /// </summary>
        public int numOfAliveEnemies = 0;
        /// <summary>
        /// Percentage shown on the pause screen, derived from ship.health and difficulty each
        /// gameplay update.
        /// </summary>
        int damagePercentage=0;
        /// <summary>
        /// One-based index of the highlighted item in whichever menu is active; each menu wraps it
        /// so it stays 1 or 2.
        /// </summary>
        int selectedMenuItem = 1;
        /// <summary>
        /// Set while a down or up input is held; the selection moves once the input is released and
        /// the flag is cleared, giving one step per press.
        /// </summary>
        int updateDownSelection = 0;
        int updateUpSelection = 0;
        /// <summary>
        /// Countdown for the current opening-scene line, reset to 1000 when the line changes; its
        /// value also decides when the line fades in, holds and fades out.
        /// </summary>
        int introTimer = 1000;
        /// <summary>
        /// Set to 1 after the sixth story line ends or when the player skips; the check that
        /// follows then starts gameplay.
        /// </summary>
        int endofIntroScene = 0;
        /// <summary>
        /// Story line being shown, from 1 to 6; it passes 7 only in the update that ends the scene.
        /// </summary>
        int textLine = 1;
        /// <summary>
        /// While 1, the main menu builds a fresh chase camera and clears it; every return to the
        /// menu sets it back to 1.
        /// </summary>
        int setupCameraMainMenu = 1;
        /// <summary>
        /// Press latch for Start or P, used both to enter and to leave pause on release.
        /// </summary>
        int pauseButtonPressed = 0;
        /// <summary>
        /// When 1, Draw overlays the safe-area texture.
        /// </summary>
        int debugMode = 0;
        /// <summary>
        /// Story stage: 1 until 36 kills, then 2, which spawns the transports and turns on their
        /// update, collisions and drawing.
        /// </summary>
        int storyObjective = 1;
        /// <summary>
        /// Wave number for horde mode; SpawnEnemies places 20 enemies per wave there.
        /// </summary>
        int hordeCurrentWave = 1;
        /// <summary>
        /// Set to 1 in Initialize; Update exits the game on any update where it is 0.
        /// </summary>
        int userResolutionValid = 0;
        /// <summary>
        /// Kills in the current run; the voice-overs at 8, 22, 36, 50 and 63, the healing and
        /// transports at 36, the trial cut-off and the credits after 71 all key off it.
        /// </summary>
        int enemiesDestroyed = 0;
        /// <summary>
        /// Stays 1 until the player first pulls the right trigger; while it is 1 enemy shots and
        /// rams do no damage, and in trial mode the opening scene cannot be skipped.
        /// </summary>
        int playerIsANoob = 1;
        /// <summary>
        /// 1 until the follow-up tutorial voice-over plays or the player quits from pause; while it
        /// is 1 the tutorial text is drawn and neither A nor Space fires.
        /// </summary>
        int firstPlayThrough = 1;
        /// <summary>
        /// Updates to wait on the purchase screen before A is accepted, counted down once per
        /// update there.
        /// </summary>
        int purchaseCoolDown = 250;

        // Timer controlling the rate at which projectiles are fired.
        TimeSpan timeToNextProjectile = TimeSpan.Zero;

        // Particle explosion system.
        ParticleSystem explosionParticles;
        /// <summary>
        /// Registered as game components in Initialize; Draw hands three of them the camera
        /// matrices before base.Draw renders them, and entering pause disables the explosion and
        /// smoke systems so they stop updating.
        /// </summary>
        ParticleSystem explosionSmokeParticles;
        ParticleSystem smokePlumeParticles;
        ParticleSystem projectileTrailParticles;

        Quaternion shipRotation = Quaternion.Identity;

        /// <summary>
        /// Player shots in flight; the firing code caps the list at five entries and each entry
        /// lives for 60 updates.
        /// </summary>
        List<Bullet> bulletList = new List<Bullet>();
        /// <summary>
        /// Total game time in milliseconds of the last player shot, for the 100 ms gap between
        /// shots.
        /// </summary>
        double lastBulletTime = 0;

        /// <summary>
        /// Shots from all enemies; each entry lives for 90 updates.
        /// </summary>
        List<EnemyBullet> enemyBulletList = new List<EnemyBullet>();
        /// <summary>
        /// A single timestamp shared by every enemy, so across the whole fleet at most one shot is
        /// fired per 350 ms.
        /// </summary>
        double lastEnemyBulletTime = 0;

        Random random = new Random();
        /// <summary>
        /// Fixed pool of enemy slots reused by every wave; isActive marks which slots are live, and
        /// all loops walk the full length.
        /// </summary>
        Enemy[] enemyList = new Enemy[startingEnemies];
        /// <summary>
        /// Three slots, filled with three transports at story stage 2 or with one capital ship at
        /// stage 3.
        /// </summary>
        CapitolShip[] capitolList = new CapitolShip[3];

        /// <summary>
        /// Player collision sphere, rebuilt each gameplay update 400 units above the ship with 37
        /// times the ghoul mesh radius; ram and capital-ship tests compare against it.
        /// </summary>
        BoundingSphere drawingSphere;
        /// <summary>
        /// Part spheres of the transport or capital ship under test, rebuilt for each active ship
        /// every update.
        /// </summary>
        BoundingSphere drawingSphere2;
        BoundingSphere drawingSphere3;
        BoundingSphere drawingSphere4;
        BoundingSphere drawingSphere5;

        /// <summary>
        /// Offset of the pause panel; it starts at y 650 and rises 5 per update to 0, taking 130
        /// updates.
        /// </summary>
        Vector2 pauseMonitorPosition;
        /// <summary>
        /// Vertical shift added to every credits line; it falls by 1 per update until it reaches
        /// -3190.
        /// </summary>
        Vector2 creditsScroll;

        /// <summary>
        /// Direction of the highlight pulse: 0 raises flashingColor.R by 5, 1 lowers it, flipping
        /// at 255 and 0, so a full cycle takes 102 updates.
        /// </summary>
        int flashDown = 0;
        /// <summary>
        /// Set to 2000 when play starts and lowered by 10 per update after death, so the game-over
        /// text shows for 200 updates before the fade starts.
        /// </summary>
        int gameToMenuTimer = 0;
        /// <summary>
        /// Fade control: fadeActive draws the overlay, fadeIn raises fadeAlpha.A by 5 per update up
        /// to 255 and fadeOut lowers it by 5 down to 0, each taking 51 updates from end to end.
        /// </summary>
        int fadeActive = 0;
        int fadeIn = 0;
        int fadeOut = 0;
        /// <summary>
        /// When 1, wave size grows with hordeCurrentWave; starting a new game from difficulty
        /// selection sets it to 0.
        /// </summary>
        int hordeModeTrue = 0;
        /// <summary>
        /// Request flag: set at each kill milestone and by the first trigger pull; the voice-over
        /// block picks the cue for the current kill count and clears it.
        /// </summary>
        int playVO = 1;
        /// <summary>
        /// Becomes 1 after the voice-over block first runs; from then on the code treats VO as
        /// assigned.
        /// </summary>
        int voInitialized = 0;
        /// <summary>
        /// Once 1, the first tutorial voice-over is no longer replayed at zero kills.
        /// </summary>
        int stopTutorialRepeat = 0;
        /// <summary>
        /// One-update request: the voice-over block sets it when the story reaches stage 2, and the
        /// next gameplay update calls SpawnCapitolShip and clears it.
        /// </summary>
        int spawnTransports = 0;
        /// <summary>
        /// Set to 3000 at 63 kills; once 71 kills are reached it drops by 1 per update and the
        /// credits start when it reaches 0.
        /// </summary>
        int endTimer = 0;
        /// <summary>
        /// 0 while the splash fades in, 1 while it fades out.
        /// </summary>
        int endSplashScreen = 0;
        /// <summary>
        /// 0 until some pad presses Start on the main menu; until then activeController keeps its
        /// default value of PlayerIndex.One.
        /// </summary>
        int activeControllerSet = 0;
        /// <summary>
        /// 0 means no choice yet; 1 is Normal with 6 starting health and 2 is Hardcore with 4.
        /// </summary>
        int difficulty = 0;

        /// <summary>
        /// Multiplies the per-update distance computed in Update, which sets how far shots move
        /// each update.
        /// </summary>
        float gameSpeed = 1.0f;
        /// <summary>
        /// When false, gameplay calls camera.Reset each update instead of camera.Update.
        /// </summary>
        bool cameraSpringEnabled = true;
        /// <summary>
        /// Assigned true just before each explosion check, so the explosion branch it guards runs
        /// on every kill.
        /// </summary>
        bool activeExplosion = true;

        /// <summary>
        /// Live explosion projectiles; UpdateExplosions adds them and UpdateProjectiles removes
        /// each one once its Update returns false.
        /// </summary>
        List<Projectile> projectiles = new List<Projectile>();

        /// <summary>
        /// Color of the opening text; only its alpha changes, fading each line in and out.
        /// </summary>
        Color introColor = Color.White;
        /// <summary>
        /// Tint of the fade overlay; alpha 0 is fully transparent and 255 fully covers the screen.
        /// </summary>
        Color fadeAlpha = new Color(255, 255, 255, 0);
        /// <summary>
        /// Tint of the splash image; its alpha rises from 0 to 255 and back.
        /// </summary>
        Color splashAlpha = new Color(255, 255, 255, 0);

        /// <summary>
        /// Pad chosen on the main menu; input, presence, the gamer lookup and the marketplace all
        /// use it.
        /// </summary>
        PlayerIndex activeController;
        /// <summary>
        /// Keyboard snapshots shifted each update like the pad states, giving keyboard equivalents
        /// of the menu and gameplay buttons.
        /// </summary>
        KeyboardState currentKeyboardState = new KeyboardState();
        KeyboardState lastKeyboardState = new KeyboardState();
        /// <summary>
        /// Signed-in gamer on activeController, refreshed every update once a controller is chosen;
        /// each presence update and the pause screen treat null as nobody signed in.
        /// </summary>
        SignedInGamer gamer;
        GamerProfile profile;


        /// <summary>
        /// Tint for the highlighted menu item; Cyan starts with R at 0, so pulsing R moves the tint
        /// between cyan and white.
        /// </summary>
        Color flashingColor = Color.Cyan;

        /// <summary>
        /// BasicEffect shared by the camera-facing bullet quads in DrawBullets and
        /// DrawEnemyBullets.
        /// </summary>
        BasicEffect quadEffect;
        /// <summary>
        /// Position, normal and texture coordinate at byte offsets 0, 12 and 24, as each Vector3
        /// takes 12 bytes, for a 32-byte vertex.
        /// </summary>
        VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Extra pad snapshot re-read from activeController during gameplay to switch engine sounds
        /// and to detect the first trigger pull.
        /// </summary>
        GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

        /// <summary>
        /// P/Invoke declaration of the Win32 MessageBox function from user32.dll.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern UInt32 MessageBox(
        IntPtr hWnd, String text, String caption, UInt32 type);


        #endregion

        #region Constructors

        /// <summary>
        /// Creates the graphics manager and adds GamerServicesComponent, which the Gamer, Guide and
        /// profile calls in Update and Draw rely on.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            Components.Add(new GamerServicesComponent(this));
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Applies the display mode, registers the particle systems, creates the audio engine and
        /// banks and sets default listener and emitter frames; base.Initialize at the end is what
        /// leads XNA to call LoadContent.
        /// </summary>
        protected override void Initialize()
        {            
                // Always 1 here, so the block below runs; if it were 0 Update would exit on the
                // first update.
                userResolutionValid = 1;
            if (userResolutionValid == 1)
            {
                graphics.IsFullScreen = true;
                graphics.PreferredBackBufferWidth = 1280;
                graphics.PreferredBackBufferHeight = 720;
                // ApplyChanges commits the size now, so viewport sizes read later, such as the
                // camera aspect ratio of 1280/720 (about 1.78), match the back buffer.
                graphics.ApplyChanges();

                

                // Create some particle systems and add them to the components list.
                explosionParticles = new ExplosionParticleSystem(this, Content);
                explosionSmokeParticles = new ExplosionSmokeParticleSystem(this, Content);
                projectileTrailParticles = new ProjectileTrailParticleSystem(this, Content);
                smokePlumeParticles = new SmokePlumeParticleSystem(this, Content);

                // Set the draw order so the explosions and projectile
                // trails will be drawn before the camera model. The particle
                // system class sorts all the particle systems by this value.
                smokePlumeParticles.DrawOrder = 100;
                explosionSmokeParticles.DrawOrder = 200;
                projectileTrailParticles.DrawOrder = 300;
                explosionParticles.DrawOrder = 400;

                // Registering the systems makes base.Update and base.Draw update and render them;
                // their DrawOrder values decide the order among them.
                Components.Add(explosionParticles);
                Components.Add(explosionSmokeParticles);
                Components.Add(smokePlumeParticles);
                Components.Add(projectileTrailParticles);

                // The wave bank must exist for cues from the sound bank to find their wave data,
                // which is why it is kept in a field.
                engine = new AudioEngine(@"Content\Audio\Honor in Vengeance audio engine.xgs");
                soundBank = new SoundBank(engine, @"Content\Audio\Sound Bank.xsb");
                waveBank = new WaveBank(engine, @"Content\Audio\Wave Bank.xwb");

                // Listener faces +Z and the emitter -Z so they start facing each other; gameplay
                // replaces the listener's frame with the ship's every update.
                audioListener.Forward = Vector3.UnitZ;
                audioListener.Up = Vector3.UnitY;

                audioEmitter.Forward = -1 * Vector3.UnitZ;
                audioEmitter.Up = Vector3.UnitY;

                base.Initialize();
            }
        }        

        #endregion

        #region Load Content

        /// <summary>
        /// Creates the sprite batch, caches the device and loads every texture, font and model by
        /// asset name before the first Update runs.
        /// </summary>
        protected override void LoadContent()
        {

            spriteBatch = new SpriteBatch(GraphicsDevice);

            device = graphics.GraphicsDevice;            

            logo = Content.Load<Texture2D>("logo");
            playGame = Content.Load<Texture2D>("start");

            exitGame = Content.Load<Texture2D>("exit");

            bulletTexture = Content.Load<Texture2D>("bullet");

            safeZone = Content.Load<Texture2D>("SafeArea720");

            pauseResume = Content.Load<Texture2D>("pauseresume");

            pauseExit = Content.Load<Texture2D>("pauseexit");

            pauseScreen = Content.Load<Texture2D>("pausescreen");
            enemyBullet = Content.Load<Texture2D>("enemybullet");
            fadeScreen = Content.Load<Texture2D>("fadescreen");
            splashScreen = Content.Load<Texture2D>("splash");
            purchaseScreen = Content.Load<Texture2D>("purchasescreen");
            spriteFont = Content.Load<SpriteFont>("LucidaSans");

            ghoul = Content.Load<Model>("ghoul");
            eris = Content.Load<Model>("eris");
            cobra = Content.Load<Model>("cobrainterceptor");
            skyboxModel = Content.Load<Model>("skybox");
            morena = Content.Load<Model>("morena");

            // One effect reused for all bullet quads; the draw helpers set its matrices and
            // texture every frame before use.
            quadEffect = new BasicEffect(graphics.GraphicsDevice);

            vertexDeclaration = new VertexDeclaration(new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));
        }

        #endregion

        #region Unload Content
        /// <summary>
        /// Nothing is released here; assets loaded through Content stay with the ContentManager.
        /// </summary>
        protected override void UnloadContent()
        {
        }
        #endregion

        #region Update

        /// <summary>
        /// This game's Update() method.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // Shift pad and keyboard snapshots so each mode's press-then-release checks compare
            // this update with the last.
            lastGamePadState = currentGamePadState;
            // Before a controller is chosen activeController holds its default value, so this
            // reads pad one.
            currentGamePadState = GamePad.GetState(activeController);

            lastKeyboardState = currentKeyboardState;
            currentKeyboardState = Keyboard.GetState();

            // Refresh the gamer each update so signing in or out on the chosen pad is seen by the
            // presence and pause code.
            if (activeControllerSet == 1) 
            {
                gamer = Gamer.SignedInGamers[activeController];
            }

            // Escape quits from any mode.
            if (currentKeyboardState.IsKeyDown(Keys.Escape) || userResolutionValid == 0)
                this.Exit();

            // Per-update travel distance for shots: at 1/60 s per update and gameSpeed 1 it is
            // about 833 units, and both bullet updates double it to about 1667.
            float elapsedTime =
                (float)gameTime.ElapsedGameTime.TotalSeconds * gameSpeed * 50000;

            if(gameMode=="splashScreen")
            {
                // Rich presence is set every update in every mode, each time guarded by the null
                // gamer check.
                if(gamer !=null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.WaitingInLobby;
                }
                // Splash fade: alpha rises 1 per update to 255, then falls back to 0, about 510
                // updates in all, before the menu starts.
                if(endSplashScreen == 0)
                {
                    if(splashAlpha.A < 255)
                    {
                        splashAlpha.A += 1;
                    }
                    if (splashAlpha.A == 255)
                    {
                        endSplashScreen = 1;
                    }                    
                }
                if(endSplashScreen == 1)
                {
                    if (splashAlpha.A != 0)
                    {
                        splashAlpha.A -= 1;
                    }
                    if (splashAlpha.A == 0)
                    {
                        // music is first assigned here; each later mode change stops it before
                        // replacing it.
                        music = soundBank.GetCue("menumusic");
                        music.Play();
                        gameMode = "mainMenu";
                    }
                }
            }
            //-----------------------MAIN MENU MODE --------------------------------
            if (gameMode == "mainMenu")
            {
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.AtMenu;
                }

                // Build the menu camera once per visit: it sits 2000 up and 3500 back from the
                // ship and looks at a point 150 above it, with near and far planes of 10 and
                // 1,000,000.
                if (setupCameraMainMenu == 1)
                {
                    camera = new ChaseCamera();

                    camera.DesiredPositionOffset = new Vector3(0.0f, 2000.0f, 3500.0f);
                    camera.LookAtOffset = new Vector3(0.0f, 150.0f, 0.0f);

                    camera.NearPlaneDistance = 10.0f;
                    camera.FarPlaneDistance = 1000000.0f;

                    // Viewport ratio; at 1280x720 it is 16/9, about 1.78.
                    camera.AspectRatio = (float)graphics.GraphicsDevice.Viewport.Width / graphics.GraphicsDevice.Viewport.Height;

                    // Point the camera at the ship before Reset so Reset starts from the ship's
                    // current pose.
                    UpdateCameraChaseTarget();

                    camera.Reset();

                    setupCameraMainMenu = 0;
                }

                // The ship keeps moving while the menu shows, and the skybox is drawn centred on
                // it.
                ship.MoveRight(gameTime);

                // Until a controller is chosen, the first of pads one to four showing Start claims
                // the game; if nobody is signed in on it the sign-in guide opens with one pane.
                if (activeControllerSet == 0)
                {
                    for (PlayerIndex number = PlayerIndex.One; number <= PlayerIndex.Four; number++)
                    {
                        if (GamePad.GetState(number).Buttons.Start == ButtonState.Pressed)
                        {
                            activeController = number;
                            gamer = Gamer.SignedInGamers[number];
                            activeControllerSet = 1;
                            if (gamer == null)
                            {
                                Guide.ShowSignIn(1, false);
                            }
                            Cue startPressed = soundBank.GetCue("startpressed");
                            startPressed.Play();
                            break;
                        }
                    }
                }

                // Menu input runs only after a controller is chosen. D-pad right or the Right key
                // steps to the next item and left to the previous; on the thumbstick, pushing
                // right steps back and left steps forward.
                if (activeControllerSet == 1)
                {                    
                    // While a fade is active the A latch is cleared each update, so a press during
                    // the fade is dropped.
                    if (fadeActive == 1) { aButtonPressed = 0; }
                    if (currentGamePadState.DPad.Right == ButtonState.Pressed ||
                        currentKeyboardState.IsKeyDown(Keys.Right))
                    {
                        updateDownSelection = 1;
                    }
                    if (currentGamePadState.DPad.Left == ButtonState.Pressed ||
                        currentKeyboardState.IsKeyDown(Keys.Left))
                    {
                        updateUpSelection = 1;
                    }
                    if (currentGamePadState.ThumbSticks.Left.X > 0)
                    {
                        updateUpSelection = 1;
                    }
                    if (currentGamePadState.ThumbSticks.Left.X < 0)
                    {
                        updateDownSelection = 1;
                    }
                    // The step happens on release with the stick centred; the press only set the
                    // flag, so one press moves one item.
                    if (currentGamePadState.DPad.Right == ButtonState.Released && updateDownSelection == 1 && currentGamePadState.ThumbSticks.Left.X == 0 &&
                        currentKeyboardState.IsKeyUp(Keys.Right))
                    {
                        selectedMenuItem++;
                        Cue menuMoveSelection = soundBank.GetCue("menumove");
                        menuMoveSelection.Play();
                        updateDownSelection = 0;
                        // Restart the pulse at R 0 so the newly selected item begins from cyan.
                        flashingColor.R = 0;
                        flashDown = 0;
                    }

                    if (currentGamePadState.DPad.Left == ButtonState.Released && updateUpSelection == 1 && currentGamePadState.ThumbSticks.Left.X == 0 &&
                        currentKeyboardState.IsKeyUp(Keys.Left))
                    {
                        selectedMenuItem--;
                        Cue menuMoveSelection = soundBank.GetCue("menumove");
                        menuMoveSelection.Play();
                        updateUpSelection = 0;
                        flashingColor.R = 0;
                        flashDown = 0;
                    }

                    if (currentGamePadState.Buttons.A == ButtonState.Pressed ||
                        currentKeyboardState.IsKeyDown(Keys.Enter))
                    {
                        aButtonPressed = 1;
                    }
                    // On release, item 1 loads the gamer picture for the pause screen and goes to
                    // difficulty selection, and item 2 exits the game.
                    if (currentGamePadState.Buttons.A == ButtonState.Released && aButtonPressed == 1 && currentKeyboardState.IsKeyUp(Keys.Enter))
                    {
                        if (selectedMenuItem == 1)
                        {
                            if (gamer != null)
                            {
                                profile = gamer.GetProfile();
                                // Texture2D.FromStream decodes the profile picture stream into a
                                // texture on the device.
                                gamerPicture = Texture2D.FromStream(GraphicsDevice, profile.GetGamerPicture());
                            }
                            gameMode = "difficultySelection";
                            Cue startPressed = soundBank.GetCue("startpressed");
                            startPressed.Play();
                        }
                        if (selectedMenuItem == 2)
                        {
                            this.Exit();
                        }
                        aButtonPressed = 0;
                    }
                    // Wrap the two items: stepping past 2 returns to 1 and stepping below 1
                    // returns to 2.
                    if (selectedMenuItem > 2)
                    {
                        selectedMenuItem = 1;
                        flashingColor.R = 0;
                        flashDown = 0;
                    }
                    if (selectedMenuItem < 1)
                    {
                        selectedMenuItem = 2;
                        flashingColor.R = 0;
                        flashDown = 0;
                    }
                    // Pulse R by 5 per update: from 0 to 255 takes 51 updates, then the direction
                    // flips and it falls back.
                    if (flashDown == 0)
                    {
                        flashingColor.R += 5;
                    }
                    if (flashDown == 1)
                    {
                        flashingColor.R -= 5;
                    }
                    if (flashingColor.R >= 255)
                    {
                        flashDown = 1;
                    }
                    if (flashingColor.R <= 0)
                    {
                        flashDown = 0;
                    }

                    // Finish a fade-out started on return from gameplay or credits; 255 is a
                    // multiple of 5, so alpha lands exactly on 0 and the overlay is switched off.
                    if (fadeOut == 1 && fadeAlpha.A >= 5)
                    {
                        fadeAlpha.A -= 5;
                    }
                    if (fadeOut == 1 && fadeAlpha.A <= 0)
                    {
                        fadeOut = 0;
                        fadeActive = 0;

                    }
                }
            }
            //-----------------------DIFFICULTY SELECTION MODE --------------------------
            if (gameMode == "difficultySelection")
            {
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.WaitingInLobby;
                }

                // A difficulty chosen in an earlier update starts the story: text alpha starts at
                // 0 and the intro music replaces the menu theme. This test runs before the input
                // handling below, so the switch happens one update after the choice.
                if (difficulty > 0)
                {
                    introColor.A = 0;
                    hordeModeTrue = 0;
                    music.Stop(AudioStopOptions.AsAuthored);
                    music = soundBank.GetCue("introscenebgmusic");
                    music.Play();
                    gameMode = "openingScene";
                }
                // Releasing A after a press picks the highlighted difficulty; Enter sets the latch
                // too, but only the pad's A state is tested for release.
                if (currentGamePadState.Buttons.A == ButtonState.Released && aButtonPressed == 1)
                {
                    if (selectedMenuItem == 1)
                    {
                        difficulty = 1;
                    }
                    if (selectedMenuItem == 2)
                    {
                        difficulty = 2;
                    }
                    aButtonPressed = 0;
                }
                // Here the D-pad and the stick's vertical axis move the selection, while the
                // keyboard still uses the Right and Left keys.
                if (currentGamePadState.DPad.Down == ButtonState.Pressed ||
                    currentKeyboardState.IsKeyDown(Keys.Right))
                {
                    updateDownSelection = 1;
                }
                if (currentGamePadState.DPad.Up == ButtonState.Pressed ||
                currentKeyboardState.IsKeyDown(Keys.Left))
                {
                    updateUpSelection = 1;
                }
                if (currentGamePadState.ThumbSticks.Left.Y > 0)
                {
                    updateUpSelection = 1;
                }
                if (currentGamePadState.ThumbSticks.Left.Y < 0)
                {
                    updateDownSelection = 1;
                }
                if (currentGamePadState.DPad.Down == ButtonState.Released && updateDownSelection == 1
                    && currentGamePadState.ThumbSticks.Left.Y == 0 &&
                    currentKeyboardState.IsKeyUp(Keys.Right))
                {
                    selectedMenuItem++;
                    Cue menuMoveSelection = soundBank.GetCue("menumove");
                    menuMoveSelection.Play();
                    updateDownSelection = 0;
                    flashingColor.R = 0;
                    flashDown = 0;
                }

                if (currentGamePadState.DPad.Up == ButtonState.Released && updateUpSelection == 1
                    && currentGamePadState.ThumbSticks.Left.Y == 0 &&
                    currentKeyboardState.IsKeyUp(Keys.Left))
                {
                    selectedMenuItem--;
                    Cue menuMoveSelection = soundBank.GetCue("menumove");
                    menuMoveSelection.Play();
                    updateUpSelection = 0;
                    flashingColor.R = 0;
                    flashDown = 0;
                }
                // Wrap the two difficulties the same way as the main menu.
                if (selectedMenuItem <= 0)
                {
                    selectedMenuItem = 2;
                }
                if (selectedMenuItem >= 3)
                {
                    selectedMenuItem = 1;
                }

                // Trial mode pins the selection to Normal; Draw shows Hardcore greyed out.
                if (Guide.IsTrialMode == true && selectedMenuItem == 2) { selectedMenuItem = 1; }

                if (currentGamePadState.Buttons.A == ButtonState.Pressed ||
                    currentKeyboardState.IsKeyDown(Keys.Enter))
                {
                    aButtonPressed = 1;
                }
                if (flashDown == 0)
                {
                    flashingColor.R += 5;
                }
                if (flashDown == 1)
                {
                    flashingColor.R -= 5;
                }
                if (flashingColor.R >= 255)
                {
                    flashDown = 1;
                }
                if (flashingColor.R <= 0)
                {
                    flashDown = 0;
                }

                // Same fade-out completion as on the main menu.
                if (fadeOut == 1 && fadeAlpha.A >= 5)
                {
                    fadeAlpha.A -= 5;
                }
                if (fadeOut == 1 && fadeAlpha.A <= 0)
                {
                    fadeOut = 0;
                    fadeActive = 0;

                }

            }
            //-----------------------SHIP SELECTION MODE --------------------------
            if (gameMode == "shipSelection")
            {
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.WaitingInLobby;
                }
            }
            //-----------------------OPENING SCENES MODE --------------------------
            if (gameMode == "openingScene")
            {
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.WatchingCutscene;
                }

                if (textLine == 1) 
                { 
                    screenText = "The year is 2313, Earth is slowly collapsing from lack of natural resources,"; 
                    screenText2 = "corrupted governments, and horrible natural disasters caused by the 21st";
                    screenText3 = "Century's mistreatment of the Earth's environment.";
                }
                if (textLine == 2) 
                { 
                    screenText = "In an attempt to gather new resources, prevent population crowding and in"; 
                    screenText2 = "the hope of gaining mass profits, the UN voted to establish a human colony";
                    screenText3 = "on the planet Mars.";
                }
                if (textLine == 3) 
                { 
                    screenText = "Shortly after the Martian colony became prosperous, Earth began to harshly";
                    screenText2 = "mistreat the colony by restricting trade and putting into effect outrageous";
                    screenText3 = "taxes on goods, making these goods profitless for the Martians."; 
                }
                if (textLine == 4) 
                { 
                    screenText = "Feeling like slaves to Earth's hunger for money and power, the Martians";
                    screenText2 = "began putting together a secret army in hopes of someday rebelling against";
                    screenText3 = "Earth's monarchy over Mars."; 
                }
                if (textLine == 5) 
                {
                    screenText = "Two hours ago scanners picked up an Earth battle fleet en route to Mars.";
                    screenText2 = "";
                    screenText3 = "";
                }
                if (textLine == 6) 
                {
                    screenText = "Their goal: Eliminate the Martian Army and all Martian resistance attempts.";
                    screenText2 = "";
                    screenText3 = "";
                }
                if (textLine == 7) { screenText = ""; }

                // Each line lasts 1000 updates: alpha climbs 1 per update while the timer is above
                // 500, reaching 255 after 255 updates, holds, then falls 1 per update once the
                // timer is 300 or less, reaching 0 within those last 300 updates.
                introTimer -= 1;
                if (introTimer > 500)
                {
                    if (introColor.A < 255)
                    {
                        introColor.A += 1;
                    }
                }
                if (introTimer <= 300)
                {
                    if (introColor.A > 0)
                    {
                        introColor.A -= 1;
                    }
                }
                if (introTimer <= 0)
                {
                    if (textLine == 6) { endofIntroScene = 1; }
                    textLine += 1;
                    introTimer = 1000;
                    introColor.A = 0;
                }
                // Start gameplay: reset ship and camera, set starting health by difficulty, fade
                // in from a fully opaque overlay over 51 updates, restore the story flags, fill
                // the enemy pool and switch to the engine and battle music cues.
                if (endofIntroScene == 1)
                {
                    gameMode = "gameMode";
                    ship.Reset();
                    UpdateCameraChaseTarget();
                    camera.Reset(); 
                    if (difficulty == 2) { ship.health = 4; } else { ship.health = 6; }
                    gameToMenuTimer = 2000;
                    fadeOut = 1;
                    fadeActive = 1;
                    fadeAlpha.A = 255;
                    storyObjective = 1;
                    stopTutorialRepeat = 0;
                    playVO = 1;

                    SpawnEnemies();
                    // At story stage 1 SpawnCapitolShip places nothing, as its branches act only
                    // at stages 2 and 3.
                    SpawnCapitolShip();
                    creditsScroll.Y = 0;

                    playerEngine = soundBank.GetCue("player_idle");
                    playerEngine.Play();

                    

                    music.Stop(AudioStopOptions.AsAuthored);
                    music = soundBank.GetCue("Battle Theme");
                    music.Play();
                }

                // Skipping the intro is allowed outside trial mode, or in trial mode once the
                // player has pulled the trigger in an earlier game.
                if (Guide.IsTrialMode == false || (Guide.IsTrialMode == true && playerIsANoob == 0))
                {
                    if (currentGamePadState.Buttons.A == ButtonState.Pressed ||
                    currentKeyboardState.IsKeyDown(Keys.Enter))
                    {
                        aButtonPressed = 1;
                    }
                }

                // Release after a press marks the scene finished; the endofIntroScene check above
                // is in an earlier position, so gameplay begins on the next update.
                if (currentGamePadState.Buttons.A == ButtonState.Released && aButtonPressed == 1)
                {
                    endofIntroScene = 1;
                    aButtonPressed = 0;
                }
            }
            //-----------------------GAME MODE --------------------------
            if (gameMode == "gameMode")
            {
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.InCombat;
                }

                // Ship movement and the camera target only change while the player is alive;
                // shots, enemies and the camera keep updating after death.
                if (ship.health > 0)
                {
                    ship.Update(gameTime, activeController);
                    UpdateCameraChaseTarget();
                }
                

                // Both shot lists move by the frame-scaled distance and are tested for hits before
                // the enemies update.
                UpdateBulletPositions(elapsedTime, gameTime);
                UpdateEnemyBulletPositions(elapsedTime, gameTime);

                if (cameraSpringEnabled)
                    camera.Update(gameTime);
                else
                    camera.Reset();

                // Finishes the fade-in from the opaque overlay that each game starts with.
                if (fadeActive == 1) 
                { 
                    if (fadeOut == 1 && fadeAlpha.A >= 5)
                    {
                        fadeAlpha.A -= 5;
                    }
                    if (fadeOut == 1 && fadeAlpha.A <= 0)
                    {
                        fadeOut = 0;
                        fadeActive = 0;

                    }
                }

                //Damage ship damage text based on damage/health taken
                if (difficulty == 1)
                {
                    // Normal maps health 6, 5, 4, 3, 2 to 100, 90, 70, 50 and 30 percent; Hardcore
                    // maps 4, 3, 2 to 100, 60 and 30; health 1 gives 10 percent below.
                    if (ship.health == 6) { damagePercentage = 100; } else
                    if (ship.health == 5) { damagePercentage = 90; } else
                    if (ship.health == 4) { damagePercentage = 70; } else
                    if (ship.health == 3) { damagePercentage = 50; } else
                    if (ship.health == 2) { damagePercentage = 30; }
                }

                if (difficulty == 2)
                {
                    if (ship.health == 4) { damagePercentage = 100; } else
                    if (ship.health == 3) { damagePercentage = 60; } else
                    if (ship.health == 2) { damagePercentage = 30; }
                }

                // At 1 health the player trails smoke from the offset (0, 500, 600) in the ship's
                // frame.
                if (ship.health == 1)
                {

                    UpdateSmokePlume(ship.Position, new Vector3(0.0f, 500.0f, 600.0f), true);
                    damagePercentage = 10;
                }
                                
                // Death: stop any voice-over, lower gameToMenuTimer by 10 per update (2000 gives
                // 200 updates), then raise the overlay to opaque over 51 updates and reset the run
                // once it is fully opaque.
                if (ship.health <= 0)
                {
                    //Game Over - Return to Main Menu
                    if (voInitialized == 1) 
                    { if (VO.IsPlaying == true) { VO.Stop(AudioStopOptions.AsAuthored); } }
                    gameToMenuTimer -= 10;
                    if (gameToMenuTimer <= 0)
                    {
                        fadeActive = 1;
                        fadeIn = 1;
                    }
                    if (fadeIn == 1 && fadeAlpha.A <= 250)
                    {
                        fadeAlpha.A += 5;
                    }

                    // Fully opaque: go back to the main menu with fadeOut set so the menu fades
                    // back in, rebuild the menu camera, clear both shot lists and every enemy and
                    // capital-ship slot, stop the engine and switch to the menu music.
                    if (fadeIn == 1 && fadeAlpha.A >= 255)
                    {
                        fadeIn = 0;
                        fadeOut = 1;
                        difficulty = 0;
                        gameMode = "mainMenu";
                        selectedMenuItem = 1;
                        introTimer = 1000;
                        endofIntroScene = 0;
                        pauseButtonPressed = 0;
                        textLine = 1;
                        ship.Reset();
                        setupCameraMainMenu = 1;
                        enemiesDestroyed = 0;
                        aButtonPressed = 0;                        
                        enemyBulletList.Clear();
                        bulletList.Clear();
                        for (int i = 0; i < enemyList.Length; i++)
                        {
                            enemyList[i].isActive = false;
                        }
                        for (int i = 0; i < capitolList.Length; i++)
                        {
                            capitolList[i].isActive = false;
                        } 
                        if (playerEngine.IsPlaying == true)
                        {
                            playerEngine.Stop(AudioStopOptions.AsAuthored);
                        }
                        music.Stop(AudioStopOptions.AsAuthored);

                        music = soundBank.GetCue("menumusic");
                        music.Play();
                    }
                }

                // Engine sound follows the right trigger: any pull swaps the idle cue for the
                // accelerate cue and full release swaps back, only while alive and while the
                // current cue is playing.
                gamePadState = GamePad.GetState(activeController);
                if (gamePadState.Triggers.Right > 0)
                {
                    if (playerEngine.Name == "player_idle" && playerEngine.IsPlaying == true && ship.health >= 1)
                    {
                        playerEngine.Stop(AudioStopOptions.AsAuthored);
                        playerEngine = soundBank.GetCue("player_accelerate");
                        playerEngine.Play();
                    }
                }
                if (gamePadState.Triggers.Right == 0)
                {
                    if (playerEngine.Name == "player_accelerate" && playerEngine.IsPlaying == true && ship.health >= 1)
                    {
                        playerEngine.Stop(AudioStopOptions.AsAuthored);
                        playerEngine = soundBank.GetCue("player_idle");
                        playerEngine.Play();
                    }
                }

                // The listener takes the ship's pose every update so 3D cues are placed relative
                // to the player.
                audioListener.Position = ship.Position;
                audioListener.Velocity = ship.Velocity;
                audioListener.Up = ship.Up;
                audioListener.Forward = ship.Direction;

                // When the last enemy is gone a new wave fills the pool; in horde mode the wave
                // counter rises after spawning, so it sizes the following wave.
                if (numOfAliveEnemies <= 0)
                {
                    SpawnEnemies();
                    if (hordeModeTrue == 1){hordeCurrentWave += 1;}
                }

                for (int i = 0; i < enemyList.Length; i++)
                {
                    if (enemyList[i].isActive)
                    {
                        // Enemy.Update gets the current thrust; an enemy at 1 health also emits
                        // smoke 500 units above its position.
                        enemyList[i].Update(gameTime, enemyList[i].thrust);
                        if (enemyList[i].health == 1)
                        {
                            UpdateSmokePlume(enemyList[i].position, new Vector3(0.0f, 500.0f, 0.0f), false);
                        }
                        // An enemy fires only when a ray from it along its heading hits a sphere
                        // of 80 times the ghoul mesh radius around the player, so only enemies
                        // pointed at the player shoot.
                        var ray = new Ray(enemyList[i].position, enemyList[i].direction);
                        var bounds = new BoundingSphere(ship.Position, ghoul.Meshes[0].BoundingSphere.Radius * 80f);
                        float? distance = ray.Intersects(bounds);

                        if (distance.HasValue)
                        {
                            double seconds = gameTime.TotalGameTime.TotalMilliseconds;
                            // The 350 ms gap uses the shared lastEnemyBulletTime, so it limits the
                            // fleet's combined rate of fire.
                            if (seconds - lastEnemyBulletTime > 350)
                            {
                                // Alternate between two muzzle points in the enemy's own frame,
                                // (660, 650, -500) and (-740, 650, -500); CreateWorld moves the
                                // chosen one to world space from the enemy's position and heading.
                                Vector3 bulletPosition = Vector3.Zero;
                                if (enemyList[i].canon == 1)
                                {
                                    bulletPosition = new Vector3(660.0f, 650.0f, -500.0f);
                                }
                                if (enemyList[i].canon == 2)
                                {
                                    bulletPosition = new Vector3(-740.0f, 650.0f, -500.0f);
                                }

                                Matrix world = Matrix.CreateWorld(enemyList[i].position, enemyList[i].direction, Vector3.Up);
                                bulletPosition = Vector3.Transform(bulletPosition, world);
                                EnemyBullet temp;
                                temp.position = bulletPosition;
                                temp.direction = enemyList[i].direction;
                                // 9000 less 100 per update gives 90 updates of flight.
                                temp.timer = 9000;
                                enemyBulletList.Add(temp);
                                if (enemyList[i].canon == 1)
                                {
                                    enemyList[i].canon = 2;
                                }
                                else
                                {
                                    enemyList[i].canon = 1;
                                }
                                
                                // Pick one of two laser cues at random, place it at the enemy for
                                // 3D sound and lower its Volume variable to -21 while a voice-over
                                // plays.
                                Cue enemyBullet;
                                if(random.Next(0,2) ==1)
                                {
                                    enemyBullet = soundBank.GetCue("woklaser4");
                                } else
                                {
                                    enemyBullet = soundBank.GetCue("woklaser6");
                                }
                                
                                audioEmitter.Position = enemyList[i].position;
                                audioListener.Position = ship.Position;
                                if (voInitialized == 1)
                                {
                                    if (VO.IsPlaying == true)
                                    {
                                        enemyBullet.SetVariable("Volume", -21.0f);
                                    }
                                }
                                enemyBullet.Apply3D(audioListener, audioEmitter);
                                enemyBullet.Play();
                                // engine.Update lets the audio engine process the new cue and its
                                // 3D settings right away.
                                engine.Update();

                                lastEnemyBulletTime = seconds;
                            }
                        }

                        // Behaviour timers count in updates: speedTimer always runs; during a turn
                        // the timer for the chosen direction runs, otherwise directionTimer does.
                        enemyList[i].speedTimer -= 1;

                        if (enemyList[i].changeDirection == 1)
                        {
                            if (enemyList[i].directionToChange == "right")
                            {
                                enemyList[i].rotationToRightTimer -= 1;
                            }
                            if (enemyList[i].directionToChange == "left")
                            {
                                enemyList[i].rotationToLeftTimer -= 1;
                            }
                            if (enemyList[i].directionToChange == "forward")
                            {
                                enemyList[i].rotationToFrontTimer -= 1;
                            }
                        }
                        else
                        {
                            enemyList[i].directionTimer -= 1;
                        }

                        // After a ram the surviving enemy flees: thrust grows 0.5 per update until
                        // it reaches 4.0, then drops to 0.9; from 0.7 that takes 7 updates (1.2,
                        // 1.7, 2.2, 2.7, 3.2, 3.7, 4.2).
                        if (enemyList[i].accelerateEscape == 1)
                        {
                            enemyList[i].thrust += 0.5f;
                        }

                        if (enemyList[i].thrust >= 4.0f && enemyList[i].accelerateEscape == 1)
                        {
                            enemyList[i].accelerateEscape = 0;
                            enemyList[i].thrust = 0.9f;
                        }

                        // When speedTimer runs out a new thrust from 0.5 to 0.9 is picked and the
                        // timer restarts at 200 to 599. Each else-if draws its own number, and the
                        // last else gives 0.7 when none matched.
                        if (enemyList[i].speedTimer<=0)
                        {
                            if (random.Next(5) == 0)
                            {
                                enemyList[i].thrust = 0.5f;
                            }
                            else if (random.Next(5) == 1)
                            {
                                enemyList[i].thrust = 0.6f;
                            }
                            else if (random.Next(5) == 2)
                            {
                                enemyList[i].thrust = 0.7f;
                            }
                            else if (random.Next(5) == 3)
                            {
                                enemyList[i].thrust = 0.8f;
                            }
                            else if (random.Next(5) == 4)
                            {
                                enemyList[i].thrust = 0.9f;
                            }
                            else
                            {
                                enemyList[i].thrust = 0.7f;
                            }
                            enemyList[i].speedTimer = random.Next(200, 600);
                        }

                        // A reset request gives a fresh wait of 50 to 249 updates before the next
                        // turn.
                        if (enemyList[i].resetDirectionTimer == true)
                        {
                            enemyList[i].directionTimer = random.Next(50, 250);
                            enemyList[i].resetDirectionTimer = false;
                        }

                        // An enemy that is not turning and whose last direction equals the pending
                        // one has its wait cut to 0, so a new turn is chosen below in the same
                        // update.
                        if (enemyList[i].changeDirection == 0 && enemyList[i].lastDirection == enemyList[i].directionToChange)
                        {
                            enemyList[i].directionTimer = 0;
                        }

                        // Choose a turn: from forward go right or left, from a side go forward or
                        // to the other side. A quarter turn gets a 65-update timer and a turn from
                        // one side to the other gets 130. The two tests draw separate numbers, so
                        // one update may set neither or both, the later one winning.
                        if (enemyList[i].directionTimer <= 0 && enemyList[i].changeDirection == 0)
                        {
                            if (enemyList[i].currentDirection == "forward")
                            {
                                if(random.Next(2) == 0)
                                {
                                    enemyList[i].directionToChange = "right";
                                    enemyList[i].changeDirection = 1;
                                    enemyList[i].rotationToRightTimer = 65;
                                }
                                if (random.Next(2) == 1)
                                {
                                    enemyList[i].directionToChange = "left";
                                    enemyList[i].changeDirection = 1;
                                    enemyList[i].rotationToLeftTimer = 65;
                                }
                            }
                            if (enemyList[i].currentDirection == "right")
                            {
                                if (random.Next(2) == 0)
                                {
                                    enemyList[i].directionToChange = "forward";
                                    enemyList[i].changeDirection = 1;
                                    enemyList[i].rotationToFrontTimer = 65;
                                }

                                if (random.Next(2) == 1)
                                {
                                    enemyList[i].directionToChange = "left";
                                    enemyList[i].changeDirection = 1;
                                    enemyList[i].rotationToLeftTimer = 130;
                                }
                            }
                            if (enemyList[i].currentDirection == "left")
                            {
                                if (random.Next(2) == 0)
                                {
                                    enemyList[i].directionToChange = "right";
                                    enemyList[i].changeDirection = 1;
                                    enemyList[i].rotationToRightTimer = 130;
                                }

                                if (random.Next(2) == 1)
                                {
                                    enemyList[i].directionToChange = "forward";
                                    enemyList[i].changeDirection = 1;
                                    enemyList[i].rotationToFrontTimer = 65;
                                }
                            }


                        }
                    }
                }

                // Explosion projectiles advance every gameplay update, whether or not anything was
                // destroyed this update.
                UpdateProjectiles(gameTime);



                // Player sphere: 37 times the ghoul mesh radius, centred 400 units above the ship;
                // UpdateEnemyBulletPositions builds the same sphere for shots.
                drawingSphere = new BoundingSphere(ship.Position, ghoul.Meshes[0].BoundingSphere.Radius * 37f);
                drawingSphere.Center = ship.Position + Vector3.Up * 400;
                // Ramming counts only while alive and after the tutorial flag is cleared. The
                // enemy sphere here is 30 times the cobra mesh radius, smaller than the 40 used
                // for shots, and fleeing enemies are skipped so one contact costs one health.
                for (int i = 0; i < enemyList.Length; i++)
                {
                    if (enemyList[i].isActive == true && ship.health > 0 && playerIsANoob == 0)
                    {
                        BoundingSphere drawingSphere2 = new BoundingSphere(enemyList[i].position, cobra.Meshes[0].BoundingSphere.Radius * 30f);
                        if (drawingSphere2.Intersects(drawingSphere) && enemyList[i].accelerateEscape == 0)
                        {
                            ship.health -= 1;
                            enemyList[i].health -= 1;

                            // Pick one of two collision cues and play it, lowered to -17 while a
                            // voice-over plays.
                            if (random.Next(0,2) == 1)
                            {
                                shipCollision = soundBank.GetCue("ship_collide");
                            } else
                            {
                                shipCollision = soundBank.GetCue("ship_collide_2");
                            }
                            
                            if (shipCollision.IsPlaying == false)
                            {
                                if (voInitialized == 1)
                                {
                                    if (VO.IsPlaying == true)
                                    {
                                        shipCollision.SetVariable("Volume", -17.0f);
                                    }
                                }
                                shipCollision.Play();
                            }

                            // A rammed enemy at 0 health explodes at a point 550 above and 500
                            // toward -Z from its position and counts as a kill; one that survives
                            // starts fleeing.
                            if (enemyList[i].health <= 0)
                            {
                                

                                
                                    activeExplosion = true;
                                

                                if (activeExplosion)
                                {
                                    // Zeroing the timer makes UpdateExplosions add exactly one
                                    // projectile, because its subtraction then leaves the timer at
                                    // or below zero.
                                    timeToNextProjectile = TimeSpan.Zero;
                                    Vector3 startPosition = enemyList[i].position;
                                    startPosition.Y = startPosition.Y + 550.0f;
                                    startPosition.Z = startPosition.Z - 500.0f;
                                    UpdateExplosions(gameTime, startPosition);

                                    Cue deathSound;
                                    if (random.Next(0, 2) == 1)
                                        deathSound = soundBank.GetCue("explosion1");
                                    else
                                        deathSound = soundBank.GetCue("explosion2");

                                    audioEmitter.Position = enemyList[i].position;
                                    audioListener.Position = ship.Position;
                                    if (voInitialized == 1)
                                    {
                                        if (VO.IsPlaying == true)
                                        {
                                            deathSound.SetVariable("Volume", -21.0f);
                                        }
                                    }
                                    deathSound.Apply3D(audioListener, audioEmitter);
                                    deathSound.Play();
                                    engine.Update();
                                }


                                numOfAliveEnemies -= 1;
                                enemiesDestroyed += 1;
                                enemyList[i].isActive = false;
                            }
                            else
                            {
                                enemyList[i].accelerateEscape = 1;
                            }

                            // Kill counts 8, 22, 36, 50 and 63 request the matching voice-over;
                            // the shot-kill code in UpdateBulletPositions repeats the same chain.
                            if (enemiesDestroyed == 8)
                            {
                                playVO = 1;
                            }
                            else
                            {
                                if (enemiesDestroyed == 22)
                                {
                                    playVO = 1;
                                }
                                else
                                {
                                    if (enemiesDestroyed == 36)
                                    {
                                        playVO = 1;
                                    }
                                    else
                                    {
                                        if (enemiesDestroyed == 50)
                                        {
                                            playVO = 1;
                                        }
                                        else
                                        {
                                            if (enemiesDestroyed == 63)
                                            {
                                                playVO = 1;
                                            }
                                        }
                                    }
                                }
                            }

                            // Damage warnings: the 50% cue at health 3 on Normal or 2 on Hardcore;
                            // the critical cue at 1, which first cuts off a playing 50% cue; and
                            // at 0 an explosion at the ship with the engine sound stopped.
                            if ((ship.health == 3 && difficulty == 1) || (ship.health == 2 && difficulty == 2))
                            {
                                damagecue = soundBank.GetCue("damage50%");
                                if (voInitialized == 1)
                                {
                                    if (VO.IsPlaying == true)
                                    {
                                        damagecue.SetVariable("Volume", -14.0f);
                                    }
                                }
                                damagecue.Play();
                            }
                            else
                            {
                                if (ship.health == 1)
                                {
                                    if(damagecue.IsPlaying == true && damagecue.Name == "damage50%"){ if (damagecue.Name != null){ damagecue.Stop(AudioStopOptions.Immediate);} }
                                    damagecue = soundBank.GetCue("criticaldamage");
                                    if (voInitialized == 1)
                                    {
                                        if (VO.IsPlaying == true)
                                        {
                                            damagecue.SetVariable("Volume", -14.0f);
                                        }
                                    }
                                    damagecue.Play();
                                }
                                else
                                {
                                    if (ship.health <= 0)
                                    {
                                        timeToNextProjectile = TimeSpan.Zero;
                                        Vector3 startPosition = ship.Position;
                                        startPosition.Y = startPosition.Y + 600.0f;
                                        startPosition.Z = startPosition.Z - 500.0f;
                                        UpdateExplosions(gameTime, startPosition);
                                        playerEngine.Stop(AudioStopOptions.AsAuthored);
                                        Cue deathSound;
                                        if (random.Next(0, 2) == 1)
                                            deathSound = soundBank.GetCue("explosion1");
                                        else
                                            deathSound = soundBank.GetCue("explosion2");
                                        deathSound.Play();
                                    }
                                }
                            }

                            // Only one ram is handled per update.
                            break;
                        }
                    }
                }

                // A or Space requests a shot, except while the first play-through's tutorial is
                // running.
                if (currentGamePadState.Buttons.A == ButtonState.Pressed && firstPlayThrough != 1 ||
                    currentKeyboardState.IsKeyDown(Keys.Space) && firstPlayThrough != 1)
                {
                    aButtonPressed = 1;
                }
                // Start, P, a disconnected pad or an open guide all request pause; the pause
                // itself happens once Start and P are both released.
                if (currentGamePadState.Buttons.Start == ButtonState.Pressed ||
                    currentKeyboardState.IsKeyDown(Keys.P) || !currentGamePadState.IsConnected || Guide.IsVisible) 
                {
                    pauseButtonPressed = 1;
                }
                // A shot fires when more than 100 ms have passed and the list holds at most 4, so
                // at most 5 are in flight. Holding A at 60 updates per second fires every 7th
                // update (116.7 ms), about 8.6 shots per second, until the cap is reached.
                if (aButtonPressed == 1 && ship.health > 0)
                {
                    double seconds = gameTime.TotalGameTime.TotalMilliseconds;
                    if (seconds - lastBulletTime > 100 && bulletList.Count <= 4)
                    {
                        // Muzzle point at (60, 550, -2000) in the ship's frame, moved to world
                        // space by ship.World.
                        Vector3 bulletPosition = new Vector3(60.0f, 550.0f, -2000.0f);
                        bulletPosition = Vector3.Transform(bulletPosition, ship.World);
                        Bullet temp;
                        temp.position = bulletPosition;
                        temp.direction = ship.Direction;
                        // 6000 less 100 per update gives 60 updates of flight; DrawBullets draws
                        // every shot 550 units wide.
                        temp.timer = 6000;
                        temp.size = 40;
                        bulletList.Add(temp);
                        Cue playerBullet = soundBank.GetCue("woklaser");
                        if (voInitialized == 1)
                        {
                            if (VO.IsPlaying == true)
                            {
                                playerBullet.SetVariable("Volume", -21.0f);
                            }
                        }
                        playerBullet.Play();
                        lastBulletTime = seconds;
                    }
                    aButtonPressed = 0;
                }

                // Enter pause on release, only while alive and with no fade running: particle
                // systems are disabled so explosions freeze, and engine, music and any voice-over
                // pause while the pause jingle plays.
                if (currentGamePadState.Buttons.Start == ButtonState.Released && pauseButtonPressed == 1 && currentKeyboardState.IsKeyUp(Keys.P)
                    && ship.health > 0 && fadeActive == 0)
                {
                    gameMode = "pauseMenu";
                    selectedMenuItem = 1;
                    pauseButtonPressed = 0;
                    // The pause panel starts 650 down and slides up from there.
                    pauseMonitorPosition.Y = 650;
                    explosionParticles.Enabled = false;
                    explosionSmokeParticles.Enabled = false;
                    smokePlumeParticles.Enabled = false;
                    flashingColor.R = 0;
                    flashDown = 0;
                    playerEngine.Pause();
                    music.Pause();
                    if (voInitialized == 1) { if (VO.IsPlaying == true) { VO.Pause(); } }
                    pauseMenuIntro = soundBank.GetCue("pausemenuintro");
                    pauseMenuIntro.Play();

                }

                gamePadState = GamePad.GetState(activeController);
                // The first right-trigger pull ends the tutorial state: damage is enabled, the
                // follow-up tutorial voice-over is requested and the first one will not replay.
                if (playerIsANoob == 1 && gamePadState.Triggers.Right > 0) { playerIsANoob = 0; playVO = 1; stopTutorialRepeat = 1; }

                // Transports requested by the voice-over block in the previous update spawn now,
                // with storyObjective already at 2.
                if (spawnTransports == 1) { SpawnCapitolShip(); spawnTransports = 0; }

                // Duck music and engine to -12 while a voice-over plays and restore them to 0 once
                // it stops.
                if (voInitialized == 1)
                {
                    if (VO.IsPlaying == true)
                    {
                        if (music.IsPlaying == true)
                        {
                            //Sets the volume of other cues when speech is playing. 
                            //Negative numbers decrease the volume. Positive numbers increase the volume. 
                            music.SetVariable("Volume", -12.0f);
                        }
                    }
                    else
                    {
                        music.SetVariable("Volume", 0.0f);
                    }

                    if (playerEngine.IsPlaying == true)
                    {
                        if (VO.IsPlaying == true)
                        {
                            //Sets the volume of other cues when speech is playing. 
                            //Negative numbers decrease the volume. Positive numbers increase the volume. 
                            playerEngine.SetVariable("Volume", -12.0f);
                        }
                        else
                        {
                            //Sets the volume of other cues when speech is playing. 
                            //Negative numbers decrease the volume. Positive numbers increase the volume. 
                            playerEngine.SetVariable("Volume", 0.0f);
                        }
                    }
                }

                // After 71 kills the countdown set at 63 kills (3000 updates) must run out before
                // the credits: then every ship slot is cleared, engine and music stop and the
                // closing voice-over starts.
                if (enemiesDestroyed >= 71)
                {
                    endTimer -= 1;
                    if (endTimer <= 0)
                    {
                        gameMode = "credits";
                        for (int i = 0; i < enemyList.Length; i++)
                        {
                            enemyList[i].isActive = false;
                        }
                        for (int i = 0; i < capitolList.Length; i++)
                        {
                            capitolList[i].isActive = false;
                        }
                        if (playerEngine.IsPlaying == true)
                        {
                            playerEngine.Stop(AudioStopOptions.AsAuthored);
                        }
                        music.Stop(AudioStopOptions.AsAuthored);

                        VO = soundBank.GetCue("8");
                        VO.Play();
                    }
                }

                // Voice-over dispatch: stop any current voice-over, then play the cue for the
                // current kill count; each branch clears playVO, and if none matches the request
                // stays set and is tried again next update.
                if (playVO == 1 && ship.health >= 1)
                {
                    if (voInitialized == 1)
                    {
                        if (VO.IsPlaying == true)
                        {
                            VO.Stop(AudioStopOptions.AsAuthored);
                        }
                    }
                    // Tutorial cue at zero kills, until stopTutorialRepeat is set.
                    if (enemiesDestroyed <= 0 && stopTutorialRepeat == 0)
                    {
                        VO = soundBank.GetCue("1");
                        VO.Play();
                        playVO = 0;
                    }

                    // Once the trigger has been pulled on a first play-through, the follow-up
                    // tutorial cue plays once and firstPlayThrough drops to 0, which enables
                    // firing.
                    if (enemiesDestroyed <= 0 && playerIsANoob == 0 && firstPlayThrough == 1)
                    {
                        firstPlayThrough = 0;
                        VO = soundBank.GetCue("2");
                        VO.Play();
                        playVO = 0;
                    }

                    if (enemiesDestroyed == 8)
                    {
                        VO = soundBank.GetCue("3");
                        VO.Play();
                        playVO = 0;
                    }
                    if (enemiesDestroyed == 22)
                    {
                        VO = soundBank.GetCue("4");
                        VO.Play();
                        playVO = 0;
                    }
                    // At 36 kills outside trial mode the player regains one health point when
                    // health is from 2 to 5.
                    if (enemiesDestroyed == 36 && Guide.IsTrialMode == false)
                    {
                        VO = soundBank.GetCue("5");
                        VO.Play();
                        playVO = 0;
                        if (ship.health >=2 && ship.health < 6)
                        {
                            ship.health +=1;
                        }
                    }
                    // Trial play ends at 36 kills: the purchase screen takes over with gameplay
                    // audio paused.
                    if (enemiesDestroyed >= 36 && Guide.IsTrialMode == true)
                    {
                        gameMode = "purchaseScreen";
                        if (voInitialized == 1)
                        {
                            if (VO.IsPlaying == true)
                            {
                                VO.Pause();
                            }
                        }
                        music.Pause();
                        playerEngine.Pause();
                        aButtonPressed = 0;
                    }
                    if (enemiesDestroyed == 50)
                    {
                        VO = soundBank.GetCue("6");
                        VO.Play();
                        playVO = 0;
                    }
                    // At 63 kills the end countdown starts; the credits follow once 71 kills are
                    // reached and it expires.
                    if (enemiesDestroyed == 63)
                    {
                        VO = soundBank.GetCue("7");
                        VO.Play();
                        playVO = 0;
                        endTimer = 3000;
                    }

                    // Stage 2 begins once, at 36 or more kills outside trial mode; the transports
                    // spawn on the next update.
                    if (enemiesDestroyed >= 36 && storyObjective == 1 && Guide.IsTrialMode == false)
                    {
                        storyObjective = 2;
                        spawnTransports = 1;
                    }

                    // From the first pass through this block, voInitialized stays 1 and the
                    // voice-over checks elsewhere read VO.
                    if (voInitialized == 0)
                    {
                        voInitialized = 1;
                    }
                }
                // At stages 2 and 3 each active ship moves, then its part spheres are tested
                // against the player, every enemy and both shot lists.
                if (storyObjective == 2 || storyObjective == 3)
                {
                    for (int i = 0; i < capitolList.Length; i++)
                    {
                        if (capitolList[i].isActive && capitolList[i].name == "transport")
                        {
                            capitolList[i].Update(gameTime);
                            if (capitolList[i].isActive && ship.health > 0)
                            {

                                // Five spheres cover the transport, centred toward +Z from its
                                // position at 2900, 10000, 19500, 28500 and 39000, sized 28 to 40
                                // times the morena mesh radius.
                                drawingSphere2 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 28f);
                                //Use the Vector3 commands to specify the trailing portion of the transport
                                drawingSphere2.Center = capitolList[i].position + Vector3.Backward * 2900 + Vector3.Up * 2800 + Vector3.Right * 500;


                                drawingSphere3 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 35f);
                                //Use the Vector3 commands to specify the middle portion of the transport
                                drawingSphere3.Center = capitolList[i].position + Vector3.Backward * 19500;


                                drawingSphere4 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 40f);
                                //Use the Vector3 commands to specify the leading portion of the transport
                                drawingSphere4.Center = capitolList[i].position + Vector3.Backward * 28500 + Vector3.Down * 400;


                                drawingSphere5 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 35f);
                                //Use the Vector3 commands to specify the cockpit portion of the transport
                                drawingSphere5.Center = capitolList[i].position + Vector3.Backward * 39000 + Vector3.Up * 1000;

                                BoundingSphere drawingSphere6 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 30f);
                                //Use the Vector3 commands to specify the hovering pad portion of the transport
                                drawingSphere6.Center = capitolList[i].position + Vector3.Backward * 10000 + Vector3.Up * 2850 + Vector3.Right * 500;


                                // Any contact with a transport destroys the player outright and
                                // ends the ship loop for this update.
                                if (drawingSphere2.Intersects(drawingSphere) || drawingSphere3.Intersects(drawingSphere) ||
                                    drawingSphere4.Intersects(drawingSphere) || drawingSphere5.Intersects(drawingSphere) || drawingSphere6.Intersects(drawingSphere))
                                {
                                    ship.health = 0;

                                    if (random.Next(0, 2) == 1)
                                    {
                                        shipCollision = soundBank.GetCue("ship_collide");
                                    }
                                    else
                                    {
                                        shipCollision = soundBank.GetCue("ship_collide_2");
                                    }

                                    if (shipCollision.IsPlaying == false)
                                    {

                                        if (voInitialized == 1)
                                        {
                                            if (VO.IsPlaying == true)
                                            {
                                                shipCollision.SetVariable("Volume", -17.0f);
                                            }
                                        }
                                        shipCollision.Play();
                                    }

                                    if (ship.health <= 0)
                                    {
                                        timeToNextProjectile = TimeSpan.Zero;
                                        Vector3 startPosition = ship.Position;
                                        startPosition.Y = startPosition.Y + 600.0f;
                                        startPosition.Z = startPosition.Z - 500.0f;
                                        UpdateExplosions(gameTime, startPosition);
                                        playerEngine.Stop(AudioStopOptions.AsAuthored);
                                        Cue deathSound;
                                        if (random.Next(0, 2) == 1)
                                            deathSound = soundBank.GetCue("explosion1");
                                        else
                                            deathSound = soundBank.GetCue("explosion2");

                                        if (voInitialized == 1)
                                        {
                                            if (VO.IsPlaying == true)
                                            {
                                                deathSound.SetVariable("Volume", -21.0f);
                                            }
                                        }
                                        deathSound.Play();
                                    }

                                    break;
                                }

                                // Enemies touching the transport explode; these losses lower
                                // numOfAliveEnemies but are not added to enemiesDestroyed, so they
                                // do not advance the kill-count story.
                                for (int j = 0; j < enemyList.Length; j++)
                                {

                                    if (enemyList[j].isActive == true && ship.health > 0)
                                    {
                                        BoundingSphere drawingSphere7 = new BoundingSphere(enemyList[j].position, cobra.Meshes[0].BoundingSphere.Radius * 40f);
                                        if (drawingSphere2.Intersects(drawingSphere7) || drawingSphere3.Intersects(drawingSphere7) ||
                                            drawingSphere4.Intersects(drawingSphere7) || drawingSphere5.Intersects(drawingSphere7) || drawingSphere6.Intersects(drawingSphere7))
                                        {
                                            enemyList[j].health = 0;

                                            if (enemyList[j].health <= 0)
                                            {
                                                activeExplosion = true;

                                                if (activeExplosion)
                                                {
                                                    timeToNextProjectile = TimeSpan.Zero;
                                                    Vector3 startPosition = enemyList[j].position;
                                                    startPosition.Y = startPosition.Y + 550.0f;
                                                    startPosition.Z = startPosition.Z - 500.0f;
                                                    UpdateExplosions(gameTime, startPosition);

                                                    Cue deathSound;
                                                    if (random.Next(0, 2) == 1)
                                                        deathSound = soundBank.GetCue("explosion1");
                                                    else
                                                        deathSound = soundBank.GetCue("explosion2");

                                                    if (voInitialized == 1)
                                                    {
                                                        if (VO.IsPlaying == true)
                                                        {
                                                            deathSound.SetVariable("Volume", -21.0f);
                                                        }
                                                    }
                                                    audioEmitter.Position = enemyList[j].position;
                                                    audioListener.Position = ship.Position;
                                                    deathSound.Apply3D(audioListener, audioEmitter);
                                                    deathSound.Play();
                                                    engine.Update();

                                                }
                                                numOfAliveEnemies -= 1;
                                                enemyList[j].isActive = false;
                                            }
                                        }
                                    }
                                }

                                // Player shots and enemy shots that touch the hull are removed.
                                for (int j = 0; j < bulletList.Count; j++)
                                {
                                    Bullet bullet = bulletList[j];
                                    BoundingSphere drawingSphere7 = new BoundingSphere(bullet.position, 0.05f);

                                    if (drawingSphere2.Intersects(drawingSphere7) || drawingSphere3.Intersects(drawingSphere7) ||
                                            drawingSphere4.Intersects(drawingSphere7) || drawingSphere5.Intersects(drawingSphere7) || drawingSphere6.Intersects(drawingSphere7))
                                    {
                                        bulletList.RemoveAt(j);
                                    }
                                }

                                for (int j = 0; j < enemyBulletList.Count; j++)
                                {
                                    EnemyBullet bullet = enemyBulletList[j];
                                    BoundingSphere drawingSphere7 = new BoundingSphere(bullet.position, 0.05f);

                                    if (drawingSphere2.Intersects(drawingSphere7) || drawingSphere3.Intersects(drawingSphere7) ||
                                            drawingSphere4.Intersects(drawingSphere7) || drawingSphere5.Intersects(drawingSphere7) || drawingSphere6.Intersects(drawingSphere7))
                                    {
                                        enemyBulletList.RemoveAt(j);
                                    }
                                }
                            }

                        }


                        // The capital-ship variant repeats the same steps with larger spheres, 90
                        // to 175 times the mesh radius, placed up to 88000 along Z, 30000 to 40000
                        // up and 10000 to 14000 to the left.
                        if (capitolList[i].isActive && capitolList[i].name == "capitolShip")
                        {
                            capitolList[i].Update(gameTime);
                            if (capitolList[i].isActive && ship.health > 0)
                            {

                                drawingSphere2 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 140f);
                                //Use the Vector3 commands to specify the link tower portion of the ship
                                drawingSphere2.Center = capitolList[i].position + Vector3.Backward * 4500 + Vector3.Up * 40000 + Vector3.Left * 14000;


                                drawingSphere3 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 170f);
                                //Use the Vector3 commands to specify the fuel cells s portion of the ship
                                drawingSphere3.Center = capitolList[i].position + Vector3.Backward * -50000 + Vector3.Up * 30000 + Vector3.Left * 11000;


                                drawingSphere4 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 90f);
                                //Use the Vector3 commands to specify the leading portion of the ship
                                drawingSphere4.Center = capitolList[i].position + Vector3.Backward * 46000 + Vector3.Up * 40000 + Vector3.Left * 11000;


                                drawingSphere5 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 100f);
                                //Use the Vector3 commands to specify the cockpit portion of the ship
                                drawingSphere5.Center = capitolList[i].position + Vector3.Backward * 75000 + Vector3.Up * 35000 + Vector3.Left * 10000;

                                BoundingSphere drawingSphere6 = new BoundingSphere(capitolList[i].position,
                                    morena.Meshes[0].BoundingSphere.Radius * 175f);
                                //Use the Vector3 commands to specify the tail portion of the ship
                                drawingSphere6.Center = capitolList[i].position + Vector3.Backward * -88000 + Vector3.Up * 30000 + Vector3.Left * 11000;


                                if (drawingSphere2.Intersects(drawingSphere) || drawingSphere3.Intersects(drawingSphere) ||
                                    drawingSphere4.Intersects(drawingSphere) || drawingSphere5.Intersects(drawingSphere) || drawingSphere6.Intersects(drawingSphere))
                                {
                                    ship.health = 0;


                                    if (ship.health <= 0)
                                    {
                                        timeToNextProjectile = TimeSpan.Zero;
                                        Vector3 startPosition = ship.Position;
                                        startPosition.Y = startPosition.Y + 600.0f;
                                        startPosition.Z = startPosition.Z - 500.0f;
                                        UpdateExplosions(gameTime, startPosition);
                                        playerEngine.Stop(AudioStopOptions.AsAuthored);
                                        Cue deathSound;
                                        if (random.Next(0, 2) == 1)
                                            deathSound = soundBank.GetCue("explosion1");
                                        else
                                            deathSound = soundBank.GetCue("explosion2");

                                        deathSound.Play();
                                    }

                                    break;
                                }

                                for (int j = 0; j < enemyList.Length; j++)
                                {

                                    if (enemyList[j].isActive == true && ship.health > 0)
                                    {
                                        BoundingSphere drawingSphere7 = new BoundingSphere(enemyList[j].position, cobra.Meshes[0].BoundingSphere.Radius * 40f);
                                        if (drawingSphere2.Intersects(drawingSphere7) || drawingSphere3.Intersects(drawingSphere7) ||
                                            drawingSphere4.Intersects(drawingSphere7) || drawingSphere5.Intersects(drawingSphere7) || drawingSphere6.Intersects(drawingSphere7))
                                        {
                                            enemyList[j].health = 0;

                                            if (enemyList[j].health <= 0)
                                            {
                                                activeExplosion = true;

                                                if (activeExplosion)
                                                {
                                                    timeToNextProjectile = TimeSpan.Zero;
                                                    Vector3 startPosition = enemyList[j].position;
                                                    startPosition.Y = startPosition.Y + 550.0f;
                                                    startPosition.Z = startPosition.Z - 500.0f;
                                                    UpdateExplosions(gameTime, startPosition);

                                                    Cue deathSound;
                                                    if (random.Next(0, 2) == 1)
                                                        deathSound = soundBank.GetCue("explosion1");
                                                    else
                                                        deathSound = soundBank.GetCue("explosion2");

                                                    if (voInitialized == 1)
                                                    {
                                                        if (VO.IsPlaying == true)
                                                        {
                                                            deathSound.SetVariable("Volume", -21.0f);
                                                        }
                                                    }
                                                    audioEmitter.Position = enemyList[j].position;
                                                    audioListener.Position = ship.Position;
                                                    deathSound.Apply3D(audioListener, audioEmitter);
                                                    deathSound.Play();
                                                    engine.Update();

                                                }
                                                numOfAliveEnemies -= 1;
                                                enemyList[j].isActive = false;
                                            }
                                        }
                                    }
                                }

                                for (int j = 0; j < bulletList.Count; j++)
                                {
                                    Bullet bullet = bulletList[j];
                                    BoundingSphere drawingSphere7 = new BoundingSphere(bullet.position, 0.05f);

                                    if (drawingSphere2.Intersects(drawingSphere7) || drawingSphere3.Intersects(drawingSphere7) ||
                                            drawingSphere4.Intersects(drawingSphere7) || drawingSphere5.Intersects(drawingSphere7) || drawingSphere6.Intersects(drawingSphere7))
                                    {
                                        bulletList.RemoveAt(j);
                                    }
                                }

                                for (int j = 0; j < enemyBulletList.Count; j++)
                                {
                                    EnemyBullet bullet = enemyBulletList[j];
                                    BoundingSphere drawingSphere7 = new BoundingSphere(bullet.position, 0.05f);

                                    if (drawingSphere2.Intersects(drawingSphere7) || drawingSphere3.Intersects(drawingSphere7) ||
                                            drawingSphere4.Intersects(drawingSphere7) || drawingSphere5.Intersects(drawingSphere7) || drawingSphere6.Intersects(drawingSphere7))
                                    {
                                        enemyBulletList.RemoveAt(j);
                                    }
                                }
                            }

                        }
                    }

                
                }

            }
            //-----------------------PURCHASE SCREEN MODE --------------------------
            if (gameMode == "purchaseScreen")
            {
                // Trial purchase screen: after 250 updates a press and release of A opens the
                // marketplace for the active controller and B exits the game.
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.None;
                }

                if(Guide.IsTrialMode == true) 
                {
                    purchaseCoolDown -= 1;
                    if (currentGamePadState.Buttons.A == ButtonState.Pressed && purchaseCoolDown <= 0)
                    {
                        aButtonPressed = 1;
                    }
                    if (aButtonPressed == 1 && currentGamePadState.Buttons.A == ButtonState.Released)
                    {
                        Guide.ShowMarketplace(activeController);
                        aButtonPressed = 0;
                    }

                    if (currentGamePadState.Buttons.B == ButtonState.Pressed)
                    {
                        this.Exit();
                    }
                }
                // Once the game is no longer in trial mode, play continues through the pause menu.
                if (Guide.IsTrialMode == false) { gameMode = "pauseMenu"; }
            }
            //-----------------------CREDITS MODE --------------------------
            if (gameMode == "credits")
            {
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.WatchingCredits;
                }

                // When the closing voice-over has finished, the credit music starts while the
                // scroll is still 0, and each update moves the text up one pixel until -3190.
                if (voInitialized == 1)
                {
                    if (VO.IsPlaying == false && VO.Name == "8")
                    {
                        if (creditsScroll.Y == 0)
                        {
                            if (music.IsPlaying == true)
                            {
                                music.Stop(AudioStopOptions.AsAuthored);
                            }
                            music = soundBank.GetCue("creditmusic");
                            music.Play();
                        }

                        if (creditsScroll.Y != -3190)
                        {
                            creditsScroll.Y -= 1;
                        }
                    }
                }

                // When the credit music ends the overlay is set straight to opaque; the next test
                // sees 255 in the same update, so the return to the menu is immediate and the menu
                // fades back in.
                if (music.Name == "creditmusic" && music.IsPlaying == false && fadeAlpha.A == 0)
                {
                    fadeActive = 1;
                    fadeIn = 1;
                    fadeAlpha.A = 255;
                }


                if (fadeIn == 1 && fadeAlpha.A <= 250) { fadeAlpha.A += 5; }

                if (fadeIn == 1 && fadeAlpha.A >= 255)
                {
                    fadeIn = 0;
                    fadeOut = 1;
                    //Game Over - Return to Main Menu
                    gameMode = "mainMenu";
                    selectedMenuItem = 1;
                    introTimer = 1000;
                    endofIntroScene = 0;
                    pauseButtonPressed = 0;
                    textLine = 1;
                    ship.Reset();
                    setupCameraMainMenu = 1;
                    enemiesDestroyed = 0;
                    aButtonPressed = 0;
                    difficulty = 0;
                    enemyBulletList.Clear();
                    bulletList.Clear();
                    music.Stop(AudioStopOptions.AsAuthored);
                    music = soundBank.GetCue("menumusic");
                    music.Play();
                }
            }
            //-----------------------PAUSE MENU MODE --------------------------
            if (gameMode == "pauseMenu")
            {
                if (gamer != null)
                {
                    Gamer.SignedInGamers[activeController].Presence.PresenceMode = GamerPresenceMode.Paused;
                }

                // Slide the panel up 5 per update; menu input is read only once it has reached 0.
                if (pauseMonitorPosition.Y > 0) { pauseMonitorPosition.Y -= 5; }
                if (pauseMonitorPosition.Y < 0) { pauseMonitorPosition.Y = 0; }
                if (pauseMonitorPosition.Y == 0)
                {
                    if (currentGamePadState.DPad.Down == ButtonState.Pressed ||
                    currentKeyboardState.IsKeyDown(Keys.Down))
                    {
                        updateDownSelection = 1;
                    }
                    if (currentGamePadState.DPad.Up == ButtonState.Pressed ||
                        currentKeyboardState.IsKeyDown(Keys.Up))
                    {
                        updateUpSelection = 1;
                    }
                    if (currentGamePadState.ThumbSticks.Left.Y > 0)
                    {
                        updateUpSelection = 1;
                    }
                    if (currentGamePadState.ThumbSticks.Left.Y < 0)
                    {
                        updateDownSelection = 1;
                    }
                    if (currentGamePadState.DPad.Down == ButtonState.Released && updateDownSelection == 1
                        && currentGamePadState.ThumbSticks.Left.Y == 0 &&
                        currentKeyboardState.IsKeyUp(Keys.Down))
                    {
                        selectedMenuItem++;
                        Cue menuMoveSelection = soundBank.GetCue("menumove");
                        menuMoveSelection.Play();
                        updateDownSelection = 0;
                        flashingColor.R = 0;
                        flashDown = 0;
                    }

                    if (currentGamePadState.DPad.Up == ButtonState.Released && updateUpSelection == 1
                        && currentGamePadState.ThumbSticks.Left.Y == 0 &&
                        currentKeyboardState.IsKeyUp(Keys.Up))
                    {
                        // Both directions step forward; with two items and the wrap checks below,
                        // either press toggles between them.
                        selectedMenuItem++;
                        Cue menuMoveSelection = soundBank.GetCue("menumove");
                        menuMoveSelection.Play();
                        updateUpSelection = 0;
                        flashingColor.R = 0;
                        flashDown = 0;
                    }

                    if (currentGamePadState.Buttons.A == ButtonState.Pressed ||
                    currentKeyboardState.IsKeyDown(Keys.Enter))
                    {
                        aButtonPressed = 1;
                    }
                    // Resume returns to play with engine, music and a paused voice-over resumed;
                    // Quit returns to gameplay with health 0, which runs the game-over path back
                    // to the menu, and also ends the first play-through.
                    if (currentGamePadState.Buttons.A == ButtonState.Released && aButtonPressed == 1 && currentKeyboardState.IsKeyUp(Keys.Enter))
                    {
                        if (selectedMenuItem == 1)
                        {
                            gameMode = "gameMode";
                            playerEngine.Resume();
                            music.Resume();
                            if (VO.IsPaused == true)
                            {
                                VO.Resume();
                            }
                        }
                        if (selectedMenuItem == 2)
                        {
                            gameMode = "gameMode";
                            music.Resume();
                            ship.health = 0;
                            if (firstPlayThrough == 1) { firstPlayThrough = 0; }
                        }
                        aButtonPressed = 0;
                    }
                    if (selectedMenuItem > 2)
                    {
                        selectedMenuItem = 1;
                        flashingColor.R = 0;
                        flashDown = 0;
                    }
                    if (selectedMenuItem < 1)
                    {
                        selectedMenuItem = 2;
                        flashingColor.R = 0;
                        flashDown = 0;
                    }
                    if (flashDown == 0)
                    {
                        flashingColor.R += 5;
                    }
                    if (flashDown == 1)
                    {
                        flashingColor.R -= 5;
                    }
                    if (flashingColor.R >= 255)
                    {
                        flashDown = 1;
                    }
                    if (flashingColor.R <= 0)
                    {
                        flashDown = 0;
                    }
                }

                // Start or P pressed and released again also resumes play, cutting off the pause
                // jingle.
                if (currentGamePadState.Buttons.Start == ButtonState.Pressed ||
                    currentKeyboardState.IsKeyDown(Keys.P)) 
                {
                    pauseButtonPressed = 1;
                }
                if (currentGamePadState.Buttons.Start == ButtonState.Released && pauseButtonPressed == 1 && currentKeyboardState.IsKeyUp(Keys.P))
                {
                    gameMode = "gameMode";
                    pauseButtonPressed = 0;
                    playerEngine.Resume();
                    if (pauseMenuIntro.IsPlaying == true)
                    {
                        pauseMenuIntro.Stop(AudioStopOptions.AsAuthored);
                    }
                    music.Resume();
                    if (VO.IsPaused == true)
                    {
                        VO.Resume();
                    }
                }
            }


            base.Update(gameTime);
        }

        /// <summary>
        /// Helper for updating the positions of the chase and chase position members of the camera by the ship.
        /// </summary>
        void UpdateCameraChaseTarget()
        {
            // Copies the ship's position, heading and up vector into the camera's chase target;
            // camera.Update or camera.Reset then moves the camera from it.
            camera.ChasePosition = ship.Position;
            camera.ChaseDirection = ship.Direction;
            camera.Up = ship.Up;
        }

        #endregion

        #region Draw

        /// <summary>
        /// This game's Draw() method.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Splash image tinted by splashAlpha; non-premultiplied blending lets the plain alpha
            // value fade it.
            if (gameMode == "splashScreen")
            {
                GraphicsDevice.Clear(Color.Black);

                // Draw the splash screen.
                spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
                spriteBatch.Draw(splashScreen, new Vector2(0, 0), splashAlpha);
                spriteBatch.End();

                base.Draw(gameTime);
            }

            if (gameMode == "mainMenu")
            {
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();
                // The menu camera exists by now because the main-menu Update block builds it in
                // the same update the mode is entered; DrawSkybox computes its own world matrix,
                // so the one passed is replaced.
                DrawSkybox(skyboxModel, new Matrix());
                // Before a controller is chosen only the logo and the Press Start prompt show;
                // afterwards both item textures are drawn with the selected one tinted by
                // flashingColor.
                if (activeControllerSet == 1)
                {
                    spriteBatch.Draw(logo, new Vector2(120, 10), Color.White);
                    if (selectedMenuItem == 1)
                    {
                        spriteBatch.Draw(playGame, new Vector2(130, 0), flashingColor);
                        spriteBatch.Draw(exitGame, new Vector2(-140, 0), Color.White);
                    }
                    if (selectedMenuItem == 2)
                    {
                        spriteBatch.Draw(playGame, new Vector2(130, 0), Color.White);
                        spriteBatch.Draw(exitGame, new Vector2(-140, 0), flashingColor);
                    }
                }
                if (activeControllerSet == 0)
                {
                    spriteBatch.Draw(logo, new Vector2(120, 10), Color.White);
                    spriteBatch.DrawString(spriteFont, "Press Start", new Vector2(555, 350), Color.White);
                }
                spriteBatch.End();
                base.Draw(gameTime);
            }

            if (gameMode == "difficultySelection")
            {
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();
                DrawSkybox(skyboxModel, new Matrix());
                spriteBatch.Draw(logo, new Vector2(120, 10), Color.White);
                spriteBatch.DrawString(spriteFont, "Select a Difficulty:", new Vector2(500, 300), Color.White);
                // Outside trial mode both difficulties show with the selected one pulsing; in
                // trial mode Hardcore is grey and the selection is pinned to Normal.
                if (Guide.IsTrialMode == false)
                {
                    if (selectedMenuItem == 1)
                    {
                        spriteBatch.DrawString(spriteFont, "Normal", new Vector2(564, 350), flashingColor);
                        spriteBatch.DrawString(spriteFont, "Hardcore", new Vector2(555, 400), Color.White);
                    }
                    if (selectedMenuItem == 2)
                    {
                        spriteBatch.DrawString(spriteFont, "Normal", new Vector2(564, 350), Color.White);
                        spriteBatch.DrawString(spriteFont, "Hardcore", new Vector2(555, 400), flashingColor);
                    }
                }
                if (Guide.IsTrialMode == true)
                {
                    if (selectedMenuItem == 1)
                    {
                        spriteBatch.DrawString(spriteFont, "Normal", new Vector2(564, 350), flashingColor);
                        spriteBatch.DrawString(spriteFont, "Hardcore", new Vector2(555, 400), Color.Gray);
                    }
                }

                spriteBatch.End();
                base.Draw(gameTime);
            }

            if (gameMode == "openingScene")
            {
                GraphicsDevice.Clear(Color.Black);
                // The three story rows are tinted by introColor, whose alpha fades each line in
                // and out.
                device.BlendState = BlendState.NonPremultiplied;
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                spriteBatch.DrawString(spriteFont, screenText, new Vector2(140, 320), introColor);
                spriteBatch.DrawString(spriteFont, screenText2, new Vector2(140, 350), introColor);
                spriteBatch.DrawString(spriteFont, screenText3, new Vector2(140, 380), introColor);
                spriteBatch.End();
                base.Draw(gameTime);
            }

            // The world scene is shared by gameplay, pause and purchase screens so it stays
            // visible behind those overlays; the skybox goes first with depth testing off, then
            // enemies and transports.
            if (gameMode == "gameMode" || gameMode == "pauseMenu" || gameMode == "purchaseScreen")
            {
                GraphicsDevice.Clear(Color.Black);
                DrawSkybox(skyboxModel, new Matrix());
                for (int i = 0; i < enemyList.Length; i++)
                {
                    if (enemyList[i].isActive)
                    {
                        Matrix world = Matrix.CreateWorld(
                            enemyList[i].position,
                            enemyList[i].direction, Vector3.Up);
                        DrawModel(cobra, world);
                    }
                }

                if (storyObjective == 2 || storyObjective == 3)
                {
                    for (int i = 0; i < capitolList.Length; i++)
                    {
                        if (capitolList[i].isActive && capitolList[i].name == "transport")
                        {
                            Matrix world = Matrix.CreateWorld(
                                capitolList[i].position,
                                Vector3.Forward, Vector3.Up);
                            DrawModel(morena, world);
                        }
                    }
                }

                // Particle systems are re-enabled every gameplay frame, undoing the disable done
                // on entering pause.
                if (gameMode == "gameMode")
                {
                    explosionParticles.Enabled = true;
                    explosionSmokeParticles.Enabled = true;
                    smokePlumeParticles.Enabled = true;

                    explosionParticles.Visible = true;
                    explosionSmokeParticles.Visible = true;
                    smokePlumeParticles.Visible = true;
                }

                // The player's ship is hidden once dead, leaving only its explosion.
                if (ship.health > 0) { DrawModel(ghoul,ship.World); }

                // The particle systems need this frame's camera matrices before base.Draw renders
                // them as components; bullet quads are drawn afterwards with additive blending.
                explosionParticles.SetCamera(camera.View, camera.Projection);
                explosionSmokeParticles.SetCamera(camera.View, camera.Projection);
                smokePlumeParticles.SetCamera(camera.View, camera.Projection);
                base.Draw(gameTime);
                DrawBullets();
                DrawEnemyBullets();

                // The game-over text stays up until the fade back to the menu ends gameplay mode.
                if (ship.health <= 0)
                {
                    spriteBatch.Begin();
                    spriteBatch.DrawString(spriteFont, "GAME OVER - Returning to main menu....", new Vector2(380, 320), Color.White);
                    spriteBatch.End();
                }

                // Tutorial prompts show until firstPlayThrough drops to 0.
                if (firstPlayThrough == 1)
                {
                    spriteBatch.Begin();
                    spriteBatch.DrawString(spriteFont, "Hold down the right trigger to accelerate.", new Vector2(385, 320), Color.White);
                    spriteBatch.DrawString(spriteFont, "Move the left thumbstick to steer your fighter.", new Vector2(360, 380), Color.White);
                    spriteBatch.End();
                }

            }
            // Panel and text ride on pauseMonitorPosition so they slide in together; with no
            // signed-in gamer the ID line and picture are left out and the stats move up one row.
            if (gameMode == "pauseMenu")
            {
                spriteBatch.Begin();
                spriteBatch.Draw(pauseScreen, pauseMonitorPosition, Color.White);
                if (gamer == null)
                {
                    spriteBatch.DrawString(spriteFont, "Pilot Name: Juno Lucas ", new Vector2(420, 240) + pauseMonitorPosition, Color.White);
                    spriteBatch.DrawString(spriteFont, "Ship Damage Capacity: " + damagePercentage + "%", new Vector2(420, 280) + pauseMonitorPosition, Color.White);
                    spriteBatch.DrawString(spriteFont, "Enemies Destroyed: " + enemiesDestroyed, new Vector2(420, 320) + pauseMonitorPosition, Color.White);
                }
                if (gamer != null)
                {
                    spriteBatch.DrawString(spriteFont, "Pilot Name: Juno Lucas", new Vector2(420, 240) + pauseMonitorPosition, Color.White);
                    spriteBatch.DrawString(spriteFont, "Pilot ID: " + gamer.Gamertag, new Vector2(420, 280) + pauseMonitorPosition, Color.White);
                    spriteBatch.DrawString(spriteFont, "Ship Damage Capacity: " + damagePercentage + "%", new Vector2(420, 320) + pauseMonitorPosition, Color.White);
                    spriteBatch.DrawString(spriteFont, "Enemies Destroyed: " + enemiesDestroyed, new Vector2(420, 360) + pauseMonitorPosition, Color.White);
                    spriteBatch.Draw(gamerPicture, new Vector2(425, 460) + pauseMonitorPosition, Color.White);
                }
                if (selectedMenuItem == 1)
                {
                    spriteBatch.Draw(pauseResume, new Vector2(0, 0) + pauseMonitorPosition, flashingColor);
                    spriteBatch.Draw(pauseExit, new Vector2(0, 0) + pauseMonitorPosition, Color.White);
                }
                // Item 2 can only be chosen after the panel has stopped at 0, so drawing it
                // without the offset lands in the same place.
                if (selectedMenuItem == 2)
                {
                    spriteBatch.Draw(pauseResume, new Vector2(0, 0), Color.White);
                    spriteBatch.Draw(pauseExit, new Vector2(0, 0), flashingColor);
                }
                spriteBatch.End();
            }

            if (gameMode == "purchaseScreen")
            {
                spriteBatch.Begin();
                spriteBatch.Draw(purchaseScreen, Vector2.Zero, Color.White);
                spriteBatch.End();
            }

            // Credits lines lie between y 800 and 3560 and move with creditsScroll; at the final
            // offset of -3190 the last three lines sit at y 310 to 370.
            if (gameMode == "credits")
            {
                GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin();
                spriteBatch.DrawString(spriteFont, "Honor in Vengeance", new Vector2(140, 800) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "_______________________________________________________________", new Vector2(140, 830) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Developed by FenriTia", new Vector2(140, 900) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Programmer ----------------------- Michael Alvinia", new Vector2(140, 950) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "3D Models ------------------------ Nova Forge", new Vector2(140, 1000) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "2D Graphics ----------------------- Michael Alvinia", new Vector2(140, 1050) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Ship Sound Effects ------------------ Evan Brooks", new Vector2(140, 1100) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Other Sound Effects ----------------- Michael Alvinia", new Vector2(140, 1150) + creditsScroll, Color.White);

                spriteBatch.DrawString(spriteFont, "-----------------------Actors-----------------------", new Vector2(140, 1300) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Juno Lucas -------------------------- Michael Alvinia", new Vector2(140, 1350) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Commander Ursa --------------------- Grant Ellison", new Vector2(140, 1400) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Pilot 1 ------------------------------ Tessa Quill", new Vector2(140, 1450) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Pilot 2 ------------------------------ Owen Marsh", new Vector2(140, 1500) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Story written by Leo Darrow and Michael Alvinia", new Vector2(140, 1600) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Dialogue written and edited by Michael Alvinia", new Vector2(140, 1700) + creditsScroll, Color.White);

                spriteBatch.DrawString(spriteFont, "-----------------------Music-----------------------", new Vector2(140, 1850) + creditsScroll, Color.White);

                spriteBatch.DrawString(spriteFont, "Honor in Vengeance: Battle Theme", new Vector2(140, 1900) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Performed and written by Michael Alvinia", new Vector2(140, 1930) + creditsScroll, Color.White);

                spriteBatch.DrawString(spriteFont, "Honor in Vengeance: Menu Theme", new Vector2(140, 1980) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Performed and written by Michael Alvinia", new Vector2(140, 2010) + creditsScroll, Color.White);

                spriteBatch.DrawString(spriteFont, "Honor in Vengeance: Rebellion Approaching", new Vector2(140, 2060) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Performed and written by Michael Alvinia", new Vector2(140, 2090) + creditsScroll, Color.White);

                spriteBatch.DrawString(spriteFont, "Damn Hipsters", new Vector2(140, 2140) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Performed by Paper Lantern Echo", new Vector2(140, 2170) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Written by Leo Darrow; Michael Alvinia", new Vector2(140, 2200) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "www.paperlanternecho.example", new Vector2(140, 2230) + creditsScroll, Color.White);

                spriteBatch.DrawString(spriteFont, "Thanks to everyone who has been involved or supported this project.", new Vector2(140, 3500) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "Please drop by www.fenritia.net and join the creative community", new Vector2(140, 3530) + creditsScroll, Color.White);
                spriteBatch.DrawString(spriteFont, "responsible for this game.", new Vector2(140, 3560) + creditsScroll, Color.White);

                spriteBatch.End();
            }

            // The fade overlay is drawn last so it covers every mode.
            if (fadeActive == 1)
            {
                spriteBatch.Begin();
                {
                    spriteBatch.Draw(fadeScreen, Vector2.Zero, fadeAlpha);
                }
                spriteBatch.End();
            }
            // Debug overlay showing the title-safe area.
            if (debugMode == 1)
            {
                spriteBatch.Begin();
                {
                    spriteBatch.Draw(safeZone, new Vector2(0, 0), Color.White);
                }
                spriteBatch.End();
            }

        }

        /// <summary>
        /// Helper for drawing a model.
        /// </summary>
        private void DrawModel(Model model, Matrix world)
        {
            // Absolute bone transforms place each mesh within the model before the caller's world
            // matrix is applied.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Default lighting with per-pixel shading, using the shared camera's view and
                    // projection.
                    effect.EnableDefaultLighting();
                    effect.PreferPerPixelLighting = true;
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                }

                // Depth testing and writing are turned on for every mesh, undoing both the
                // depth-off state left by the skybox and the state SpriteBatch leaves behind.
                DepthStencilState depthBufferState = new DepthStencilState();
                depthBufferState.DepthBufferEnable = true;
                depthBufferState.DepthBufferWriteEnable = true;
                device.BlendState = BlendState.NonPremultiplied;
                device.DepthStencilState = depthBufferState;
                mesh.Draw();
            }
        }
        /// <summary>
        /// Helper for drawing the skybox model.
        /// </summary>
        private void DrawSkybox(Model model, Matrix world)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    Matrix[] skyboxTransforms = new Matrix[skyboxModel.Bones.Count];
                    skyboxModel.CopyAbsoluteBoneTransformsTo(skyboxTransforms);
                    // The world argument is replaced per mesh: the mesh is scaled 1000 times and
                    // moved to the ship's position so the sky keeps its distance as the player
                    // flies.
                    world = skyboxTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(1000) * Matrix.CreateTranslation(ship.Position);


                    effect.PreferPerPixelLighting = true;
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = camera.View;
                    effect.Projection = camera.Projection;
                }

                // With depth testing and writing off the sky never hides anything, so it has to be
                // drawn before everything else.
                DepthStencilState depthBufferState = new DepthStencilState();
                depthBufferState.DepthBufferEnable = false;
                depthBufferState.DepthBufferWriteEnable = false;
                device.BlendState = BlendState.NonPremultiplied;
                device.DepthStencilState = depthBufferState;
                mesh.Draw();
            }
        }

        /// <summary>
        /// Helper for drawing the bullets.
        /// </summary>
        private void DrawBullets()
        {
            // All player shots share one effect setup; each becomes a 550 by 550 textured quad
            // whose normal points back against the ship's heading, toward the chase camera behind
            // it.
            quadEffect.World = Matrix.Identity;
            quadEffect.View = camera.View;
            quadEffect.Projection = camera.Projection;
            quadEffect.TextureEnabled = true;
            quadEffect.Texture = bulletTexture;
            for (int i = 0; i < bulletList.Count; i++)
            {
                Quad quad = new Quad(bulletList[i].position, -ship.Direction, ship.Up, 550.0f, 550.0f);
                DepthStencilState depthBufferState = new DepthStencilState();
                depthBufferState.DepthBufferEnable = true;
                depthBufferState.DepthBufferWriteEnable = true;
                // Additive blending adds the texture's colour to the scene, so black parts of the
                // bullet image leave the scene unchanged.
                device.BlendState = BlendState.Additive;
                device.DepthStencilState = depthBufferState;
                foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    // Four vertices and two triangles per quad, sent straight from the Quad arrays
                    // without vertex or index buffers.
                    base.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, quad.Vertices, 0, 4, quad.Indices, 0, 2);
                }
            }

        }

        /// <summary>
        /// Moves the specified vector distance units along the specified direction.
        /// </summary>
        /// <param name="position">Vector that is being moved.</param>
        /// <param name="direction">The direction to move along.</param>
        /// <param name="speed">The distance to be moved.</param>
        private void MoveForward(ref Vector3 position, Vector3 direction, float speed)
        {
            position = position + direction * speed;
        }

        /// <summary>
        /// Helper structure for representing bullets for drawing porpose.
        /// </summary>
        public struct Quad
        {
            /// <summary>
            /// Center of the Quad in world space
            /// </summary>
            public Vector3 Origin;

            /// <summary>
            /// Top left vertex of the quad based on origin, normal and up vector.
            /// </summary>
            public Vector3 UpperLeft;

            /// <summary>
            /// Bottom left vertex of the quad based on origin, normal and up vector.
            /// </summary>
            public Vector3 LowerLeft;

            /// <summary>
            /// Top right vertex of the quad based on origin, normal and up vector.
            /// </summary>
            public Vector3 UpperRight;

            /// <summary>
            /// Bottom right vertex of the quad based on origin, normal and up vector.
            /// </summary>
            public Vector3 LowerRight;

            /// <summary>
            /// Normal of the quad.
            /// </summary>
            public Vector3 Normal;

            /// <summary>
            /// Up of the quad.
            /// </summary>
            public Vector3 Up;

            /// <summary>
            /// Left of the qaud.
            /// </summary>
            public Vector3 Left;

            /// <summary>
            /// Array of VertexPostionNormalTexture needed by the BasicEffect.
            /// </summary>
            public VertexPositionNormalTexture[] Vertices;

            /// <summary>
            /// Indices of the quad for drawing.
            /// </summary>
            public int[] Indices;

            /// <summary>
            /// Constructs a quad with information provided.
            /// </summary>
            /// <param name="origin">Center of the quad.</param>
            /// <param name="normal">Normal of the quad.</param>
            /// <param name="up">Up of the quad.</param>
            /// <param name="width">Width of the quad.</param>
            /// <param name="height">Height of the quad.</param>
            public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
            {
                Vertices = new VertexPositionNormalTexture[4];
                Indices = new int[6];

                //Calculate the quad corners
                Origin = origin;
                Normal = normal;
                Up = up;
                // Left is normal cross up; for normal (0,0,1) and up (0,1,0) that is (-1,0,0).
                // With origin 0 and width and height 550, the corners are UpperLeft (-275,275,0),
                // UpperRight (275,275,0), LowerLeft (-275,-275,0) and LowerRight (275,-275,0).
                Left = Vector3.Cross(normal, Up);
                Vector3 uppercenter = (Up * height / 2) + origin;
                UpperLeft = uppercenter + (Left * width / 2);
                UpperRight = uppercenter - (Left * width / 2);
                LowerLeft = UpperLeft - (Up * height);
                LowerRight = UpperRight - (Up * height);

                // Vertices are filled only after every corner is set, because FillVertices reads
                // them.
                FillVertices();
            }

            /// <summary>
            /// Fills the vertices to be used by the BasicEffect.
            /// </summary>
            private void FillVertices()
            {
                //Fill in texture coordinates to display full texture
                //on quad
                Vector2 textureUpperLeft = new Vector2(0.0f, 0.0f);
                Vector2 textureUpperRight = new Vector2(1.0f, 0.0f);
                Vector2 textureLowerLeft = new Vector2(0.0f, 1.0f);
                Vector2 textureLowerRight = new Vector2(1.0f, 1.0f);

                //Provide a normal for each vertex
                for (int i = 0; i < Vertices.Length; i++)
                {
                    Vertices[i].Normal = Normal;
                }

                //Set the position and texture coordinate for each
                //vertex
                Vertices[0].Position = LowerLeft;
                Vertices[0].TextureCoordinate = textureLowerLeft;
                Vertices[1].Position = UpperLeft;
                Vertices[1].TextureCoordinate = textureUpperLeft;
                Vertices[2].Position = LowerRight;
                Vertices[2].TextureCoordinate = textureLowerRight;
                Vertices[3].Position = UpperRight;
                Vertices[3].TextureCoordinate = textureUpperRight;

                //Set the index buffer for each vertex, using
                //clockwise winding
                Indices[0] = 0; Indices[1] = 1; Indices[2] = 2;
                Indices[3] = 2; Indices[4] = 1; Indices[5] = 3;
            }
        }


        /// <summary>
        /// Simple structure to keep track of the bullets information.
        /// </summary>
        private struct Bullet
        {
            /// <summary>
            /// Bullets are value types, so the update code copies an entry, changes the copy and
            /// writes it back to the list.
            /// </summary>
            public Vector3 position;
            public Vector3 direction;
            /// <summary>
            /// Remaining life; each update subtracts 100 and the entry is dropped at 0 or below.
            /// </summary>
            public int timer;
            public int size;
        }
        /// <summary>
        /// Simple structure to keep track of the enemy bullets information.
        /// </summary>
        private struct EnemyBullet
        {
            public Vector3 position;
            public Vector3 direction;
            public int timer;
        }


        /// <summary>
        /// Updates the position of the bullets, sees if any enemies were killed, and removes them.
        /// </summary>
        /// <param name="moveSpeed">How fast to move bullets.</param>
        private void UpdateBulletPositions(float moveSpeed, GameTime gameTime)
        {
            // Move each shot, age it and test it against every active enemy, using a 0.05 sphere
            // around the shot and 40 times the cobra mesh radius around the enemy.
            for (int i = 0; i < bulletList.Count; i++)
            {
                Bullet bullet = bulletList[i];
                MoveForward(ref bullet.position, bullet.direction, moveSpeed * 2.0f);
                bullet.timer -= 100;
                // Write the moved copy back, since bullet is a copy of the list entry.
                bulletList[i] = bullet;

                // Expired shots are removed here; the hit test below still runs on the local copy.
                if (bullet.timer <= 0)
                {
                    bulletList.RemoveAt(i);
                }

                BoundingSphere bulletSphere = new BoundingSphere(bullet.position, 0.05f);

                for (int j = 0; j < enemyList.Length; j++)
                {
                    if (enemyList[j].isActive)
                    {
                        BoundingSphere enemySphere = new BoundingSphere(enemyList[j].position, cobra.Meshes[0].BoundingSphere.Radius * 40f);

                        if (enemySphere.Intersects(bulletSphere))
                        {
                            // Each hit costs one health, so an enemy spawned with 3 or 4 health
                            // needs that many hits.
                            enemyList[j].health -= 1;

                            if (enemyList[j].health <= 0)
                            {

                                activeExplosion = true;
                                
                                if (activeExplosion)
                                {
                                    timeToNextProjectile = TimeSpan.Zero;
                                    Vector3 startPosition = enemyList[j].position;
                                    startPosition.Y = startPosition.Y + 550.0f;
                                    startPosition.Z = startPosition.Z - 500.0f;
                                    UpdateExplosions(gameTime, startPosition);

                                    Cue deathSound;
                                    if (random.Next(0, 2) == 1)
                                        deathSound = soundBank.GetCue("explosion1");
                                    else
                                        deathSound = soundBank.GetCue("explosion2");

                                    if (voInitialized == 1)
                                    {
                                        if (VO.IsPlaying == true)
                                        {
                                            deathSound.SetVariable("Volume", -21.0f);
                                        }
                                    }
                                    audioEmitter.Position = enemyList[j].position;
                                    audioListener.Position = ship.Position;
                                    deathSound.Apply3D(audioListener, audioEmitter);
                                    deathSound.Play();
                                    engine.Update();
                                    
                                }
                                // A shot kill lowers the alive count, counts toward the story and
                                // frees the slot.
                                numOfAliveEnemies -= 1;
                                enemiesDestroyed += 1;
                                enemyList[j].isActive = false;

                                if (enemiesDestroyed == 8)
                                {
                                    playVO = 1;
                                }
                                else
                                {
                                    if (enemiesDestroyed == 22)
                                    {
                                        playVO = 1;
                                    }
                                    else
                                    {
                                        if (enemiesDestroyed == 36)
                                        {
                                            playVO = 1;
                                        }
                                        else
                                        {
                                            if (enemiesDestroyed == 50)
                                            {
                                                playVO = 1;
                                            }
                                            else
                                            {
                                                if (enemiesDestroyed == 63)
                                                {
                                                    playVO = 1;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A live shot is removed when it hits, and break ends the enemy scan
                            // so one shot damages one enemy.
                            if (bullet.timer > 0)
                                bulletList.RemoveAt(i);
                            break;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Spawn enemy ships near the camera.
        /// </summary>    
        private void SpawnEnemies()
        {
            // Horde mode places 20 enemies per wave, so wave 3 gives 60; otherwise the whole pool
            // of 150 is filled. Slots are reused from index 0 upward.
            int amountOfEnemies;
            if (hordeModeTrue == 1)
            {
                amountOfEnemies = hordeCurrentWave * 20;
            }
            else
            {
                amountOfEnemies = startingEnemies;
            }

            for (int i = 0; i < amountOfEnemies; i++)
            {
                enemyList[i].Reset();

                // The starting heading is chosen among forward, right and left, each test drawing
                // a fresh number; the currentDirection set after the chain is forward in every
                // case.
                if (random.Next(3) == 0)
                {
                    enemyList[i].direction = enemyList[i].forward;
                    enemyList[i].currentDirection = "forward";
                }
                else if (random.Next(3) == 1)
                {
                    enemyList[i].direction = enemyList[i].right;
                    enemyList[i].currentDirection = "right";
                }
                else if (random.Next(3) == 2)
                {
                    enemyList[i].direction = enemyList[i].left;
                    enemyList[i].currentDirection = "left";
                }
                else
                {
                    enemyList[i].direction = enemyList[i].forward;
                }
                enemyList[i].currentDirection = "forward";
                // Starting thrust uses the same scheme as the in-play speed changes: 0.5 to 0.9,
                // with 0.7 when no test matched.
                if (random.Next(5) == 0)
                {
                    enemyList[i].thrust = 0.5f;
                }
                else if (random.Next(5) == 1)
                {
                    enemyList[i].thrust = 0.6f;
                }
                else if (random.Next(5) == 2)
                {
                    enemyList[i].thrust = 0.7f;
                }
                else if (random.Next(5) == 3)
                {
                    enemyList[i].thrust = 0.8f;
                }
                else if (random.Next(5) == 4)
                {
                    enemyList[i].thrust = 0.9f;
                }
                else
                {
                    enemyList[i].thrust = 0.7f;
                }

                // Speed changes come after 200 to 599 updates and the first turn after 50 to 249.
                enemyList[i].speedTimer = random.Next(200, 600);
                enemyList[i].directionTimer = random.Next(50, 250);
                // Position: up to 80000 to either side of the ship, 0 to 30000 above it and 60000
                // to 80000 toward -Z from it.
                if (random.Next(2) == 0)
                {
                    enemyList[i].position.X = ship.Position.X + random.Next(0, 80000);
                }
                else
                {
                    enemyList[i].position.X = ship.Position.X + random.Next(-80000, 0);
                }
                enemyList[i].position.Y = ship.Position.Y + random.Next(0, 30000);
                enemyList[i].position.Z = ship.Position.Z - random.Next(60000, 80000);

                // Health is 3 or 4, since the upper bound of Random.Next is exclusive.
                enemyList[i].health = random.Next(3,5);
                enemyList[i].isActive = true;
                enemyList[i].resetDirectionTimer = false;
                enemyList[i].canon = 1;
                // Each placed enemy adds to the alive count that gameplay uses to detect the end
                // of a wave.
                numOfAliveEnemies += 1;
            }
        }

        #endregion

        #region Explosions
        /// <summary>
        /// Helper lets us add new projectiles to the orbiting list.
        /// </summary>
        private void UpdateExplosions(GameTime gameTime, Vector3 startingPosition)
        {
            // Is it time to fire another projectile yet?
            timeToNextProjectile -= gameTime.ElapsedGameTime;

            // Adds a projectile built from the explosion, smoke and trail systems and the start
            // point, then adds one second to the timer; callers zero the timer first, so each call
            // adds one.
            if (timeToNextProjectile <= TimeSpan.Zero)
            {
                projectiles.Add(new Projectile(explosionParticles, explosionSmokeParticles, projectileTrailParticles, startingPosition));

                timeToNextProjectile += TimeSpan.FromSeconds(1);
            }
        }

        /// <summary>
        /// Helper updates the active explosion projectiles and removes the finished ones.
        /// </summary>
        private void UpdateProjectiles(GameTime gameTime)
        {
            int i = 0;

            // The index advances only when nothing was removed, so the entry that shifts into slot
            // i is checked too.
            while (i < projectiles.Count)
            {
                bool stillActive = projectiles[i].Update(gameTime);

                if (!stillActive)
                {
                    projectiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Helper for adding smoke plume particles to the damaged ship model.
        /// </summary>
        private void UpdateSmokePlume(Vector3 position, Vector3 offset, bool isPlayer)
        {
            // Enemy smoke uses the world position plus an unrotated offset; player smoke
            // transforms the offset by ship.World so it follows the ship's orientation, and the
            // position argument is not used for it.
            if (!isPlayer)
            {
                smokePlumeParticles.AddParticle(position + offset, Vector3.Zero);
            }

            if (isPlayer)
            {
                smokePlumeParticles.AddParticle(Vector3.Transform(offset, ship.World), Vector3.Zero);

            }
        }

        /// <summary>
        /// Moves enemy shots the same way as player shots and tests each against the player's
        /// sphere; a hit costs one health once the tutorial has ended, plays warnings by remaining
        /// health and explodes the ship at 0.
        /// </summary>
        private void UpdateEnemyBulletPositions(float moveSpeed, GameTime gameTime)
        {
            for (int i = 0; i < enemyBulletList.Count; i++)
            {
                EnemyBullet bullet = enemyBulletList[i];
                MoveForward(ref bullet.position, bullet.direction, moveSpeed * 2.0f);
                bullet.timer -= 100;
                enemyBulletList[i] = bullet;

                if (bullet.timer <= 0)
                {
                    enemyBulletList.RemoveAt(i);
                }

                BoundingSphere bulletSphere = new BoundingSphere(bullet.position, 0.05f);
                // Same player sphere as in gameplay: 37 times the ghoul mesh radius, centred 400
                // above the ship.
                BoundingSphere shipSphere = new BoundingSphere(ship.Position, ghoul.Meshes[0].BoundingSphere.Radius * 37f);
                shipSphere.Center = ship.Position + Vector3.Up * 400;
                if (bulletSphere.Intersects(shipSphere) && ship.health > 0)
                {
                    if (playerIsANoob == 0)
                    {
                        ship.health -= 1;
                        Cue shipHit = soundBank.GetCue("ship_hit");
                        if (voInitialized == 1)
                        {
                            if (VO.IsPlaying == true)
                            {
                                shipHit.SetVariable("Volume", -17.0f);
                            }
                        }
                        shipHit.Play();
                    }

                    // Damage warnings follow the same thresholds as ramming: 50% at health 3 on
                    // Normal or 2 on Hardcore, critical at 1.
                    if ((ship.health == 3 && difficulty == 1) || (ship.health == 2 && difficulty == 2))
                    {
                        damagecue = soundBank.GetCue("damage50%");
                        if (voInitialized == 1)
                        {
                            if (VO.IsPlaying == true)
                            {
                                damagecue.SetVariable("Volume", -14.0f);
                            }
                        }
                        damagecue.Play();
                    }
                    else
                    {
                        if (ship.health == 1)
                        {
                            if (damagecue.IsPlaying == true && damagecue.Name == "damage50%") { if (damagecue.Name != null) { damagecue.Stop(AudioStopOptions.Immediate); } }
                            damagecue = soundBank.GetCue("criticaldamage");
                            if (voInitialized == 1)
                            {
                                if (VO.IsPlaying == true)
                                {
                                    damagecue.SetVariable("Volume", -14.0f);
                                }
                            }
                            damagecue.Play();
                        }
                    }

                    if (ship.health <= 0)
                    {
                        timeToNextProjectile = TimeSpan.Zero;
                        Vector3 startPosition = ship.Position;
                        startPosition.Y = startPosition.Y + 600.0f;
                        startPosition.Z = startPosition.Z - 500.0f;
                        UpdateExplosions(gameTime, startPosition);
                        playerEngine.Stop(AudioStopOptions.AsAuthored);
                        Cue deathSound;
                        if (random.Next(0, 2) == 1)
                            deathSound = soundBank.GetCue("explosion1");
                        else
                            deathSound = soundBank.GetCue("explosion2");
                        deathSound.Play();
                    }
                    // A live shot is removed on its hit, and break limits the player to one hit
                    // per update.
                    if (bullet.timer > 0)
                        enemyBulletList.RemoveAt(i);
                    break;
                }
            }
        }


        /// <summary>
        /// Helper for drawing the enemy bullets.
        /// </summary>
        private void DrawEnemyBullets()
        {
            // Same quad setup as DrawBullets but with the enemy texture; it keeps whatever depth
            // state DrawBullets left on the device.
            quadEffect.World = Matrix.Identity;
            quadEffect.View = camera.View;
            quadEffect.Projection = camera.Projection;
            quadEffect.TextureEnabled = true;
            quadEffect.Texture = enemyBullet;
            for (int i = 0; i < enemyBulletList.Count; i++)
            {
                Quad quad = new Quad(enemyBulletList[i].position, -ship.Direction, ship.Up, 550.0f, 550.0f);
                device.BlendState = BlendState.Additive;
                foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    base.GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, quad.Vertices, 0, 4, quad.Indices, 0, 2);
                }
            }
        }

        /// <summary>
        /// Helper for spawning the transports and the capitol ship.
        /// </summary>
        private void SpawnCapitolShip()
        {
            // Stage 2 fills all three slots with transports at X 70000, -70000 and 0, placed
            // 1,150,000 to 1,209,999 toward +Z from the ship; each is reset after placement and
            // then given speed 3500.
            if (storyObjective == 2)
            {
                int numberOfTransports = 0;
                int currentTransport = 0;
                for (int i = 0; i < 3; i++)
                {
                    numberOfTransports += 1;
                    capitolList[currentTransport].name = "transport";
                    capitolList[currentTransport].position = Vector3.Zero;
                    if(numberOfTransports == 1){ capitolList[currentTransport].position.X = 70000; }
                    else
                    {
                        if (numberOfTransports == 2) { capitolList[currentTransport].position.X = -70000; }
                        else
                        {
                            capitolList[currentTransport].position.X = 0;
                        }
                    }
                    capitolList[currentTransport].position.Z += (ship.Position.Z + random.Next(1150000, 1210000));
                    capitolList[currentTransport].Reset();
                    capitolList[currentTransport].transportSpeed = 3500;
                    capitolList[currentTransport].isActive = true;
                    currentTransport += 1;
                }
            }

            // Stage 3 reuses slot 0 for the capital ship, lined up on the ship's X and moved
            // 1,100,000 toward -Z from its previous Z.
            if (storyObjective == 3)
            {
                int currentTransport = 0;
                for (int i = 0; i < 1; i++)
                {
                    capitolList[currentTransport].name = "capitolShip";
                    capitolList[currentTransport].position.X = ship.Position.X;
                    capitolList[currentTransport].position.Z = capitolList[currentTransport].position.Z - 1100000;
                    capitolList[currentTransport].Reset();

                    capitolList[currentTransport].isActive = true;
                    currentTransport += 1;
                }
            }


        }

        #endregion
    }
}
