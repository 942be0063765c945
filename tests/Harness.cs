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
    /// as its working directory. One at a time: MonoGame runs one Game per process.
    /// </summary>
    sealed class Play : IDisposable
    {
        static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        public readonly Game game;

        public Play(bool freshSettings = true)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (freshSettings) File.Delete("options.xml");
            Hold();
            game = new Game();
            game.RunOneFrame();
        }

        /// <summary>
        /// Runs frames of 1/60 s with these keys down.
        /// </summary>
        public void Frames(int count, params Keys[] keys)
        {
            Hold(keys);
            for (var i = 0; i < count; i++) game.RunOneFrame();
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
}
