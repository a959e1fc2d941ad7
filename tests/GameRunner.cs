using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Stubs;
using Xunit;
using Xunit.Abstractions;

// One game runs for the whole test run, so the tests run one after another, and the exit, which
// ends that game, runs last.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("TorveFen.Tests.ExitLast", "TorveFen.Tests")]

namespace TorveFen.Tests
{
    public class ExitLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(collection => collection.DisplayName == "Exit");
        }
    }

    /// <summary>
    /// Runs the one MyGame of the test run in its own loop on its own thread, with saves in a
    /// folder of the run's own. Tests hand it work that runs on that thread at the start of a
    /// frame, after the controller stand-in and before the game's own Update.
    /// </summary>
    class GameRunner : GameComponent
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "TorveFen.Tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string SaveFolder = Path.Combine(DataFolder, "SavedGames", "360 Lines");
        public static MyGame RunningGame;
        public static Thread GameThread;
        static Exception GameError;

        static Func<object> Work;
        static object WorkResult;
        static Exception WorkError;
        static readonly AutoResetEvent WorkDone = new AutoResetEvent(false);

        GameRunner(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            Func<object> work = Interlocked.Exchange(ref Work, null);
            if (work == null) return;
            try { WorkResult = work(); }
            catch (Exception e) { WorkError = e; }
            WorkDone.Set();
        }

        static void Start()
        {
            if (GameThread != null) return;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            GameThread = new Thread(() =>
            {
                try
                {
                    RunningGame = new MyGame();
                    RunningGame.Components.Add(new GameRunner(RunningGame));
                    RunningGame.Run();
                }
                catch (Exception e) { GameError = e; }
            });
            GameThread.Start();
            Until(() => Globals.Options != null && Globals.HighScores != null);
        }

        /// <summary>
        /// Runs work on the game's thread in the next frame and returns its result.
        /// </summary>
        public static T On<T>(Func<T> work)
        {
            Start();
            WorkError = null;
            Work = () => work();
            while (!WorkDone.WaitOne(100))
            {
                if (!GameThread.IsAlive) throw new Exception("The game stopped.", GameError);
            }
            if (WorkError != null) throw new Exception("Failed on the game's thread.", WorkError);
            return (T)WorkResult;
        }

        public static void On(Action work)
        {
            On<object>(() => { work(); return null; });
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) On(() => { });
        }

        /// <summary>
        /// Waits, frame by frame, up to the time given, for the condition read on the game's thread.
        /// </summary>
        public static void Until(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!On(condition))
            {
                if (DateTime.Now > end) throw new TimeoutException("The game did not reach the state in time.");
            }
        }

        /// <summary>
        /// Holds the buttons on the controller stand-in for the frames given, as the game reads them,
        /// then lets them go and waits until the game has read that too.
        /// </summary>
        public static void Hold(int frames, params Buttons[] buttons)
        {
            On(() => { foreach (Buttons button in buttons) VirtualController.Held.Add(button); });
            Frames(frames - 1);
            On(() => VirtualController.Held.Clear());
            Frames(2);
        }

        public static void Press(params Buttons[] buttons)
        {
            Hold(2, buttons);
        }

        public static object Field(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).GetValue(owner is Type ? null : owner);
        }

        static List<string> Items()
        {
            return ((IEnumerable)Field(Globals.Menu, "MenuItems")).Cast<SMenuItem>().Select(item => item.Text).ToList();
        }

        public static List<string> MenuTexts()
        {
            return On(() => Items());
        }

        public static string SelectedText()
        {
            return On(() => Items()[(int)Field(Globals.Menu, "SelectedIndex")]);
        }

        /// <summary>
        /// The main menu with no game running, as after the start.
        /// </summary>
        public static void MainMenu()
        {
            On(() =>
            {
                Gameplay.GameplayState = EGameplayState.NoGame;
                Globals.Menu.LoadMainMenu();
            });
            Frames(2);
        }

        /// <summary>
        /// Moves the main menu's selection down to the entry named.
        /// </summary>
        public static void Select(string text)
        {
            for (int i = 0; i < 10 && SelectedText() != text; i++) Press(Buttons.DPadDown);
            Assert.Equal(text, SelectedText());
        }

        /// <summary>
        /// A game dealt and ready for a move, with the help already seen.
        /// </summary>
        public static void NewGame()
        {
            On(() =>
            {
                Globals.Options.ShowHelpBeforeGame = false;
                Globals.Menu.NewGame_EventHandler();
            });
            Until(() => Gameplay.GameplayState == EGameplayState.Playing);
        }

        /// <summary>
        /// Empties the board, then puts Normal balls of the colours given at the squares given.
        /// </summary>
        public static void Board(params (int x, int y, int color)[] balls)
        {
            On(() =>
            {
                Gameplay.BoardBalls = new CBall[9, 9];
                foreach (var ball in balls) Gameplay.BoardBalls[ball.x, ball.y] = new CBall(ball.color, EBallState.Normal);
            });
        }

        public static int BallCount()
        {
            return On(() => Gameplay.BoardBalls.Cast<CBall>().Count(ball => ball != null));
        }
    }
}
