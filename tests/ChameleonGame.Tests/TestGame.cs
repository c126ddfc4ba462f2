using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Chameleon.GameTests
{
    // The game as the tests drive it: frames of 1/60 s with the given keys held, as the window would deliver them.
    public class TestGame : ChameleonGame
    {
        static readonly TimeSpan Frame = TimeSpan.FromTicks(166667);
        TimeSpan total;
        // MonoGame's keyboard state is the list the SDL window fills from key events.
        List<Keys> Held => (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public string Current { get => currentLevel; set => currentLevel = value; }
        public string Next => nextLevel;
        public Texture2D TutorialCard => tutorialCardTex;
        public Collection<Guard> Guards => guards;

        public void Hold(params Keys[] keys) { Held.Clear(); Held.AddRange(keys); }

        public void Step(int frames = 1, params Keys[] keys)
        {
            Hold(keys);
            for (int i = 0; i < frames; i++)
            {
                var time = new GameTime(total += Frame, Frame);
                Update(time);
                Draw(time);
            }
        }

        public void Press(Keys key) { Step(1, key); Step(1); }

        // Plays up to 300 frames while the game stays in the given state.
        public void While(GameState during, params Keys[] keys)
        {
            for (int i = 0; i < 300 && state == during; i++) Step(1, keys);
        }

        // Clears the fades, loads a level file (a name beside the game, or a path) and plays it with the player settled on its floor.
        public void Play(string level)
        {
            state = GameState.Title;
            resetGame();
            LoadLevel(level);
            state = GameState.Playing;
            Step(20);
        }

        public void Load(string level) => LoadLevel(level);

        // Writes a level file of the given elements, on a floor at y 600 from x -40 to 3000, and returns its name.
        public static string Level(string name, string xml)
        {
            var path = Path.Combine(Path.GetTempPath(), "chameleon-" + name);
            File.WriteAllText(path + ".xml", "<level><wall x=\"-40\" y=\"600\" width=\"3040\" height=\"40\" tex=\"floor\"/>" + xml + "</level>");
            return path;
        }

        public void Put(float x, float y) { player.Position = new Vector2(x, y); Step(5); }

        public Color PixelAtPlayer()
        {
            var data = new Color[1];
            var p = player.Position - cameraOffset;
            GraphicsDevice.GetBackBufferData(new Rectangle((int)p.X, (int)p.Y, 1, 1), data, 0, 1);
            return data[0];
        }
    }

    // One game for all tests, on its own thread: MonoGame runs GL work only on the thread that made the game.
    public static class Host
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static TestGame game;
        static Exception startError;

        static Host()
        {
            new Thread(() =>
            {
                try { game = new TestGame(); game.RunOneFrame(); }
                catch (Exception e) { startError = e; }
                foreach (var action in work.GetConsumingEnumerable()) action();
            }) { IsBackground = true }.Start();
        }

        public static void Run(Action<TestGame> test)
        {
            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { if (startError != null) throw startError; test(game); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                done.Set();
            });
            done.Wait();
            error?.Throw();
        }
    }
}
