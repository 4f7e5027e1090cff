using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework.Input;
using PlatformerStarter;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PlatformerStarter.Tests
{
    /// <summary>
    /// The one Game of the test run, on a thread of its own (the window and its GL context belong
    /// to the thread that made them). Tests hand it work through Run and advance it with Frames.
    /// </summary>
    public static class GameHost
    {
        private static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private static readonly object _lock = new object();
        private static Thread _thread;
        private static List<Keys> _keys;

        public static Game Game { get; private set; }

        /// <summary>Runs the action on the game's thread and waits for it; its exception is rethrown here.</summary>
        public static void Run(Action action)
        {
            _Start();
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new Exception("On the game thread: " + error.Message, error);
            }
        }

        public static T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>Runs the game for that many frames (one update each: no catching up on time spent between frames).</summary>
        public static void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    Game.ResetElapsedTime();
                    Game.Tick();
                }
            });
        }

        /// <summary>Holds these keys down, as MonoGame's keyboard reports them, until the next call.</summary>
        public static void Press(params Keys[] keys)
        {
            Run(() =>
            {
                _keys.Clear();
                _keys.AddRange(keys);
            });
        }

        /// <summary>Loads a test level (tests/levels/NAME.txscene) through the game's scene loader.</summary>
        public static void LoadLevel(string name)
        {
            Run(() => Game.SceneLoader.Load(@"levels\" + name + ".txscene"));
        }

        /// <summary>Unloads what the tests loaded, and clears the player, the input and the events; the scene manager starts afresh.</summary>
        public static void UnloadAll()
        {
            Run(() =>
            {
                for (int i = 0; i < 20; i++)
                {
                    Game.SceneLoader.UnloadLastScene();
                }
                foreach (TorqueObject obj in TorqueObjectDatabase.Instance.CurrentFolder)
                {
                    TorqueObjectDatabase.Instance.Unregister(obj);
                }
                Game.SavedPlayers.Clear();
                Game.LoadForLevelTransition(); // no player now: only marks the carry-over as done
                Game.EventManager.ClearAllListeners();
                // The unloads left the scene manager between scenes: start it afresh, as at start.
                InputManager.Instance.PopInputMap(GUIScreenMgr.Instance.GuiScreenMgrInputMap);
                InputManager.Instance.PopInputMap(GUIScreenMgr.Instance.GuiScreenBtnInputMap);
                Game.GUIScreenMgr = new GUIScreenMgr();
                _keys.Clear();
            });
        }

        private static void _Start()
        {
            lock (_lock)
            {
                if (_thread != null)
                {
                    return;
                }
                using (ManualResetEventSlim ready = new ManualResetEventSlim())
                {
                    _thread = new Thread(() =>
                    {
                        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                        GameStarter.Gamepad = "gamepad0";
                        Game = new Game();
                        Game.RunOneFrame();
                        _keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                        ready.Set();
                        foreach (Action action in _work.GetConsumingEnumerable())
                        {
                            action();
                        }
                    });
                    _thread.IsBackground = true;
                    _thread.Start();
                    ready.Wait();
                }
            }
        }
    }
}
