using System;
using System.Collections.Generic;
using System.IO;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace PlatformerStarter.Tests
{
    /// <summary>
    /// Helpers of the program tests: test levels put where the game loads levels by name, keys
    /// tapped as a player would, and the state a test changes put back.
    /// </summary>
    internal static class Pg
    {
        private static readonly string _levels = Path.Combine(AppContext.BaseDirectory, "inertiaData", "levels");
        private static readonly List<string> _installed = new List<string>();
        private static List<LevelData>[] _levelData;
        private static string _saveDir;
        private static string _xdg;

        /// <summary>Copies tests/levels/NAME.txscene to inertiaData/levels/AS.txscene.</summary>
        public static void Install(string name, string asName = null)
        {
            Directory.CreateDirectory(_levels);
            string target = Path.Combine(_levels, (asName ?? name) + ".txscene");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "levels", name + ".txscene"), target, true);
            _installed.Add(target);
        }

        /// <summary>Holds the key down for three frames, then lets it go for two.</summary>
        public static void Tap(Keys key)
        {
            GameHost.Press(key);
            GameHost.Frames(3);
            GameHost.Press();
            GameHost.Frames(2);
        }

        /// <summary>Moves to that scene the way the game's callers do.</summary>
        public static void GoTo(string scene)
        {
            GameHost.Run(() =>
            {
                GUIScreenMgr.Instance.NextScene = scene;
                GUIScreenMgr.Instance.EndFade();
            });
            GameHost.Frames(20);
        }

        public static TorqueObject Find(string name)
        {
            return GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject(name));
        }

        /// <summary>Keeps a copy of the three level lists, put back by Cleanup.</summary>
        public static void KeepLevelData()
        {
            _levelData = GameHost.Run(() => new[] { _Copy(GameHost.Game.normalData), _Copy(GameHost.Game.speedData), _Copy(GameHost.Game.reverseData) });
        }

        /// <summary>Sends the game's save container to a folder of the test's own.</summary>
        public static string UseTempSaves()
        {
            _xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            _saveDir = Path.Combine(Path.GetTempPath(), "inertia-save-" + Guid.NewGuid());
            Directory.CreateDirectory(_saveDir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _saveDir);
            return Path.Combine(_saveDir, "Inertia", "inertia.sav");
        }

        /// <summary>Unloads everything and puts back what the program tests change.</summary>
        public static void Cleanup()
        {
            GameHost.Press();
            GameHost.UnloadAll();
            Guide.SetTrialModeForTest(true);
            GameHost.Run(() =>
            {
                Game game = GameHost.Game;
                game.NormalMenu = game.SpeedMenu = game.ReverseMenu = false;
                game.BuyingGame = game.GameSaveRequested = game.GameLoadRequested = false;
                game.PersistenceManager.ClearAllValues();
                if (_levelData != null)
                {
                    _Restore(game.normalData, _levelData[0]);
                    _Restore(game.speedData, _levelData[1]);
                    _Restore(game.reverseData, _levelData[2]);
                }
            });
            _levelData = null;
            foreach (string file in _installed)
            {
                File.Delete(file);
            }
            _installed.Clear();
            if (Directory.Exists(_levels) && Directory.GetFileSystemEntries(_levels).Length == 0)
            {
                Directory.Delete(_levels);
            }
            if (_saveDir != null)
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", _xdg);
                Directory.Delete(_saveDir, true);
                _saveDir = null;
            }
        }

        private static List<LevelData> _Copy(List<LevelData> list)
        {
            return list.ConvertAll(d => new LevelData { Id = d.Id, Available = d.Available, Time = d.Time, DataBlocks = d.DataBlocks, LevelName = d.LevelName });
        }

        private static void _Restore(List<LevelData> list, List<LevelData> kept)
        {
            list.Clear();
            list.AddRange(_Copy(kept));
        }
    }
}
