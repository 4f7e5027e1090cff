using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>
    /// Menu buttons, level menus and buying (JOBS 3, 4, 8). pg_menu's buttons from the top: Normal,
    /// Speed, Go (to pg_next, resetting the player), Exit, Buy.
    /// </summary>
    public class ProgramTests_Menus
    {
        private static void _OpenMenu()
        {
            Pg.Install("pg_next");
            Pg.KeepLevelData();
            GameHost.LoadLevel("pg_menu");
            GameHost.Frames(2);
        }

        /// <summary>JOBS 3: Down selects the next button and Enter clicks it, opening the speed menu.</summary>
        [Fact]
        public void NextButtonThenClickOpensTheSpeedMenu()
        {
            try
            {
                _OpenMenu();
                Pg.Tap(Keys.Down);
                Pg.Tap(Keys.Enter);
                Xunit.Assert.True(GameHost.Game.SpeedMenu);
                Xunit.Assert.False(GameHost.Game.NormalMenu);
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>A button with a scene moves there, and ResetPlayer clears the carried values.</summary>
        [Fact]
        public void SceneButtonChangesSceneAndResetsThePlayer()
        {
            try
            {
                _OpenMenu();
                GameHost.Run(() => GameHost.Game.PersistenceManager.SetStringValue("player-lives", "2"));
                Pg.Tap(Keys.Down);
                Pg.Tap(Keys.Tab);
                Pg.Tap(Keys.Enter);
                GameHost.Frames(10);
                Xunit.Assert.NotNull(Pg.Find("pgNext"));
                Xunit.Assert.True(GameHost.Game.PersistenceManager.IsManagerEmpty());
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>Outside trial the Buy button is dropped when the menu loads.</summary>
        [Fact]
        public void BuyButtonIsDroppedOutsideTrial()
        {
            try
            {
                Guide.SetTrialModeForTest(false);
                _OpenMenu();
                Xunit.Assert.Null(Pg.Find("pgBuy"));
                Xunit.Assert.NotNull(Pg.Find("pgExitBtn"));
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>
        /// JOBS 4: the normal menu skips the locked level 2, Enter starts level 3 and the menu
        /// closes (the menu is drawn with its time and data block panel meanwhile).
        /// </summary>
        [Fact]
        public void LevelMenuSkipsLockedLevelsAndStartsTheChosenOne()
        {
            try
            {
                _OpenMenu();
                GameHost.Run(() => GameHost.Game.normalData[2].Available = true);
                Pg.Tap(Keys.Enter);
                Xunit.Assert.True(GameHost.Game.NormalMenu);
                Pg.Tap(Keys.Down);
                Pg.Tap(Keys.Enter);
                Xunit.Assert.Equal("Level3", GUIScreenMgr.Instance.NextScene);
                Xunit.Assert.Equal("Level3", GUIScreenMgr.Instance.CurrentLevel);
                Xunit.Assert.False(GameHost.Game.NormalMenu);
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>
        /// With levels 1 and 3 open: moving down wraps past Back to level 1, moving up wraps to Back
        /// and skips the locked levels, and Back (null) closes the menu, after which the buttons
        /// work again.
        /// </summary>
        [Theory]
        [InlineData("Down Down Down", "introScreen")]
        [InlineData("Up Up", "Level3")]
        [InlineData("Up", null)]
        public void LevelMenuNavigation(string moves, string chosen)
        {
            try
            {
                _OpenMenu();
                GameHost.Run(() => GameHost.Game.normalData[2].Available = true);
                Pg.Tap(Keys.Enter);
                foreach (string move in moves.Split(' '))
                {
                    Pg.Tap((Keys)Enum.Parse(typeof(Keys), move));
                }
                Pg.Tap(Keys.Enter);
                GameHost.Frames(5);
                Xunit.Assert.Equal(chosen, GUIScreenMgr.Instance.NextScene);
                Xunit.Assert.False(GameHost.Game.NormalMenu);
                if (chosen == null)
                {
                    Pg.Tap(Keys.Enter);
                    Xunit.Assert.True(GameHost.Game.NormalMenu);
                }
            }
            finally
            {
                Pg.Cleanup();
            }
        }

        /// <summary>Choosing a level from the speed menu turns speed mode on; the normal menu turns it off.</summary>
        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void ChosenMenuSetsSpeedMode(int downs, bool speed)
        {
            try
            {
                _OpenMenu();
                Game.SpeedMode = !speed;
                for (int i = 0; i < downs; i++)
                {
                    Pg.Tap(Keys.Down);
                }
                Pg.Tap(Keys.Enter);
                Pg.Tap(Keys.Enter);
                Xunit.Assert.Equal(speed, Game.SpeedMode);
            }
            finally
            {
                Game.SpeedMode = false;
                Pg.Cleanup();
            }
        }

        /// <summary>JOBS 8: Up wraps to the Buy button; clicking it opens the store and the game stays in trial.</summary>
        [Fact]
        public void BuyButtonOpensTheStoreAndStaysTrial()
        {
            try
            {
                _OpenMenu();
                Pg.Tap(Keys.Up);
                Pg.Tap(Keys.Enter);
                GameHost.Frames(5);
                Xunit.Assert.True(GameHost.Game.BuyingGame);
                Xunit.Assert.False(GameHost.Game.BuyGame);
                Xunit.Assert.True(Guide.IsTrialMode);
                Xunit.Assert.False(GameHost.Game.GameSaveRequested);
            }
            finally
            {
                Pg.Cleanup();
            }
        }
    }
}
