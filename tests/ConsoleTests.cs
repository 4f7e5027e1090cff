using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 13 and 14: the dev overlay, console commands and the console's log.</summary>
    public class ConsoleTests
    {
        /// <summary>A command that answers as told and remembers the arguments it was given.</summary>
        private class Listener : ICommandListener
        {
            private readonly bool _result;
            public List<string> Calls = new List<string>();

            public Listener(bool result)
            {
                _result = result;
            }

            public bool OnCommand(string[] arguments, int startArgument)
            {
                Calls.Add(string.Join(" ", arguments) + "@" + startArgument);
                return _result;
            }

            public string GetDescription()
            {
                return "hd test command";
            }

            public string GetUsage()
            {
                return "[on|off]";
            }
        }

        /// <summary>Frames run 30 ms apart on top of the fixed step: the FPS shown is the real rate, under 40.</summary>
        [Fact]
        public void DevOverlayShowsFpsMemoryAndSafeAreas()
        {
            GameHost.LoadLevel("hd_dev");
            for (int i = 0; i < 70; i++)
            {
                System.Threading.Thread.Sleep(30);
                GameHost.Frames(1);
            }
            DevModeComponent dev = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("dev").Components.FindComponent<DevModeComponent>());
            string fps = GameHost.Run(() => HudTests.Text(dev, "_showFPSText"));
            string memory = GameHost.Run(() => HudTests.Text(dev, "_showMemText"));
            GUICanvas.SafeAreas areas = GameHost.Run(() => GUICanvas.Instance.SafeAreaRendering);
            bool onCanvas = GameHost.Run(() => dev.GUI.Folder == GUICanvas.Instance);
            GameHost.Run(() => dev.IsDevMode = false);
            GameHost.Frames(1);
            GameHost.UnloadAll();
            Xunit.Assert.Matches(@"^FPS: [1-3]?\d \([1-3]?\d avg\)$", fps);
            Xunit.Assert.Matches(@"^UsedMem: \d+kb \(\d+kb, \d+kb\)$", memory);
            Xunit.Assert.Equal(GUICanvas.SafeAreas.Both, areas);
            Xunit.Assert.True(onCanvas);
        }

        /// <summary>Dev mode off blanks the texts and the safe areas on the next tick.</summary>
        [Fact]
        public void DevModeOffClearsTheOverlay()
        {
            GameHost.LoadLevel("hd_dev");
            GameHost.Frames(70);
            DevModeComponent dev = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("dev").Components.FindComponent<DevModeComponent>());
            GameHost.Run(() => dev.IsDevMode = false);
            GameHost.Frames(1);
            string[] texts = GameHost.Run(() => new string[] { HudTests.Text(dev, "_showFPSText"), HudTests.Text(dev, "_showMemText"), HudTests.Text(dev, "_showAvgMemText") });
            GUICanvas.SafeAreas areas = GameHost.Run(() => GUICanvas.Instance.SafeAreaRendering);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new string[] { "", "", "" }, texts);
            Xunit.Assert.Equal(GUICanvas.SafeAreas.Unknown, areas);
        }

        /// <summary>
        /// A root processor without a keyword routes a command to its listener, and through
        /// nested processors to the sub-command, which is handed the index of its own word; a
        /// processor's keyword typed alone fails with an error; what it says goes to the log file.
        /// </summary>
        [Fact]
        public void CommandsAreRoutedAndLogged()
        {
            Listener health = new Listener(true);
            Listener zap = new Listener(true);
            CommandProcessor player = new CommandProcessor("hdplayer");
            player.AddCommandListener("hdhealth", health);
            CommandProcessor set = new CommandProcessor("hdset");
            set.AddCommandListener("hdplayer", player);
            CommandProcessor root = new CommandProcessor(null);
            root.AddCommandListener("hdzap", zap);
            root.AddCommandListener("hdset", set);
            long log = HudTests.LogLength();
            bool[] results = GameHost.Run(() => new bool[]
            {
                root.OnCommand(new string[] { "hdzap", "on" }),
                root.OnCommand(new string[] { "hdset", "hdplayer", "hdhealth", "50" }),
                root.OnCommand(new string[] { "hdnothing" }),
                root.OnCommand(new string[] { "hdset" }),
            });
            string logged = HudTests.LogSince(log);
            Xunit.Assert.Equal(new bool[] { true, true, false, false }, results);
            Xunit.Assert.Equal(new string[] { "hdzap on@0" }, zap.Calls);
            Xunit.Assert.Equal(new string[] { "hdset hdplayer hdhealth 50@2" }, health.Calls);
            Xunit.Assert.Contains("Error: Invalid argument 'hdnothing'", logged);
            Xunit.Assert.Contains("Error: Missing argument", logged);
        }

        /// <summary>A failed sub-command logs the failure and its own usage, and no word is taken for unrecognized.</summary>
        [Fact]
        public void FailedCommandShowsItsUsage()
        {
            CommandProcessor cheat = new CommandProcessor("hdcheat");
            cheat.AddCommandListener("hdzap", new Listener(false));
            CommandProcessor root = new CommandProcessor(null);
            root.AddCommandListener("hdcheat", cheat);
            long log = HudTests.LogLength();
            bool result = GameHost.Run(() => root.OnCommand(new string[] { "hdcheat", "hdzap", "x" }));
            string logged = HudTests.LogSince(log);
            Xunit.Assert.False(result);
            Xunit.Assert.Contains("Error: hdzap failed.", logged);
            Xunit.Assert.Contains("hdzap: hd test command USAGE: hdzap [on|off]", logged);
            Xunit.Assert.DoesNotContain("unrecognized", logged);
        }

        /// <summary>Help walks into nested processors; a processor named alone shows its usage; an unknown word gets a warning.</summary>
        [Fact]
        public void HelpFindsNestedCommandsAndWarnsOfUnknownOnes()
        {
            CommandProcessor cheat = new CommandProcessor("hdcheat");
            cheat.AddCommandListener("hdgod", new Listener(true));
            CommandProcessor root = new CommandProcessor(null);
            root.AddCommandListener("hdcheat", cheat);
            long log = HudTests.LogLength();
            GameHost.Run(() =>
            {
                root.ShowHelp(new string[] { "hdcheat", "hdgod" });
                root.ShowHelp(new string[] { "hdwhat" });
                root.ShowHelp(new string[] { "hdcheat" });
            });
            string logged = HudTests.LogSince(log);
            Xunit.Assert.Contains("hdgod: hd test command USAGE: hdgod [on|off]", logged);
            Xunit.Assert.Contains("Warning: hdwhat: The argument 'hdwhat' is unrecognized.", logged);
            Xunit.Assert.Contains("hdcheat:  USAGE: hdcheat <[on|off]>", logged);
        }

        /// <summary>Usage lists the sub-commands; completion lists the keys that start with the typed word.</summary>
        [Fact]
        public void UsageAndCompletionListSubCommands()
        {
            CommandProcessor cheat = new CommandProcessor("hdcheat");
            cheat.AddCommandListener("hdgod", new Listener(true));
            cheat.AddCommandListener("hdgold", new Listener(true));
            cheat.AddCommandListener("hdlives", new Listener(true));
            CommandProcessor root = new CommandProcessor(null);
            root.AddCommandListener("hdcheat", cheat);
            long log = HudTests.LogLength();
            GameHost.Run(() => root.ListCompletionOptions(new string[] { "hdcheat", "hdgo" }));
            string logged = HudTests.LogSince(log);
            Xunit.Assert.Equal("hdcheat <[on|off]|[on|off]|[on|off]>", cheat.GetUsage());
            Xunit.Assert.Contains("\thdgod [on|off]", logged);
            Xunit.Assert.Contains("\thdgold [on|off]", logged);
            Xunit.Assert.DoesNotContain("hdlives", logged);
        }
    }
}
