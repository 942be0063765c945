/*
 * Runs the MonoGame loop for the game. At load it scans the compiled content folders into static
 * sprite, sound and music tables, loads or creates the options file, and builds an Encompass world
 * from every engine and renderer. Each update advances the world unless a sleep is pending, moves
 * the background shader's clock and decays screen shakes. Each draw paints the background and the
 * world into a fixed 300×400 target, then scales that target through the palette shader onto the
 * window, offset by the shake. Other classes reach the assets, sprite batch, fonts and frame time
 * through static members, so those hold values only after LoadContent has run.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MoonTools.Core.Structs;
using Encompass;
using Shmup.Engines;
using Shmup.Components;
using Shmup.Messages;
using Shmup.Renderers;
using Action = Shmup.Messages.Action;

namespace Shmup
{
    class Game : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Set by the constructor, so static code can reach the instance methods Sleep and Shake.
        /// </summary>
        public static Game game;
        public static GraphicsDeviceManager graphics;
        public static SpriteBatch spriteBatch;
        public static RenderTarget2D renderTarget;
        /// <summary>
        /// Replaced at the start of every Update; renderers such as AmmoRenderer read its elapsed
        /// time to step their animations.
        /// </summary>
        public static GameTime gameTime;
        public static SpriteFont bigFont;
        public static SpriteFont smallFont;

        /// <summary>
        /// Keyed by file name without extension; the value is the sheet, its frame count and
        /// seconds per frame, with (1, 0) for a sprite that has no XML description.
        /// </summary>
        static Dictionary<string, (Texture2D, int, float)> sprites;
        /// <summary>
        /// One instance per effect, so playing the same name again reuses that single instance
        /// rather than layering copies.
        /// </summary>
        static Dictionary<string, SoundEffectInstance> sounds;
        public static Dictionary<string, SoundEffectInstance> music;
        public static World world;

        /// <summary>
        /// One entry per line of Content/game-overs.txt.
        /// </summary>
        static string[] gameOvers;

        Effect paletteEffect;
        Effect backgroundEffect;
        Texture2D backgroundTexture;

        /// <summary>
        /// Rebuilt from the shaking list on every update that is not sleeping, and applied as a
        /// pixel offset when the scaled frame is drawn to the window.
        /// </summary>
        Vector2 shakeVector = Vector2.Zero;
        /// <summary>
        /// Each entry is (intensity, seconds remaining).
        /// </summary>
        List<(float, float)> shaking = new List<(float, float)>();
        /// <summary>
        /// While sleeping is set, Update freezes the world, the background clock and the shakes,
        /// and only counts sleepTime down.
        /// </summary>
        bool sleeping;
        float sleepTime;

        /// <summary>
        /// Remembers that F12 is still down, so one press takes one screenshot.
        /// </summary>
        bool screenshotHeld;

        public Game()
        {
            graphics = new GraphicsDeviceManager(this);
            game = this;
            Window.AllowUserResizing = true;
            this.Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that had no .xnb file under bin/sprites.
        /// </summary>
        public static (Texture2D sheet, int frames, float frameTime) GetSprite(string filename)
        {
            return sprites[filename];
        }

        public static SoundEffectInstance GetSound(string name)
        {
            return sounds[name];
        }

        public static SoundEffectInstance GetMusic(string name)
        {
            return music[name];
        }

        public static string GetGameOver()
        {
            // GetInt has an exclusive upper bound, so the index runs from 0 to Length - 1.
            return gameOvers[RNG.GetInt(0, gameOvers.Length)];
        }

        /// <summary>
        /// The stored duration is a tenth of the argument, so Sleep(1) pauses for 0.1 seconds of
        /// game time; a second call replaces the remaining time instead of adding to it.
        /// </summary>
        public void Sleep(float time)
        {
            sleeping = true;
            sleepTime = time * 0.1f;
        }

        public void Shake(float intensity, float time)
        {
            // Shakes stack: every live entry adds its own random offset on each update until its
            // time runs out.
            shaking.Add((intensity, time));
        }

        protected override void Initialize()
        {
            Window.Title = "CORPSE REVIVER";
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Must come first, because RNG throws on any call before its Random exists.
            RNG.Initialize();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Fixed logical resolution; all game drawing lands here and is scaled to the window in
            // Draw.
            renderTarget = new RenderTarget2D(graphics.GraphicsDevice, 300, 400);
            bigFont = Content.Load<SpriteFont>("bin/BigFont");
            smallFont = Content.Load<SpriteFont>("bin/SmallFont");
            paletteEffect = Content.Load<Effect>("bin/palette");
            backgroundEffect = Content.Load<Effect>("bin/background");
            // Blank texture of the same size as the target; it serves only as the surface the
            // background shader paints over.
            backgroundTexture = new Texture2D(GraphicsDevice, renderTarget.Width, renderTarget.Height);
            gameOvers = File.ReadAllLines("Content/game-overs.txt");

            sprites = new Dictionary<string, (Texture2D, int, float)>();
            // Sprites are found by listing compiled .xnb files on disk under the working
            // directory, so the game must start from a folder that contains Content.
            var path = Path.Join(Directory.GetCurrentDirectory(), Content.RootDirectory, "bin/sprites");
            var files = Directory.GetFiles(path, "*.xnb");
            foreach (var file in files)
            {
                var filename = Path.GetFileNameWithoutExtension(file);
                var texture = Content.Load<Texture2D>("bin/sprites/" + filename);
                // Animation data lives in an uncompiled Content/sprites/<name>.xml holding frames
                // and frametime elements; without that file the sprite is treated as a single
                // still frame.
                var xml = Path.Join(Directory.GetCurrentDirectory(), Content.RootDirectory, "sprites", filename + ".xml");
                if (File.Exists(xml))
                {
                    var doc = new System.Xml.XmlDocument();
                    doc.Load(xml);
                    var frames = Convert.ToInt32(doc.GetElementsByTagName("frames").Item(0).InnerText);
                    // Invariant culture makes a value such as 0.1 parse the same under any system
                    // locale.
                    var frametime = (float) Convert.ToDouble(doc.GetElementsByTagName("frametime").Item(0).InnerText, CultureInfo.InvariantCulture);
                    sprites.Add(filename, (texture, frames, frametime));
                }
                else
                {
                    sprites.Add(filename, (texture, 1, 0));
                }
            }
            
            sounds = new Dictionary<string, SoundEffectInstance>();
            path = Path.Join(Directory.GetCurrentDirectory(), Content.RootDirectory, "bin/sounds");
            files = Directory.GetFiles(path, "*.xnb");
            foreach (var file in files)
            {
                var filename = Path.GetFileNameWithoutExtension(file);
                var sfx = Content.Load<SoundEffect>("bin/sounds/" + filename);
                sounds.Add(filename, sfx.CreateInstance());
            }

            music = new Dictionary<string, SoundEffectInstance>();
            path = Path.Join(Directory.GetCurrentDirectory(), Content.RootDirectory, "bin/music");
            files = Directory.GetFiles(path, "*.xnb");
            foreach (var file in files)
            {
                var filename = Path.GetFileNameWithoutExtension(file);
                var se = Content.Load<SoundEffect>("bin/music/" + filename).CreateInstance();
                // Music tracks repeat until stopped, unlike the one-shot sound instances.
                se.IsLooped = true;
                music.Add(filename, se);
            }

            var builder = new WorldBuilder(32768);
            builder.AddEngine<InputEngine>(new InputEngine());
            builder.AddEngine<SpriteEngine>(new SpriteEngine());
            builder.AddEngine<PlayerEngine>(new PlayerEngine());
            builder.AddEngine<ShapeEngine>(new ShapeEngine());
            builder.AddEngine<TransformEngine>(new TransformEngine());
            builder.AddEngine<CollisionEngine>(new CollisionEngine());
            builder.AddEngine<EnemyEngine>(new EnemyEngine());
            builder.AddEngine<BulletEngine>(new BulletEngine());
            builder.AddEngine<LevelEngine>(new LevelEngine());
            builder.AddEngine<DaffodilEngine>(new DaffodilEngine());
            builder.AddEngine<MainMenuEngine>(new MainMenuEngine());
            builder.AddEngine<FlickerEngine>(new FlickerEngine());
            builder.AddEngine<PowerupEngine>(new PowerupEngine());
            builder.AddEngine<TulipEngine>(new TulipEngine());
            builder.AddEngine<BloodEngine>(new BloodEngine());
            builder.AddEngine<TextEngine>(new TextEngine());
            builder.AddEngine<ScoreEngine>(new ScoreEngine());
            builder.AddEngine<SeraphEngine>(new SeraphEngine());
            builder.AddEngine<SoundEngine>(new SoundEngine());
            builder.AddEngine<OptionsMenuEngine>(new OptionsMenuEngine());
            builder.AddEngine<MusicEngine>(new MusicEngine());
            builder.AddEngine<DeathEngine>(new DeathEngine());
            builder.AddEngine<TriangleEngine>(new TriangleEngine());
            builder.AddEngine<SunEngine>(new SunEngine());
            builder.AddEngine<ShrimpEngine>(new ShrimpEngine());
            builder.AddEngine<TibiaEngine>(new TibiaEngine());
            builder.AddEngine<FishEngine>(new FishEngine());
            builder.AddEngine<CrownEngine>(new CrownEngine());
            builder.AddEngine<KnifeEngine>(new KnifeEngine());
            builder.AddEngine<OuroborosEngine>(new OuroborosEngine());
            builder.AddEngine<StarEngine>(new StarEngine());
            builder.AddEngine<TetrahedronEngine>(new TetrahedronEngine());
            builder.AddEngine<OctahedronEngine>(new OctahedronEngine());
            builder.AddEngine<VictoryEngine>(new VictoryEngine());

            // The second argument is the renderer layer: sprites go on 1, the ammo, blood and boss
            // health overlays on 2, and text on 3.
            builder.AddGeneralRenderer<SpriteRenderer>(new SpriteRenderer(), 1);
            builder.AddGeneralRenderer<AmmoRenderer>(new AmmoRenderer(), 2);
            builder.AddGeneralRenderer<BloodRenderer>(new BloodRenderer(), 2);
            builder.AddGeneralRenderer<BossHealthRenderer>(new BossHealthRenderer(), 2);
            builder.AddGeneralRenderer<TextRenderer>(new TextRenderer(), 3);

            // menu thing is always there duh
            var entity = builder.CreateEntity();
            // Same options.xml in the working directory that SaveSettings writes and reads.
            var settingsFile = Path.Join(Directory.GetCurrentDirectory(), "options.xml");
            if (!File.Exists(settingsFile))
            {
                // Defaults for a first launch: both volumes at 3, arrows or D-pad to move, Z or B
                // to shoot, X or A to bomb; they are written out at once so later launches take
                // the read branch.
                OptionsComponent options;
                options.menuOpen = false;
                options.rebinding = false;
                options.musicVolume = 3;
                options.sfxVolume = 3;
                options.bindings = new Dictionary<Action, (Keys, Buttons)>()
                {
                    {Action.Up, (Keys.Up, Buttons.DPadUp)},
                    {Action.Down, (Keys.Down, Buttons.DPadDown)},
                    {Action.Left, (Keys.Left, Buttons.DPadLeft)},
                    {Action.Right, (Keys.Right, Buttons.DPadRight)},
                    {Action.Shoot, (Keys.Z, Buttons.B)},
                    {Action.Bomb, (Keys.X, Buttons.A)},
                };
                builder.SetComponent<OptionsComponent>(entity, options);
                SaveSettings.Write(options);
            }
            else
            {
                builder.SetComponent<OptionsComponent>(entity, SaveSettings.Read());
            }

            // start msc
            PlayMusicMessage e;
            // Sent on the builder before the world is built, so the intro track is requested as
            // soon as the world runs.
            e.name = "intro";
            builder.SendMessage<PlayMusicMessage>(e);

            world = builder.Build();
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        protected override void Update(GameTime gt)
        {
            gameTime = gt;
            var elapsed = gt.ElapsedGameTime.TotalSeconds;
            // During a sleep nothing but the countdown in the else branch advances.
            if (!sleeping)
            {
                world.Update(elapsed);
                // The time parameter accumulates inside the effect itself, so the background
                // animates from total unpaused time.
                foreach (var param in backgroundEffect.Parameters)
                {
                    if (param.Name == "time")
                    {
                        param.SetValue(param.GetValueSingle() + (float) elapsed);
                    }
                }
                // Every entry adds a random amount between minus and plus its intensity on each
                // axis; shakes of intensity 2 and 3 together give an offset of up to 5 pixels per
                // axis this frame.
                shakeVector = Vector2.Zero;
                for (int i = 0; i < shaking.Count; i++)
                {
                    var sh = shaking[i];
                    shakeVector += new Vector2(RNG.GetFloat(-1, 1) * sh.Item1, RNG.GetFloat(-1, 1) * sh.Item1);
                    // Removal happens after the offset is summed, so an entry added with zero or
                    // negative time still contributes for exactly one update.
                    shaking[i] = (sh.Item1, sh.Item2 - (float)elapsed);
                }
                shaking.RemoveAll(s => s.Item2 <= 0);
            }
            else
            {
                // Counts down in real elapsed seconds; sleepTime is set back to zero so a late
                // frame leaves no negative remainder.
                sleepTime -= (float)elapsed;
                if (sleepTime <= 0)
                {
                    sleepTime = 0;
                    sleeping = false;
                }
            }
            base.Update(gt);
        }

        /// <summary>
        /// Redraws the already rendered 300×400 target at width by height through the palette
        /// shader into a temporary target and saves it as a PNG in the working directory, named
        /// from the current UTC file time. It depends on renderTarget holding the current frame,
        /// which is why Draw calls it after the world has drawn.
        /// </summary>
        void TakeScreenshot(int width, int height)
        {
            // Render scene at higher resolution
            RenderTarget2D hqRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, width, height);
            GraphicsDevice.SetRenderTarget(hqRenderTarget);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, paletteEffect);
            spriteBatch.Draw(renderTarget, new Rectangle(0, 0, width, height), Microsoft.Xna.Framework.Color.White);
            spriteBatch.End();
            // Restores the back buffer as the active target before the temporary target is saved
            // and disposed.
            GraphicsDevice.SetRenderTarget(null);
            using (var stream = File.Create(DateTime.UtcNow.ToFileTime().ToString() + ".png"))
            {
                hqRenderTarget.SaveAsPng(stream, width, height);
            }
            hqRenderTarget.Dispose();
        }

        protected override void Draw(GameTime gameTime)
        {   
            // Keeps the 3:4 aspect ratio and fits the window height: an 800-pixel-tall window
            // gives sw = 800 × 300/400 = 600 and sh = 600 × 400/300 = 800.
            int sw = (int)(Window.ClientBounds.Height * ((float) renderTarget.Width / renderTarget.Height));
            int sh = (int)(sw * ((float) renderTarget.Height / renderTarget.Width));
            graphics.PreferredBackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            graphics.PreferredBackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            // Background first, then the world on top, all at logical resolution.
            GraphicsDevice.SetRenderTarget(renderTarget);
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, backgroundEffect);
            // Stretches the background texture to the target; as both are created the same size,
            // the scale works out to (1, 1).
            spriteBatch.Draw(backgroundTexture, Vector2.Zero, null, null, null, 0, new Vector2((float) renderTarget.Width / backgroundTexture.Width, (float) renderTarget.Height / backgroundTexture.Height));
            spriteBatch.End();

            world.Draw();

            GraphicsDevice.SetRenderTarget(null);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, paletteEffect);
            // Centred horizontally and shifted by the shake; vertically it starts at the top plus
            // the shake, because sh already fills the window height.
            spriteBatch.Draw(renderTarget, new Rectangle((int)((Window.ClientBounds.Width - sw) / 2f + shakeVector.X), (int)(shakeVector.Y), sw, sh), Microsoft.Xna.Framework.Color.White);
            spriteBatch.End();

            var keys = Keyboard.GetState();
            // Uses sw and sh so the screenshot matches the size shown on screen, taken once per
            // press of F12.
            if (!screenshotHeld && keys.IsKeyDown(Keys.F12))
            {
                TakeScreenshot(sw, sh);
                screenshotHeld = true;
            }
            else if (keys.IsKeyUp(Keys.F12))
            {
                screenshotHeld = false;
            }

            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// Shared random source for the whole game; every getter throws NullReferenceException until
    /// Initialize has run.
    /// </summary>
    public static class RNG
    {
        static Random random;
        public static void Initialize()
        {
            random = new Random();
        }
        public static float GetFloat(float min = 0, float max = 1)
        {
            // Uniform float from min up to, but below, max.
            return ((float) random.NextDouble()) * (max - min) + min;
        }
        public static int GetInt(int min, int max)
        {
            // Flooring the float gives integers from min to max - 1, for example GetInt(0, 3)
            // returns 0, 1 or 2, and GetInt(-2, 1) returns -2, -1 or 0.
            return (int) Math.Floor(GetFloat(min, max));
        }
        public static int GetIntInclusive(int min, int max)
        {
            // GetIntInclusive(1, 6) calls GetInt(1, 7), so it can return 6.
            return GetInt(min, max + 1);
        }
        /// <summary>
        /// Extension method, so any array can call it directly to pick one element.
        /// </summary>
        public static T GetRandomItem<T>(this T[] array)
        {
            return array[GetInt(0, array.Length)];
        }
    }
}
