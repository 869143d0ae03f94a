using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Lotus.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NashRevenge.Tests
{
    /// <summary>
    /// Runs Game1 as Program does, one frame at a time, on the one thread that MonoGame takes as
    /// its UI thread, with an SDL virtual game controller as player one's pad (a second one can
    /// be plugged in). Saves go to a fresh data folder for each game.
    /// </summary>
    public sealed unsafe class GameDriver : IDisposable
    {
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        static readonly Assembly MonoGame = typeof(Game).Assembly;

        public readonly Game1 Game;
        readonly object platform;
        readonly MethodInfo pumpEvents;
        static readonly MethodInfo RunHandedWork = MonoGame.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);
        readonly IntPtr[] pads = new IntPtr[2];
        static IntPtr sdl;

        static GameDriver()
        {
            Thread thread = new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Runs a script against a new Game1 on the game thread, and rethrows what it throws.</summary>
        public static void Play(Action<GameDriver> script, string dataFolder = null)
        {
            Exception failure = null;
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        using (GameDriver driver = new GameDriver(dataFolder))
                            script(driver);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    finished.Set();
                });
                finished.Wait();
            }
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
        }

        GameDriver(string dataFolder)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder ?? Path.Combine(Path.GetTempPath(), "NashRevengeTests", Guid.NewGuid().ToString()));
            Game = new Game1();
            Game.RunOneFrame();
            platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            sdl = (IntPtr)MonoGame.GetType("Sdl").GetField("NativeLibrary").GetValue(null);
            PlugIn(0);
        }

        /// <summary>Connects the virtual pad of player index (0 or 1).</summary>
        public void PlugIn(int player)
        {
            var attach = (delegate* unmanaged<int, int, int, int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual");
            var open = (delegate* unmanaged<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            pads[player] = open(attach(1, 6, 15, 0));
            Axis(4, -1, player);
            Axis(5, -1, player);
            Frames(2);
        }

        /// <summary>Steps the game as its run loop does: events, one tick, then the work other threads handed to this one.</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                pumpEvents.Invoke(platform, null);
                // One update a frame, without waiting for the wall clock to catch up.
                Stopwatch clock = (Stopwatch)GameField("_gameTimer").GetValue(Game);
                GameField("_previousTicks").SetValue(Game, clock.Elapsed.Ticks);
                GameField("_accumulatedElapsedTime").SetValue(Game, Game.TargetElapsedTime);
                Game.Tick();
                RunHandedWork.Invoke(null, null);
            }
        }

        static FieldInfo GameField(string name)
        {
            return typeof(Game).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        /// <summary>Steps until the condition holds; fails after maxFrames.</summary>
        public void Until(Func<bool> condition, int maxFrames, string what)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return;
                Frames(1);
            }
            Assert.Fail("Gave up waiting for " + what);
        }

        // SDL_GameControllerButton numbers of the virtual controller.
        static int ButtonNumber(Buttons button)
        {
            switch (button)
            {
                case Buttons.A: return 0;
                case Buttons.B: return 1;
                case Buttons.X: return 2;
                case Buttons.Y: return 3;
                case Buttons.Back: return 4;
                case Buttons.Start: return 6;
                case Buttons.LeftShoulder: return 9;
                case Buttons.RightShoulder: return 10;
                case Buttons.DPadUp: return 11;
                case Buttons.DPadDown: return 12;
                case Buttons.DPadLeft: return 13;
                case Buttons.DPadRight: return 14;
            }
            throw new ArgumentException(button.ToString());
        }

        public void Hold(Buttons button, bool down, int player = 0)
        {
            var set = (delegate* unmanaged<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            set(pads[player], ButtonNumber(button), (byte)(down ? 1 : 0));
        }

        /// <summary>Presses and releases a button, a few frames each, as a player taps it.</summary>
        public void Press(Buttons button, int player = 0)
        {
            Hold(button, true, player);
            Frames(3);
            Hold(button, false, player);
            Frames(3);
        }

        /// <summary>
        /// Sets an axis: 0 left stick X, 1 left stick Y (up is negative, as SDL has it), 2 right
        /// stick X, 3 right stick Y, 4 left trigger, 5 right trigger; value from -1 to 1. A trigger
        /// spans the whole range: -1 is let go, 1 pulled all the way.
        /// </summary>
        public void Axis(int axis, float value, int player = 0)
        {
            var set = (delegate* unmanaged<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            set(pads[player], axis, (short)Math.Clamp(value * 32767, -32768, 32767));
        }

        /// <summary>Reads one of Game1's private fields, as a test may.</summary>
        public T Get<T>(string field)
        {
            return (T)typeof(Game1).GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Game);
        }

        public string State
        {
            get { return Get<object>("CurrentGameState").ToString(); }
        }

        /// <summary>
        /// Plays the intro until the title screen takes Start, then presses it: the main menu (in
        /// trial, its intro page), once the content that loads behind the menu is in.
        /// </summary>
        public void ToMainMenu()
        {
            Until(() => Get<object>("currentIntroState").ToString() == "TitleScreen", 3000, "the title screen");
            Until(() =>
            {
                Press(Buttons.Start);
                return State == "Menu";
            }, 600, "the main menu");
            Until(() => !Get<bool>("TitleToMainMenuTransitionActive"), 600, "the title transition");
            FinishWorkerThreads(() => Frames(1));
        }

        /// <summary>Closes the window as its close button does: SDL's quit event, which the next frame reads.</summary>
        public void CloseWindow()
        {
            var push = (delegate* unmanaged<byte*, int>)NativeLibrary.GetExport(sdl, "SDL_PushEvent");
            byte* quit = stackalloc byte[64];
            *(uint*)quit = 0x100;
            push(quit);
            Frames(1);
        }

        /// <summary>The game has ended: Program's run loop stops after this frame.</summary>
        public bool Exiting
        {
            get { return (int)platform.GetType().GetField("_isExiting", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(platform) != 0; }
        }

        public string MenuState
        {
            get { return Get<object>("CurrentMainMenuState").ToString(); }
        }

        public string SubState
        {
            get { return Get<object>("CurrentSubState").ToString(); }
        }

        public PlayerShip Player
        {
            get { return Get<PlayerShip>("Player"); }
        }

        /// <summary>Main menu row 0, Arcade Mode: the battle menu, once its map is loaded.</summary>
        public void ToBattleMenu()
        {
            ToMainMenu();
            if (MenuState == "Intro")
                Press(Buttons.X);
            Press(Buttons.A);
            Until(() => SubState == "BorderMenu" && !Get<bool>("ThreadLoadingInProgress") && !Get<bool>("MenuToBorderTransitionActive"), 1200, "the battle menu");
        }

        /// <summary>A on the battle menu's first row starts play behind the battle tutorial, which Start closes.</summary>
        public void StartBattle()
        {
            Press(Buttons.A);
            Until(() => SubState == "Playing" && !Get<bool>("TransitionActive"), 600, "the battle");
            Assert.True(Get<bool>("BorderTutorial"));
            Press(Buttons.Start);
            Assert.False(Get<bool>("BorderTutorial"));
        }

        /// <summary>Bearing of a direction as the game measures it: 0 along -Z, growing toward +X.</summary>
        public static float Bearing(Vector3 direction)
        {
            return (float)Math.Atan2(direction.X, -direction.Z);
        }

        public void Dispose()
        {
            var detach = (delegate* unmanaged<int, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickDetachVirtual");
            var close = (delegate* unmanaged<IntPtr, void>)NativeLibrary.GetExport(sdl, "SDL_JoystickClose");
            foreach (IntPtr pad in pads)
                if (pad != IntPtr.Zero)
                    close(pad);
            while (detach(0) == 0) { }
            // Ends the game as closing its window does, Exit and then the tick that unloads it, unless it has ended.
            if (!Exiting)
            {
                Game.Exit();
                Frames(1);
            }
            Game.Dispose();
        }

        /// <summary>
        /// Content still loads on the game's worker threads while the menu shows: lets each live
        /// worker finish what it was given, stepping the game with step meanwhile.
        /// </summary>
        void FinishWorkerThreads(Action step)
        {
            int finished = 0, started = 0;
            foreach (FieldInfo field in typeof(Game1).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                ManagedThread worker = field.GetValue(Game) as ManagedThread;
                if (worker == null || (bool)typeof(ManagedThread).GetField("killed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(worker))
                    continue;
                started++;
                worker.AddTask(() => Interlocked.Increment(ref finished));
            }
            Stopwatch clock = Stopwatch.StartNew();
            while (Volatile.Read(ref finished) < started && clock.Elapsed < TimeSpan.FromSeconds(60))
                step();
        }

        /// <summary>Presses (down) or lets go of a key, as SDL reports the keyboard; the next frame reads it.</summary>
        public void Key(Keys key, bool down)
        {
            var push = (delegate* unmanaged<byte*, int>)NativeLibrary.GetExport(sdl, "SDL_PushEvent");
            byte* press = stackalloc byte[64];
            *(uint*)press = down ? 0x300u : 0x301u;
            // SDL's key code: a letter's is its lower case, Enter's is 13 as in Keys.
            *(int*)(press + 20) = key >= Keys.A && key <= Keys.Z ? (int)key + 32 : (int)key;
            push(press);
        }
    }
}
