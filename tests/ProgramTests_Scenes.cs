using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>Scene changes, screens, the start screen and the level time (JOBS 2, 5, 11).</summary>
    public class ProgramTests_Scenes
    {
        /// <summary>JOBS 2: a timed screen fades in, waits, fades out and loads its next scene by name.</summary>
        [Fact]
        public void TimedScreenFadesToItsNextScene()
        {
            try
            {
                Pg.Install("pg_next");
                GameHost.LoadLevel("pg_screen");
                GameHost.Frames(90);
                Xunit.Assert.NotNull(Pg.Find("pgNext"));
                Xunit.Assert.Null(Pg.Find("pgScreen"));
                Xunit.Assert.Equal("pg_next", GUIScreenMgr.Instance.CurrentLevel);
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>What the game shows at each tick: the time and the state the last update left.</summary>
        private class Probe : ITickObject
        {
            public readonly List<Tuple<float, string, byte, bool, bool>> Ticks = new List<Tuple<float, string, byte, bool, bool>>();

            public void ProcessTick(Move move, float dt)
            {
                Ticks.Add(Tuple.Create(GameHost.Game.Time, GUIScreenMgr.Instance.CurrentLevel, GameHost.Game.FadeAlpha,
                    TorqueObjectDatabase.Instance.FindObject("pgScreen") != null, TorqueObjectDatabase.Instance.FindObject("pgNext") != null));
            }

            public void InterpolateTick(float k)
            {
            }
        }

        /// <summary>
        /// The fade in lightens from black over FadeInDuration (0.25 s); the fade out starts once
        /// FadeIn + Duration (0.75 s) have passed; the scene unloads FadeOutDuration (0.25 s) later
        /// and the next one loads on the following update. Each tick sees the update before it,
        /// which ran 16 ms earlier.
        /// </summary>
        [Fact]
        public void FadeTimesFollowTheScreensDurations()
        {
            Probe probe = new Probe();
            TorqueObject owner = new TorqueObject();
            try
            {
                Pg.Install("pg_next");
                GameHost.LoadLevel("pg_screen");
                float start = GameHost.Run(() => GameHost.Game.Time);
                GameHost.Run(() => ProcessList.Instance.AddTickCallback(owner, probe));
                GameHost.Frames(90);
                var mid = probe.Ticks.Find(t => t.Item1 - 16 - start >= 100);
                float fadeOut = probe.Ticks.Find(t => t.Item2 == "pg_next").Item1 - 16;
                float unload = probe.Ticks.Find(t => !t.Item4).Item1 - 16;
                float load = probe.Ticks.Find(t => t.Item5).Item1 - 16;
                float expected = 255 - (mid.Item1 - 16 - start - 1) / 250f * 255;
                Xunit.Assert.InRange(mid.Item3, expected - 2, expected + 2);
                Xunit.Assert.InRange(fadeOut - start, 751, 766);
                Xunit.Assert.InRange(unload - fadeOut, 250, 265);
                Xunit.Assert.Equal(16, load - unload);
            }
            finally
            {
                GameHost.Run(() => ProcessList.Instance.RemoveObject(owner));
                Pg.Cleanup();
            }
        }

        /// <summary>A skip key ends a skippable screen; "#TimesUp" sends it to its TimeFailScreen.</summary>
        [Theory]
        [InlineData("Enter", "pgNext")]
        [InlineData("#TimesUp", "pgNormal")]
        public void SkipKeyOrTimesUpEndsTheScreen(string action, string loadedObject)
        {
            try
            {
                Pg.Install("pg_next");
                Pg.Install("pg_menu");
                GameHost.LoadLevel("pg_skip");
                GameHost.Frames(10);
                if (action == "Enter")
                {
                    Pg.Tap(Keys.Enter);
                }
                else
                {
                    GameHost.Run(() => GameHost.Game.EventManager.PostEvent(action));
                }
                GameHost.Frames(20);
                Xunit.Assert.NotNull(Pg.Find(loadedObject));
                Xunit.Assert.Null(Pg.Find("pgSkip"));
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>A screen with ExitGame and no next scene ends the program when its fade is over.</summary>
        [Fact]
        public void ExitScreenEndsTheProgram()
        {
            string dir = Path.Combine(Path.GetTempPath(), "inertia-exit-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(dir, "inertiaData", "levels"));
            try
            {
                File.WriteAllText(Path.Combine(dir, "inertiaGameSettings.xml"),
                    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "inertiaGameSettings.xml")).Replace("PressStart.txscene", "pg_exit.txscene"));
                File.Copy(Path.Combine(AppContext.BaseDirectory, "levels", "pg_exit.txscene"), Path.Combine(dir, "inertiaData", "levels", "pg_exit.txscene"));
                ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "PlatformerStarter.dll") + "\"");
                start.WorkingDirectory = dir;
                using (Process game = Process.Start(start))
                {
                    bool exited = game.WaitForExit(30000);
                    if (!exited)
                    {
                        game.Kill();
                    }
                    Xunit.Assert.True(exited);
                    Xunit.Assert.Equal(0, game.ExitCode);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>A scene change whose next scene was never named logs why the load failed.</summary>
        [Fact]
        public void FailedSceneLoadIsLogged()
        {
            try
            {
                GameHost.LoadLevel("pg_next");
                long log = HudTests.LogLength();
                Pg.GoTo(null);
                Xunit.Assert.Contains("Error: System.NullReferenceException", HudTests.LogSince(log));
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>A level loaded through the scene manager gets the HUD mounted to its camera.</summary>
        [Fact]
        public void LoadedLevelGetsTheHudOnItsCamera()
        {
            try
            {
                Pg.Install("pg_hud");
                Pg.Install("smoke");
                GameHost.LoadLevel("pg_next");
                GameHost.Run(() => GameHost.Game._hudLoader.LoadHUDScene("pg_hud.txscene"));
                Pg.GoTo("smoke");
                T2DSceneObject mounter = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera").GetMountedObject(0));
                Xunit.Assert.NotNull(mounter);
                Xunit.Assert.NotNull(mounter.GetMountedObject(0));
            }
            finally
            {
                GameHost.Run(() => GameHost.Game._hudLoader.HUDObject.Clear());
                Pg.Cleanup();
            }
        }

        /// <summary>JOBS 5: on the start screen Space marks the player found and leaves the screen.</summary>
        [Fact]
        public void SpaceLeavesTheStartScreen()
        {
            try
            {
                Pg.Install("pg_next");
                Pg.Install("pg_skip", "PressStart");
                GameHost.LoadLevel("pg_next");
                typeof(Game).GetField("gotPlayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameHost.Game, false);
                Pg.GoTo("PressStart");
                Xunit.Assert.True(GameStarter.isStartScreen);
                Pg.Tap(Keys.Space);
                GameHost.Frames(20);
                Xunit.Assert.False(GameStarter.isStartScreen);
                Xunit.Assert.Null(Pg.Find("pgSkip"));
                Xunit.Assert.NotNull(Pg.Find("pgNext"));
                Xunit.Assert.Equal("gamepad0", GameStarter.Gamepad);
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>JOBS 11: the level time starts from zero with each level and counts like the game time.</summary>
        [Fact]
        public void LevelTimeCountsFromEachLoad()
        {
            try
            {
                GameHost.Frames(5);
                GameHost.LoadLevel("pg_next");
                float start = GameHost.Run(() => GameHost.Game.Time);
                Xunit.Assert.Equal(0f, Game.TotalLevelTime);
                GameHost.Frames(30);
                float played = GameHost.Run(() => GameHost.Game.Time) - start;
                Xunit.Assert.InRange(Game.TotalLevelTime * 1000, played - 1, played + 1);
                Xunit.Assert.Equal(Game.TotalLevelTime, Game.TimeLeft);
            }
            finally
            {
                Pg.Cleanup();
            }
        }
    }
}
