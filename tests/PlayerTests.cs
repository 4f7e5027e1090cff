/*
 * Tests the player actor by loading small test levels through GameHost, stepping frames or holding
 * keys, and reading state inside GameHost.Run. Each test copies the values it needs, calls
 * UnloadAll, and only then asserts, so a failing assertion never leaves a level loaded for the
 * next test. Obj and Player look objects up by their registered name and are shared with
 * PlayerTestsAbilities.
 */
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 21: the player (Actor_PlayerComponent) and the damage rules it rests on.</summary>
    public class PlayerTests
    {
        internal static T2DSceneObject Obj(string name)
        {
            return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(name);
        }

        /// <summary>
        /// If no object named "player" is registered, Obj returns null and reading Components
        /// throws.
        /// </summary>
        internal static Actor_PlayerComponent Player()
        {
            return Obj("player").Components.FindComponent<Actor_PlayerComponent>();
        }

        [Fact]
        public void PlayerJoinsTheGameTheSharedControllerAndTheCamera()
        {
            GameHost.LoadLevel("pl_player");
            GameHost.Frames(2);
            // The four checks are packed into one array so that a single Equal shows which of them
            // failed.
            bool[] joined = GameHost.Run(() => new[]
            {
                Game.Instance.GetPlayerActor() == Obj("player"),
                Obj("player").TestObjectType(PlatformerData.PlayerObjectType),
                TorqueObjectDatabase.Instance.FindObject<Actor_PlayerController>("controller").Movers.Contains(Player()),
                Obj("Camera").MountedTo == Obj("player")
            });
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new[] { true, true, true, true }, joined);
        }

        /// <summary>Walking into a lethal spike: the player hops up as it dies, then comes back at its start with a life less, and what its death spawned is gone.</summary>
        [Fact]
        public void DeathHopsThenRespawnsAtTheCheckpoint()
        {
            GameHost.LoadLevel("pl_player");
            GameHost.Frames(2);
            GameHost.Press(Keys.Right);
            float hop = GameHost.Run(() =>
            {
                // Frames are stepped inside one Run so the vertical velocity is read on the very
                // frame the player stops being alive; the cap of 150 ends the loop if it never
                // dies.
                for (int i = 0; i < 150 && Player().Alive; i++)
                {
                    GameHost.Game.RunOneFrame();
                }
                return Obj("player").Physics.VelocityY;
            });
            // Press with no keys releases Right, so the respawned player stays at its start, where
            // X is 0.
            GameHost.Press();
            GameHost.Frames(60);
            var after = GameHost.Run(() => new
            {
                Player().Alive,
                Player().Lives,
                Obj("player").Position.X,
                Spawned = TorqueObjectDatabase.Instance.CurrentFolder.Count(o => o.TestObjectType(PlatformerData.SpawnedObjectType))
            });
            GameHost.UnloadAll();
            Xunit.Assert.Equal(-30, hop);
            Xunit.Assert.True(after.Alive);
            Xunit.Assert.Equal(2, after.Lives);
            Xunit.Assert.Equal(0, after.X);
            Xunit.Assert.Equal(0, after.Spawned);
        }

        /// <summary>Armor takes its percentage off; inside the damage timeout further hits take nothing.</summary>
        [Fact]
        public void ArmorHalvesDamageAndTheTimeoutBlocksRepeatHits()
        {
            GameHost.LoadLevel("pl_hurt");
            // Waits up to 60 frames for the first hit, seen as health leaving 100, then 10 more
            // frames. After 120 further frames the timeout has run out and a second hit lands: 100
            // goes to 90, then to 80.
            for (int i = 0; i < 60 && GameHost.Run(() => Player().Health) == 100; i++)
            {
                GameHost.Frames(1);
            }
            GameHost.Frames(10);
            float once = GameHost.Run(() => Player().Health);
            GameHost.Frames(120);
            float twice = GameHost.Run(() => Player().Health);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(90, once);
            Xunit.Assert.Equal(80, twice);
        }

        [Fact]
        public void GodModeTakesNoDamage()
        {
            // IsGodMode is a static flag, so it is set before the level loads and reset before
            // unloading; left on, it would carry into other tests.
            GameHost.Run(() => DevConsole.IsGodMode = true);
            GameHost.LoadLevel("pl_hurt");
            GameHost.Frames(30);
            float health = GameHost.Run(() => Player().Health);
            GameHost.Run(() => DevConsole.IsGodMode = false);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(100, health);
        }
    }
}
