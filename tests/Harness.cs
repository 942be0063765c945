using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Encompass;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Shmup.Tests
{
    /// <summary>
    /// The real game, run frame by frame in this process (under Xvfb), from the test output folder
    /// as its working directory. Each frame is one Update and Draw of exactly 1/60 s, however long
    /// it takes to run.
    /// </summary>
    sealed class Play : IDisposable
    {
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);
        static readonly TimeSpan frame = TimeSpan.FromSeconds(1 / 60.0);

        public readonly SteppedGame game;
        TimeSpan time = frame;

        public Play(bool freshSettings = true)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (freshSettings) File.Delete("options.xml");
            Hold();
            game = new SteppedGame();
            game.RunOneFrame();
        }

        /// <summary>
        /// A new game with a run started from the title menu (PLAY), its ship in place.
        /// </summary>
        public static Play Run()
        {
            var play = new Play();
            play.Frames(2);
            play.Frames(1, Keys.Z);
            play.Frames(2);
            return play;
        }

        /// <summary>
        /// Runs frames with these keys down.
        /// </summary>
        public void Frames(int count, params Keys[] keys)
        {
            Hold(keys);
            for (var i = 0; i < count; i++)
            {
                time += frame;
                game.Step(new GameTime(time, frame));
            }
        }

        /// <summary>
        /// Presses and releases a key, a frame each.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            foreach (var key in keys)
            {
                Frames(1, key);
                Frames(1);
            }
        }

        public static void Hold(params Keys[] keys) => setKeys.Invoke(null, new object[] { keys.ToList() });

        /// <summary>
        /// Hands a message to the engines of the next frame.
        /// </summary>
        public void Send<T>(T message) where T : struct => Game.world.state.Send(message);

        /// <summary>
        /// Changes the one component of this type, between frames.
        /// </summary>
        public void Change<T>(Func<T, T> change) where T : struct
        {
            var entity = All<T>().Keys.Single();
            All<T>()[entity] = change(All<T>()[entity]);
        }

        /// <summary>
        /// Where Calm clears enemies: those below this height.
        /// </summary>
        public float clearBelow = float.NegativeInfinity;

        /// <summary>
        /// Runs frames with the enemies (bosses aside) and their bullets cleared away before each,
        /// so that none hits the ship; what a frame makes is there after it.
        /// </summary>
        public void Calm(int count, params Keys[] keys)
        {
            for (var i = 0; i < count; i++)
            {
                var enemies = All<Components.EnemyComponent>().Keys.Where(e => !All<Components.BossComponent>().ContainsKey(e) && Position(e).Y > clearBelow);
                var bullets = All<Components.BulletComponent>().Where(b => b.Value.damages == Components.Damages.Player).Select(b => b.Key);
                foreach (var entity in enemies.Concat(bullets).ToList()) Game.world.state.Destroy(entity);
                Frames(1, keys);
            }
        }

        public Entity Player => All<Components.PlayerComponent>().Keys.Single();

        public Vector2 Position(Entity entity)
        {
            var position = All<Components.TransformComponent>()[entity].transform.Position;
            return new Vector2(position.X, position.Y);
        }

        public Dictionary<Entity, T> All<T>() where T : struct => Game.world.state.Store<T>();

        public T One<T>() where T : struct => All<T>().Values.Single();

        /// <summary>
        /// The strings on screen, top to bottom.
        /// </summary>
        public List<string> Texts() => All<Components.TextComponent>()
            .OrderBy(t => All<Components.TransformComponent>()[t.Key].transform.Position.Y)
            .Select(t => t.Value.text).ToList();

        /// <summary>
        /// The menu text that pulses bigger, as the chosen one does.
        /// </summary>
        public string Chosen()
        {
            for (var i = 0; i < 20; i++)
            {
                Frames(1);
                var big = All<Components.TextComponent>().Where(t => All<Components.TransformComponent>()[t.Key].transform.Scale.X > 1).ToList();
                if (big.Count > 0) return Assert.Single(big).Value.text;
            }
            return null;
        }

        /// <summary>
        /// How many pixels of the 300x400 game screen have this colour.
        /// </summary>
        public static int Pixels(Color color, Microsoft.Xna.Framework.Rectangle? area = null)
        {
            var rect = area ?? Game.renderTarget.Bounds;
            var data = new Color[rect.Width * rect.Height];
            Game.renderTarget.GetData(0, rect, data, 0, data.Length);
            return data.Count(c => c == color);
        }

        /// <summary>
        /// Leaves the game undisposed and referenced: disposing shuts OpenAL down for good, and
        /// the finalizers of a collected game's graphics crash the process.
        /// </summary>
        public void Dispose()
        {
            Hold();
            kept.Add(game);
        }

        static readonly List<Game> kept = new List<Game>();
    }

    class SteppedGame : Game
    {
        public void Step(GameTime gameTime)
        {
            Update(gameTime);
            if (BeginDraw())
            {
                Draw(gameTime);
                EndDraw();
            }
        }
    }
}
