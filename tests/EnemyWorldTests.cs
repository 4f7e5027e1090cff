using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    public class EnemyWorldTests
    {
        private static T2DSceneObject _find(string name)
        {
            return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(name);
        }

        /// <summary>
        /// JOBS 27: a player standing on a teleport pad is sent to the pad it names after the
        /// delay, and stays there; the two pads name each other, the second further down the file.
        /// </summary>
        [Fact]
        public void TeleportPadSendsThePlayerToItsTargetPad()
        {
            GameHost.LoadLevel("en_teleport");
            Vector2 at = Vector2.Zero;
            for (int i = 0; i < 60 && at.X != 50; i++)
            {
                GameHost.Frames(1);
                at = GameHost.Run(() => _find("player").Position);
            }
            float stay = at.X;
            for (int i = 0; i < 30; i++)
            {
                GameHost.Frames(1);
                stay = Math.Min(stay, GameHost.Run(() => _find("player").Position.X));
            }
            GameHost.UnloadAll();
            Xunit.Assert.Equal(50f, at.X, 2);
            Xunit.Assert.Equal(5f, at.Y, 1);
            Xunit.Assert.Equal(50f, stay, 2);
        }
    
        /// <summary>
        /// JOBS 28: a player walking into an updraft volume is lifted off the ground (y 5); a volume
        /// without a collision component logs its error and the level loads.
        /// </summary>
        [Fact]
        public void PhysicsVolumePushesThePlayerUp()
        {
            long log = HudTests.LogLength();
            GameHost.LoadLevel("en_volume");
            GameHost.Frames(10);
            GameHost.Press(Keys.Right);
            GameHost.Frames(25);
            GameHost.Press();
            GameHost.Frames(90);
            float y = GameHost.Run(() => _find("player").Position.Y);
            GameHost.UnloadAll();
            Xunit.Assert.InRange(y, -30f, -10f);
            Xunit.Assert.Contains("Error: TriggerComponent requires a T2DCollisionComponent.", HudTests.LogSince(log));
        }

        /// <summary>JOBS 28: a player standing in a sideways volume is carried along the ground.</summary>
        [Fact]
        public void PhysicsVolumeCarriesAStandingPlayer()
        {
            GameHost.LoadLevel("en_wind");
            GameHost.Frames(60);
            Vector2 at = GameHost.Run(() => _find("player").Position);
            GameHost.UnloadAll();
            Xunit.Assert.True(at.X > 10, "x " + at.X);
            Xunit.Assert.Equal(5f, at.Y, 1);
        }

        /// <summary>
        /// JOBS 29: a player in inertia mode breaks a BreakableComponent2 crate, which plays its
        /// break animation and is deleted, and falls through to the ground; a crate cloned from
        /// the level's one does the same.
        /// </summary>
        [Theory]
        [InlineData("crate")]
        [InlineData("crateCopy")]
        public void InertiaPlayerBreaksThroughCrate(string name)
        {
            GameHost.LoadLevel("en_crate");
            if (name == "crateCopy")
            {
                GameHost.Run(() =>
                {
                    T2DSceneObject copy = (T2DSceneObject)_find("crate").Clone();
                    copy.Name = name;
                    _find("crate").MarkForDelete = true;
                    TorqueObjectDatabase.Instance.Register(copy);
                });
            }
            GameHost.Frames(90);
            float y = GameHost.Run(() => _find("player").Position.Y);
            bool crate = GameHost.Run(() => _find(name) != null);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(5f, y, 1);
            Xunit.Assert.False(crate);
        }

        /// <summary>
        /// JOBS 29: a BreakableComponent box hit by a player in inertia mode dies and lets the
        /// player fall through to the ground.
        /// </summary>
        [Fact]
        public void InertiaPlayerBreaksThroughBox()
        {
            GameHost.LoadLevel("en_box");
            GameHost.Frames(90);
            float y = GameHost.Run(() => _find("player").Position.Y);
            bool box = GameHost.Run(() => _find("box").Components.FindComponent<ActorComponent>().Alive);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(5f, y, 1);
            Xunit.Assert.False(box);
        }
    }
}
