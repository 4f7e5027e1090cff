using System;
using System.IO;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>
    /// Pause, carry-over, level completion and saved progress (JOBS 6, 7, 9, 12). pg_level has a
    /// player with 3 chips, a carried timer and a screen manager that goes to pg_done on
    /// "#pgExit"; pg_done has a player, a carried timer and a SavingComponent for normal level 2.
    /// </summary>
    public class ProgramTests_Progress
    {
        private static Actor_PlayerComponent _Player()
        {
            return TorqueObjectDatabase.Instance.FindObject("pgPlayer").Components.FindComponent<Actor_PlayerComponent>();
        }

        private static Inventory_Manager.InventorySlot _Chips()
        {
            return TorqueObjectDatabase.Instance.FindObject("pgPlayer").Components.FindComponent<Inventory_Manager>().Inventory[0];
        }

        private static HUD_Timer _Timer()
        {
            return TorqueObjectDatabase.Instance.FindObject("pgTimer").Components.FindComponent<HUD_Timer>();
        }

        /// <summary>Plays pg_level, runs the setup on it, then leaves it for pg_done by its event.</summary>
        private static float _FinishLevel(Action setup, string next = "pg_done")
        {
            Pg.Install(next, "pg_done");
            Pg.KeepLevelData();
            GameHost.LoadLevel("pg_level");
            GameHost.Frames(10);
            GameHost.Run(setup);
            float played = Game.TotalLevelTime;
            GameHost.Run(() => GameHost.Game.EventManager.PostEvent("#pgExit"));
            GameHost.Frames(20);
            return played;
        }

        /// <summary>JOBS 6: Escape pauses the game (the clocks stop, the overlay shows) and Escape resumes it.</summary>
        [Fact]
        public void EscapeTogglesPause()
        {
            try
            {
                GameHost.LoadLevel("pg_level");
                GameHost.Frames(5);
                Pg.Tap(Keys.Escape);
                float time = GameHost.Run(() => GameHost.Game.Time);
                float levelTime = Game.TotalLevelTime;
                GameHost.Frames(10);
                Xunit.Assert.Equal(time, GameHost.Run(() => GameHost.Game.Time));
                Xunit.Assert.Equal(levelTime, Game.TotalLevelTime);
                Xunit.Assert.Equal(150, GameHost.Run(() => GameHost.Game.FadeAlpha));
                Pg.Tap(Keys.Escape);
                GameHost.Frames(2);
                Xunit.Assert.True(GameHost.Run(() => GameHost.Game.Time) > time);
                Xunit.Assert.Equal(0, GameHost.Run(() => GameHost.Game.FadeAlpha));
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>While paused in the start level, loaded as the program starts, Q goes to the "menu" scene and R restarts the level.</summary>
        [Theory]
        [InlineData(Keys.Q, "pgNext")]
        [InlineData(Keys.R, "pgPlayer")]
        public void PausedKeyLeavesOrRestartsTheLevel(Keys key, string loadedObject)
        {
            try
            {
                Pg.Install("pg_level", "PressStart");
                Pg.Install("pg_next", "menu");
                GameHost.Run(() => GameHost.Game.RunOneFrame());
                GameHost.Frames(10);
                uint player = GameHost.Run(() => _Player().Owner.ObjectId);
                Pg.Tap(Keys.Escape);
                Pg.Tap(key);
                GameHost.Frames(20);
                Xunit.Assert.Null(GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject(player)));
                Xunit.Assert.NotNull(Pg.Find(loadedObject));
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>JOBS 9: health, armor, lives, inventory and the carried timer pass to the next level's player.</summary>
        [Fact]
        public void NextLevelsPlayerGetsTheCarriedValues()
        {
            try
            {
                _FinishLevel(() =>
                {
                    _Player().Health = 40;
                    _Player().Armor = 25;
                    _Player().Lives = 2;
                    _Chips().CurrentValue = 7;
                    _Timer().CurrentTime = 42;
                });
                Xunit.Assert.Null(Pg.Find("pgLevelMgr"));
                GameHost.Run(() =>
                {
                    Xunit.Assert.Equal(40, _Player().Health);
                    Xunit.Assert.Equal(25, _Player().Armor);
                    Xunit.Assert.Equal(2, _Player().Lives);
                    Xunit.Assert.Equal(7, _Chips().CurrentValue);
                    Xunit.Assert.Equal(42, _Timer().StartTime);
                });
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>A next level whose player has no inventory loads whole: its player gets the carried health and lives, the camera and the controls.</summary>
        [Fact]
        public void NextPlayerWithoutAnInventoryGetsTheCarriedValues()
        {
            try
            {
                _FinishLevel(() =>
                {
                    _Player().Health = 40;
                    _Player().Lives = 2;
                }, "pl_move");
                GameHost.Press(Keys.Right);
                GameHost.Frames(20);
                GameHost.Run(() =>
                {
                    T2DSceneObject player = TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("player");
                    Xunit.Assert.Equal(40, player.Components.FindComponent<Actor_PlayerComponent>().Health);
                    Xunit.Assert.Equal(2, player.Components.FindComponent<Actor_PlayerComponent>().Lives);
                    Xunit.Assert.Same(player, TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("Camera").MountedTo);
                    Xunit.Assert.True(player.Position.X > 0);
                });
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>
        /// JOBS 12: finishing a level records its time and data blocks, unlocks the next level and,
        /// in trial, asks for no save.
        /// </summary>
        [Fact]
        public void FinishedLevelIsRecordedAndUnlocksTheNext()
        {
            try
            {
                float played = _FinishLevel(() => { });
                LevelData done = GameHost.Game.normalData[1];
                Xunit.Assert.True(done.Available);
                Xunit.Assert.InRange(done.Time, played, played + 1);
                Xunit.Assert.Equal(3, done.DataBlocks);
                Xunit.Assert.True(GameHost.Game.normalData[2].Available);
                Xunit.Assert.False(GameHost.Game.GameSaveRequested);
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>A SavingComponent cloned from a template records the level its template names and unlocks the next.</summary>
        [Fact]
        public void ClonedSavingComponentRecordsItsTemplatesLevel()
        {
            try
            {
                Pg.KeepLevelData();
                GameHost.Run(() =>
                {
                    T2DSceneObject template = new T2DSceneObject();
                    template.Components.AddComponent(new InertiaComponents.SavingComponent { Speed = true, LevelIndex = 1 });
                    TorqueObjectDatabase.Instance.Register(template.Clone());
                });
                Xunit.Assert.True(GameHost.Game.speedData[1].Available);
                Xunit.Assert.True(GameHost.Game.speedData[2].Available);
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>
        /// JOBS 7: outside trial a finished level is saved to inertia.sav in the "Inertia" container,
        /// and opening a level menu loads it back.
        /// </summary>
        [Fact]
        public void ProgressIsSavedAndLoadedBackOutsideTrial()
        {
            try
            {
                string save = Pg.UseTempSaves();
                Guide.SetTrialModeForTest(false);
                _FinishLevel(() => { });
                Xunit.Assert.True(File.Exists(save));
                GameHost.Run(() => GameHost.Game.normalData[1].Available = false);
                GameHost.UnloadAll();
                GameHost.LoadLevel("pg_menu");
                GameHost.Frames(2);
                Pg.Tap(Keys.Enter);
                Xunit.Assert.True(GameHost.Game.normalData[1].Available);
                Xunit.Assert.Equal(3, GameHost.Game.normalData[1].DataBlocks);
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>In trial nothing is saved; once a purchase ends the trial, progress is saved.</summary>
        [Fact]
        public void BuyingTheGameSavesProgressWhenTheTrialEnds()
        {
            try
            {
                string save = Pg.UseTempSaves();
                GameHost.LoadLevel("pg_menu");
                GameHost.Frames(2);
                Pg.Tap(Keys.Up);
                Pg.Tap(Keys.Enter);
                GameHost.Frames(5);
                Xunit.Assert.False(File.Exists(save));
                Guide.SetTrialModeForTest(false);
                GameHost.Frames(5);
                Xunit.Assert.True(File.Exists(save));
                Xunit.Assert.False(GameHost.Game.BuyingGame);
                Xunit.Assert.Null(Pg.Find("pgBuy"));
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>Values are kept as text; a missing name reads as empty or zero; text that is no number throws.</summary>
        [Fact]
        public void PersistenceManagerKeepsValuesAsText()
        {
            PersistenceManager values = new PersistenceManager();
            Xunit.Assert.True(values.IsManagerEmpty());
            values.SetStringValue("player-lives", "2");
            values.SetStringValue("player-health", 40.5f.ToString());
            Xunit.Assert.Equal(2, values.GetIntValue("player-lives"));
            Xunit.Assert.Equal(40.5f, values.GetFloatValue("player-health"));
            Xunit.Assert.Equal("", values.GetStringValue("chip"));
            Xunit.Assert.Equal(0, values.GetFloatValue("chip"));
            Xunit.Assert.False(values.IsValueDefined("chip"));
            Xunit.Assert.Throws<FormatException>(() => values.GetIntValue("player-health"));
            values.ClearAllValues();
            Xunit.Assert.True(values.IsManagerEmpty());
        }

        /// <summary>Settings come from inertiaGameSettings.xml in the working folder; the last of a repeated name wins.</summary>
        [Fact]
        public void GameSettingsAreReadFromTheWorkingFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "inertia-settings-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                File.WriteAllText(Path.Combine(dir, "inertiaGameSettings.xml"),
                    "<GameSettings><StartLevel>a.txscene</StartLevel><StartLevel>b.txscene</StartLevel></GameSettings>");
                Directory.SetCurrentDirectory(dir);
                GameSettingsManager settings = new GameSettingsManager();
                Xunit.Assert.Equal("b.txscene", settings.GetStringValue("StartLevel"));
                Xunit.Assert.Equal("", settings.GetStringValue("HUDFilename"));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(dir, true);
            }
        }
    }
}
