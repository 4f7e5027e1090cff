using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Xunit;

namespace PlatformerStarter.Tests
{
    public class EnemyAttackTests
    {
        private static T2DSceneObject _find(string name)
        {
            return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(name);
        }

        /// <summary>
        /// JOBS 24, 25: an idle walker facing away from a player in melee range turns to face
        /// them and swings its melee weapon, which hurts the player and not the walker it is mounted to.
        /// </summary>
        [Fact]
        public void WalkerFacesThePlayerAndHitsWithItsMeleeWeapon()
        {
            GameHost.LoadLevel("en_melee");
            GameHost.Frames(10);
            float health = GameHost.Run(() => _find("player").Components.FindComponent<ActorComponent>().Health);
            float wielder = GameHost.Run(() => _find("walker").Components.FindComponent<ActorComponent>().Health);
            bool flipped = GameHost.Run(() => _find("walker").FlipX);
            bool swinging = GameHost.Run(() => _find("walker").GetMountedObject(0) != null);
            GameHost.Frames(40);
            bool swung = GameHost.Run(() => _find("walker").GetMountedObject(0) == null);
            GameHost.UnloadAll();
            Xunit.Assert.True(flipped);
            Xunit.Assert.Equal(70f, health);
            Xunit.Assert.Equal(100f, wielder);
            Xunit.Assert.True(swinging);
            Xunit.Assert.True(swung);
        }

        /// <summary>JOBS 24: a patrolling walker stands still while it swings at a player in melee range.</summary>
        [Fact]
        public void PatrollingWalkerStandsStillWhileItSwings()
        {
            GameHost.LoadLevel("en_guard");
            GameHost.Frames(12);
            float x = GameHost.Run(() => _find("guard").Position.X);
            bool swinging = GameHost.Run(() => _find("guard").GetMountedObject(0) != null);
            GameHost.UnloadAll();
            Xunit.Assert.True(swinging);
            Xunit.Assert.InRange(x, 7.5f, 8f);
        }
    
        private static int _projectiles()
        {
            int count = 0;
            foreach (TorqueObject obj in TorqueObjectDatabase.Instance.CurrentFolder)
            {
                foreach (TorqueComponent c in obj.Components)
                {
                    count += c.GetType().Name == "Actor_ProjectileComponent" ? 1 : 0;
                }
            }
            return count;
        }

        /// <summary>
        /// JOBS 23, 25: a walker in shoot range fires a projectile, which flies at the shot's speed
        /// (ShootForce 80: at its own MaxMoveSpeed 40 the 17.5 units to the player take 26 frames),
        /// hurts the player once and is gone.
        /// </summary>
        [Fact]
        public void ProjectileHitsThePlayerAndIsDeleted()
        {
            GameHost.LoadLevel("en_shoot");
            int inFlight = 0;
            int left = 0;
            int frames = 0;
            for (int i = 0; i < 150 && (inFlight == 0 || left > 0); i++)
            {
                GameHost.Frames(1);
                left = GameHost.Run(() => _projectiles());
                inFlight = Math.Max(inFlight, left);
                frames += left;
            }
            float health = GameHost.Run(() => _find("player").Components.FindComponent<ActorComponent>().Health);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(1, inFlight);
            Xunit.Assert.Equal(75f, health);
            Xunit.Assert.Equal(0, left);
            Xunit.Assert.InRange(frames, 1, 20);
        }
    }
}
