/*
 * Both listeners leave the running level: change scene is tested within the shared GameHost game,
 * while exit game is tested by starting the game as a separate process, since it ends the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using GarageGames.Torque.Core;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 16: the listeners that leave the level (change scene) or the program (exit game).</summary>
    public class EventTestsScene
    {
        [Fact]
        public void ChangeSceneLoadsTheNextScene()
        {
            GameHost.LoadLevel("ev_scene");
            EventTests.Post("ev_scene");
            // Ten frames give the scene change time to unload the changer's level and load the
            // next one.
            GameHost.Frames(10);
            bool changerGone = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("sceneChanger") == null);
            bool arrived = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("nextSceneMarker") != null);
            GameHost.UnloadAll();
            Xunit.Assert.True(changerGone);
            Xunit.Assert.True(arrived);
        }

        /// <summary>The program, started on a level whose exit listener hears #beginLevel, ends by itself.</summary>
        [Fact]
        public void ExitGameEndsTheProgram()
        {
            // A fresh temporary folder, named with a new GUID, holds the level and settings for
            // this run alone.
            string dir = Path.Combine(Path.GetTempPath(), "inertia-exit-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(dir, "inertiaData", "levels"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "levels", "ev_exit.txscene"), Path.Combine(dir, "inertiaData", "levels", "ev_exit.txscene"));
            File.WriteAllText(Path.Combine(dir, "inertiaGameSettings.xml"),
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "inertiaGameSettings.xml")).Replace("PressStart.txscene", "ev_exit.txscene"));
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "PlatformerStarter.dll") + "\"");
            // With the temporary folder as working directory, the game finds inertiaData and the
            // settings there and writes its log there.
            start.WorkingDirectory = dir;
            using (Process game = Process.Start(start))
            {
                bool exited = game.WaitForExit(30000);
                if (!exited)
                {
                    // A game still running after 30 seconds is killed, so the test fails without
                    // leaving the process behind.
                    game.Kill();
                }
                Xunit.Assert.True(exited);
                // The log shows #beginLevel, so the exit came from the level's listener and not
                // from an earlier failure.
                Xunit.Assert.Contains("#beginLevel", File.ReadAllText(Path.Combine(dir, "inertia.log")));
            }
            Directory.Delete(dir, true);
        }
    }
}
