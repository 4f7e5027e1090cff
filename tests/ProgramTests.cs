/*
 * Runs the built game as its own dotnet process with the argument "Two", in a fresh temp folder
 * holding a copy of the settings file. It waits until the game's log shows a level has begun,
 * checks the process is still alive and kills it. It then checks the log for the HUD and start
 * scene loads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace PlatformerStarter.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// JOBS 1: the program starts with a pad argument, reads its settings, writes its log,
        /// tries the HUD and start level and keeps its window running.
        /// </summary>
        [Fact]
        public void StartsFromTheCommandLineAndRuns()
        {
            string dir = Path.Combine(Path.GetTempPath(), "inertia-start-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "inertiaGameSettings.xml"), Path.Combine(dir, "inertiaGameSettings.xml"));
            // Quoting the dll path keeps a base directory with spaces as one argument.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "PlatformerStarter.dll") + "\" Two");
            // The game reads the copied settings and writes inertia.log in this folder.
            start.WorkingDirectory = dir;
            using (Process game = Process.Start(start))
            {
                string log = Path.Combine(dir, "inertia.log");
                // Polls every 100 ms, at most 300 times (about 30 seconds).
                for (int i = 0; i < 300 && !(File.Exists(log) && File.ReadAllText(log).Contains("#beginLevel")); i++)
                {
                    Thread.Sleep(100);
                }
                // The extra half second lets a crash just after the level begins show as an exited
                // process.
                Thread.Sleep(500);
                bool running = !game.HasExited;
                if (running)
                {
                    // Killed before any assertion, so a failing check leaves no game process
                    // running.
                    game.Kill();
                }
                string text = File.ReadAllText(log);
                Assert.True(running);
                Assert.Contains(@"inertiaData\levels\hud.txscene", text);
                Assert.Contains(@"inertiaData\levels\PressStart.txscene", text);
                Assert.Contains("BeginRun() finished. Starting game.", text);
                Assert.Contains("#beginLevel", text);
            }
        }
    }
}
