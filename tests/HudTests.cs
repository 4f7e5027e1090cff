using System;
using System.IO;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using PlatformerStarter.InertiaComponents;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 10, 11, 31 and 32: music, level time displays, the HUD loader and the HUD components.</summary>
    public class HudTests
    {
        /// <summary>
        /// Loads a test HUD scene the way BeginRun does (the file copied into inertiaData\levels
        /// for the load), then the test level with its player, which mounts the HUD to the camera.
        /// Returns the mounted clone (named "hud").
        /// </summary>
        internal static T2DSceneObject LoadHudAndLevel(string hud)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "inertiaData", "levels");
            bool made = !Directory.Exists(dir);
            string file = Path.Combine(dir, hud + ".txscene");
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "levels", hud + ".txscene"), file, true);
            try
            {
                GameHost.Run(() =>
                {
                    Game.Instance._hudLoader.LoadHUDScene(hud + ".txscene");
                    Game.Instance._hudLoader.HUDIsActive(false);
                });
            }
            finally
            {
                File.Delete(file);
                if (made)
                {
                    Directory.Delete(dir);
                }
            }
            GameHost.LoadLevel("hd_level");
            return GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("hud"));
        }

        internal static void Cleanup()
        {
            GameHost.UnloadAll();
            GameHost.Run(() =>
            {
                Game.Instance._hudLoader.HUDObject.Clear();
                Game.Instance._hudIsAlive = false;
            });
        }

        /// <summary>A protected field of the game's object (the GUI texts the stand-in does not draw).</summary>
        internal static object Field(object obj, string name)
        {
            return obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        internal static string Text(object component, string field)
        {
            return ((GUIText)Field(component, field)).Text;
        }

        /// <summary>The log lines written since the given length of the log file.</summary>
        internal static string LogSince(long length)
        {
            using (FileStream log = new FileStream(Path.Combine(AppContext.BaseDirectory, "inertia.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                log.Seek(length, SeekOrigin.Begin);
                return new StreamReader(log).ReadToEnd();
            }
        }

        internal static long LogLength()
        {
            // Read on the game's thread: the game, started first, makes the log file.
            return GameHost.Run(() => new FileInfo(Path.Combine(AppContext.BaseDirectory, "inertia.log")).Length);
        }

        [Fact]
        public void MusicListenerChangesTheCue()
        {
            GameHost.LoadLevel("hd_music");
            GameHost.Run(() => Game.Instance.EventManager.PostEvent("hd_music"));
            GameHost.Frames(2);
            string cue = GameHost.Run(() => (string)Field(Game.Instance, "_currentMusicCueName"));
            GameHost.Run(() => Game.Instance.StopMusic());
            GameHost.UnloadAll();
            Xunit.Assert.Equal("Theme", cue);
        }

        /// <summary>StopMusic clears the cue, so playing the same cue again takes it.</summary>
        [Fact]
        public void StopMusicLetsTheSameCuePlayAgain()
        {
            string[] cues = GameHost.Run(() =>
            {
                Game.Instance.ChangeMusic("Theme");
                Game.Instance.StopMusic();
                string stopped = (string)Field(Game.Instance, "_currentMusicCueName");
                Game.Instance.PlayMusic("Theme");
                string played = (string)Field(Game.Instance, "_currentMusicCueName");
                Game.Instance.StopMusic();
                return new string[] { stopped, played };
            });
            Xunit.Assert.Equal(new string[] { " ", "Theme" }, cues);
        }

        private static void ResetTimes()
        {
            GameHost.UnloadAll();
            GameHost.Run(() =>
            {
                Game.TotalLevelTime = 0;
                Game.TimeLeft = 0;
                Game.SpeedMode = false;
            });
        }

        [Fact]
        public void LevelTimeAndTimeLeftAreShown()
        {
            GameHost.LoadLevel("hd_level");
            GameHost.LoadLevel("hd_clocks");
            GameHost.Run(() =>
            {
                Game.TotalLevelTime = 75.4f;
                Game.SpeedMode = true;
            });
            GameHost.Frames(12);
            string[] shown = GameHost.Run(() => new string[]
            {
                Text(TorqueObjectDatabase.Instance.FindObject("levelTime").Components.FindComponent<TimerDisplayComponent>(), "_GUIHUDNumbersText"),
                Text(TorqueObjectDatabase.Instance.FindObject("timeLeft").Components.FindComponent<TimeRemainComponent>(), "_GUIHUDNumbersText"),
            });
            ResetTimes();
            Xunit.Assert.Equal(new string[] { "01:15", "01:15" }, shown);
        }

        /// <summary>Out of speed mode the time left is not refreshed; the level time still is.</summary>
        [Fact]
        public void TimeLeftWaitsForSpeedMode()
        {
            GameHost.LoadLevel("hd_level");
            GameHost.LoadLevel("hd_clocks");
            GameHost.Run(() =>
            {
                Game.TotalLevelTime = 30.2f;
                Game.SpeedMode = false;
            });
            GameHost.Frames(12);
            string[] shown = GameHost.Run(() => new string[]
            {
                Text(TorqueObjectDatabase.Instance.FindObject("levelTime").Components.FindComponent<TimerDisplayComponent>(), "_GUIHUDNumbersText"),
                Text(TorqueObjectDatabase.Instance.FindObject("timeLeft").Components.FindComponent<TimeRemainComponent>(), "_GUIHUDNumbersText"),
            });
            ResetTimes();
            Xunit.Assert.Equal(new string[] { "00:30", "" }, shown);
        }

        /// <summary>A copy of a shown time-left counter, registered when no player is left, waits without its GUI.</summary>
        [Fact]
        public void CopiedTimeLeftWaitsForAPlayer()
        {
            GameHost.LoadLevel("hd_level");
            GameHost.LoadLevel("hd_clocks");
            GameHost.Frames(2);
            T2DSceneObject timeLeft = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("timeLeft"));
            GameHost.UnloadAll();
            T2DSceneObject copy = GameHost.Run(() => (T2DSceneObject)timeLeft.Clone());
            GameHost.Run(() => TorqueObjectDatabase.Instance.Register(copy));
            GameHost.Frames(2);
            bool created = GameHost.Run(() => copy.Components.FindComponent<TimeRemainComponent>().IsCreated);
            ResetTimes();
            Xunit.Assert.False(created);
        }

        /// <summary>
        /// The HUD is cloned onto a mounter on the camera when a level with a player loads: it
        /// starts hidden and keeps its place in view while the camera follows the falling player.
        /// </summary>
        [Fact]
        public void HudMountsToTheCameraHidden()
        {
            T2DSceneObject hud = LoadHudAndLevel("hd_image");
            Func<Vector2[]> place = () => GameHost.Run(() => new Vector2[]
            {
                hud.Position - TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera").Position,
                TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera").Position
            });
            Vector2[] before = place();
            float visibility = GameHost.Run(() => hud.VisibilityLevel);
            bool mounted = GameHost.Run(() => hud.MountedTo != null && hud.MountedTo.MountedTo == TorqueObjectDatabase.Instance.FindObject("Camera"));
            GameHost.Frames(30);
            Vector2[] after = place();
            Cleanup();
            Xunit.Assert.Equal(0f, visibility);
            Xunit.Assert.True(mounted);
            Xunit.Assert.True(after[1].Y > before[1].Y + 1);
            // 40 to the right of the camera, scaled into the 80% safe frame by HUD_Image.
            Xunit.Assert.Equal(32f, before[0].X, 3);
            Xunit.Assert.Equal(before[0].Y, after[0].Y, 3);
        }

        [Fact]
        public void HudImageShowsTheHudWhileThereIsAPlayer()
        {
            T2DSceneObject hud = LoadHudAndLevel("hd_image");
            GameHost.Frames(2);
            float visibility = GameHost.Run(() => hud.VisibilityLevel);
            Cleanup();
            Xunit.Assert.Equal(1f, visibility);
        }

        [Fact]
        public void HudBarFollowsPlayerHealth()
        {
            T2DAnimatedSprite bar = (T2DAnimatedSprite)LoadHudAndLevel("hd_bar");
            GameHost.Frames(10);
            int full = GameHost.Run(() => bar.CurrentFrame);
            GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("player").Components.FindComponent<Actor_PlayerComponent>().SetHealth(70));
            GameHost.Frames(10);
            int hurt = GameHost.Run(() => bar.CurrentFrame);
            Cleanup();
            Xunit.Assert.Equal(0, full);
            Xunit.Assert.Equal(3, hurt);
        }

        /// <summary>A Custom MinToMax bar runs as a Health one does: 5 coins over 10 frames, empty at 0 coins, frame 5 at 3.</summary>
        [Fact]
        public void HudBarFollowsAnInventoryItem()
        {
            T2DAnimatedSprite bar = (T2DAnimatedSprite)LoadHudAndLevel("hd_bar_coins");
            GameHost.Frames(10);
            int empty = GameHost.Run(() => bar.CurrentFrame);
            GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("player").Components.FindComponent<Inventory_Manager>().Inventory[0].CurrentValue = 3);
            GameHost.Frames(10);
            int three = GameHost.Run(() => bar.CurrentFrame);
            Cleanup();
            Xunit.Assert.Equal(0, empty);
            Xunit.Assert.Equal(5, three);
        }

        /// <summary>The frame of the mounted bar of that property (hd_bar_stats).</summary>
        private static int BarFrame(HUD_Bar._enumBarTypes property)
        {
            return GameHost.Run(() =>
            {
                foreach (TorqueObject obj in TorqueObjectDatabase.Instance.CurrentFolder)
                {
                    HUD_Bar bar = obj.Components.FindComponent<HUD_Bar>();
                    if (obj.Name == "hud" && bar != null && bar.Property == property)
                    {
                        return ((T2DAnimatedSprite)obj).CurrentFrame;
                    }
                }
                return -1;
            });
        }

        /// <summary>Bars made when 70 health and no lives are carried into the level show them from the first refresh.</summary>
        [Fact]
        public void HudBarsShowCarriedOverStats()
        {
            GameHost.LoadLevel("hd_level");
            GameHost.Run(() =>
            {
                Actor_PlayerComponent player = TorqueObjectDatabase.Instance.FindObject("player").Components.FindComponent<Actor_PlayerComponent>();
                player.SetHealth(70);
                player.Lives = 0;
                Game.Instance.SaveForLevelTransition();
            });
            GameHost.UnloadAll();
            // UnloadAll marks the carry-over as done; with no player this only asks for it again.
            GameHost.Run(() => Game.Instance.SaveForLevelTransition());
            LoadHudAndLevel("hd_bar_stats");
            GameHost.Frames(10);
            int[] shown = { BarFrame(HUD_Bar._enumBarTypes.Health), BarFrame(HUD_Bar._enumBarTypes.Lives) };
            GameHost.Run(() => Game.Instance.PersistenceManager.ClearAllValues());
            Cleanup();
            Xunit.Assert.Equal(new int[] { 3, 0 }, shown);
        }

        /// <summary>
        /// Armor from none at creation (one per cell), then lost again; 20 lives and 20 gems over
        /// 10 frames (2 per cell), down to 10 each: frame 4.
        /// </summary>
        [Fact]
        public void HudBarsScaleArmorLivesAndItems()
        {
            LoadHudAndLevel("hd_bar_stats");
            Action<float, int, float> set = (armor, lives, gems) => GameHost.Run(() =>
            {
                TorqueObject player = TorqueObjectDatabase.Instance.FindObject("player");
                player.Components.FindComponent<Actor_PlayerComponent>().Armor = armor;
                player.Components.FindComponent<Actor_PlayerComponent>().Lives = lives;
                player.Components.FindComponent<Inventory_Manager>().Inventory[1].CurrentValue = gems;
            });
            set(50, 20, 20);
            GameHost.Frames(10);
            int[] full = { BarFrame(HUD_Bar._enumBarTypes.Armor), BarFrame(HUD_Bar._enumBarTypes.Lives), BarFrame(HUD_Bar._enumBarTypes.Custom) };
            set(0, 10, 10);
            GameHost.Frames(10);
            int[] less = { BarFrame(HUD_Bar._enumBarTypes.Armor), BarFrame(HUD_Bar._enumBarTypes.Lives), BarFrame(HUD_Bar._enumBarTypes.Custom) };
            Cleanup();
            Xunit.Assert.Equal(new int[] { 0, 9, 9 }, full);
            Xunit.Assert.Equal(new int[] { 9, 4, 4 }, less);
        }

        [Fact]
        public void HudNumbersShowPlayerLives()
        {
            T2DSceneObject hud = LoadHudAndLevel("hd_numbers");
            GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("player").Components.FindComponent<Actor_PlayerComponent>().Lives = 7);
            GameHost.Frames(10);
            string shown = GameHost.Run(() => Text(hud.Components.FindComponent<HUD_Numbers>(), "_GUIHUDNumbersText"));
            Cleanup();
            Xunit.Assert.Equal("7", shown);
        }

        [Fact]
        public void HudTextIsPutOnTheCanvas()
        {
            T2DSceneObject hud = LoadHudAndLevel("hd_text");
            GameHost.Frames(10);
            HUD_Text text = GameHost.Run(() => hud.Components.FindComponent<HUD_Text>());
            bool onCanvas = GameHost.Run(() => text.GUI.Folder == GUICanvas.Instance);
            string shown = GameHost.Run(() => Text(text, "_GUIHUDTextText"));
            Cleanup();
            Xunit.Assert.True(onCanvas);
            Xunit.Assert.Equal("Data Blocks", shown);
        }

        /// <summary>The HUD texts and clocks take their size from an animated sprite as from any scene object.</summary>
        [Fact]
        public void HudTextsSitOnAnAnimatedSprite()
        {
            T2DSceneObject hud = LoadHudAndLevel("hd_sprite");
            GameHost.Frames(10);
            GUIText[] texts = GameHost.Run(() => new GUIText[]
            {
                (GUIText)Field(hud.Components.FindComponent<HUD_Numbers>(), "_GUIHUDNumbersText"),
                (GUIText)Field(hud.Components.FindComponent<HUD_Text>(), "_GUIHUDTextText"),
                (GUIText)Field(hud.Components.FindComponent<HUD_Timer>(), "_GUIHUDTimerText"),
                (GUIText)Field(hud.Components.FindComponent<TimerDisplayComponent>(), "_GUIHUDNumbersText"),
                (GUIText)Field(hud.Components.FindComponent<TimeRemainComponent>(), "_GUIHUDNumbersText"),
            });
            string[] shown = GameHost.Run(() => Array.ConvertAll(texts, t => t.Text));
            Vector2[] sizes = GameHost.Run(() => Array.ConvertAll(texts, t => t.Size));
            Cleanup();
            Xunit.Assert.Equal(new string[] { "3", "Lives", "00:59", "00:00", "" }, shown);
            Xunit.Assert.All(sizes, size => Xunit.Assert.Equal(new Vector2(16, 4), size));
        }

        /// <summary>An event starts the timer: it posts its start event and counts up past a minute.</summary>
        [Fact]
        public void HudTimerStartsOnItsEventAndCounts()
        {
            T2DSceneObject hud = LoadHudAndLevel("hd_timer");
            long log = LogLength();
            GameHost.Run(() => Game.Instance.EventManager.PostEvent("hd_go"));
            GameHost.Frames(80);
            HUD_Timer timer = GameHost.Run(() => hud.Components.FindComponent<HUD_Timer>());
            string shown = GameHost.Run(() => Text(timer, "_GUIHUDTimerText"));
            Cleanup();
            Xunit.Assert.Equal("01:00", shown);
            Xunit.Assert.Contains("Event 'hd_clockStarted ' posted.", LogSince(log));
        }

        /// <summary>Counting up stops at EndTime; counting down stops at zero. Both post the end event.</summary>
        [Theory]
        [InlineData("hd_timer_up", 1f)]
        [InlineData("hd_timer_down", 0f)]
        public void HudTimerEndsAndPostsItsEvent(string hud, float end)
        {
            T2DSceneObject clock = LoadHudAndLevel(hud);
            long log = LogLength();
            GameHost.Frames(80);
            HUD_Timer timer = GameHost.Run(() => clock.Components.FindComponent<HUD_Timer>());
            HUD_Timer._enumTimerState state = GameHost.Run(() => timer.TimerState);
            float time = GameHost.Run(() => timer.CurrentTime);
            Cleanup();
            Xunit.Assert.Equal(HUD_Timer._enumTimerState.Ended, state);
            Xunit.Assert.Equal(end, time);
            Xunit.Assert.Contains("Event 'hd_timeUp ' posted.", LogSince(log));
        }

        /// <summary>A timer registered before any player builds no GUI, and stays idle once the player comes.</summary>
        [Fact]
        public void HudTimerMadeBeforeThePlayerStaysIdle()
        {
            GameHost.LoadLevel("hd_timer");
            GameHost.LoadLevel("hd_level");
            GameHost.Frames(2);
            HUD_Timer timer = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("clock").Components.FindComponent<HUD_Timer>());
            bool noGui = GameHost.Run(() => timer.GUI == null);
            Cleanup();
            Xunit.Assert.True(noGui);
        }

        /// <summary>A HUD mounted again after its timer is gone keeps no old listeners: one pause event pauses the new timer.</summary>
        [Fact]
        public void HudTimerMountedAgainPausesOnce()
        {
            T2DSceneObject hud = LoadHudAndLevel("hd_timer");
            HUD_Timer timer = GameHost.Run(() =>
            {
                TorqueObjectDatabase.Instance.Unregister(hud);
                Game.Instance._hudLoader.MountHUDToCamera();
                Game.Instance.EventManager.PostEvent("hd_go");
                return TorqueObjectDatabase.Instance.FindObject("hud").Components.FindComponent<HUD_Timer>();
            });
            GameHost.Frames(2);
            GameHost.Run(() => Game.Instance.EventManager.PostEvent("hd_pause"));
            GameHost.Frames(2);
            HUD_Timer._enumTimerState state = GameHost.Run(() => timer.TimerState);
            Cleanup();
            Xunit.Assert.Equal(HUD_Timer._enumTimerState.Paused, state);
        }
    }
}
