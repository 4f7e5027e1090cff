using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 23: each ability of the player, started by its key (or by the player's death).</summary>
    public class PlayerTestsAbilities
    {
        private static T2DSceneObject Obj(string name)
        {
            return PlayerTests.Obj(name);
        }

        private static Actor_PlayerComponent Player()
        {
            return PlayerTests.Player();
        }

        private static int Count(System.Func<TorqueObject, bool> which)
        {
            return GameHost.Run(() => TorqueObjectDatabase.Instance.CurrentFolder.Count(o => which(o) && o.TestObjectType(PlatformerData.SpawnedObjectType)));
        }

        /// <summary>Starts a level, lets the player settle and holds the keys for some frames.</summary>
        private static void Play(string level, int frames, params Keys[] keys)
        {
            GameHost.LoadLevel(level);
            GameHost.Frames(10);
            GameHost.Press(keys);
            GameHost.Frames(frames);
        }

        /// <summary>A boost ability that names no fields takes its schema defaults: BoostForce 75 on top of the move speed
        /// while it lasts (0.25 s), and a vertical push that air decel (0.5) keeps to a short rise; then the move speed (20).</summary>
        [Fact]
        public void BoostPushesThePlayerForward()
        {
            Play("pl_player", 5, Keys.Right, Keys.LeftShift);
            float boosting = GameHost.Run(() => Obj("player").Physics.Velocity.X);
            GameHost.Frames(30);
            float after = GameHost.Run(() => Obj("player").Physics.Velocity.X);
            float y = GameHost.Run(() => Obj("player").Position.Y);
            GameHost.UnloadAll();
            Xunit.Assert.InRange(boosting, 75, 95);
            Xunit.Assert.Equal(20, after);
            Xunit.Assert.InRange(y, -40, 0);
        }

        [Fact]
        public void ClimbGoesUpTheLadder()
        {
            Play("pl_fall", 120);
            float y = GameHost.Run(() => Obj("player").Position.Y);
            GameHost.Press(Keys.Up);
            GameHost.Frames(30);
            float climbed = GameHost.Run(() => Obj("player").Position.Y);
            GameHost.UnloadAll();
            Xunit.Assert.True(climbed < y - 2, y + " -> " + climbed);
        }

        /// <summary>Crouching lowers the collision's top by CollisionModifierPercent: the crouched player walks, at the
        /// ability's MaxCrouchWalkSpeed, under a roof that stops it standing, and stops there again once it stands up.</summary>
        [Fact]
        public void CrouchedPlayerPassesUnderARoofThatStopsItStanding()
        {
            Play("pl_player", 60, Keys.Left);
            float standing = GameHost.Run(() => Obj("player").Position.X);
            GameHost.Press(Keys.LeftControl, Keys.Left);
            GameHost.Frames(30);
            float crouched = GameHost.Run(() => Obj("player").Position.X);
            float speed = GameHost.Run(() => Obj("player").Physics.Velocity.X);
            GameHost.Press(Keys.LeftControl, Keys.Right);
            GameHost.Frames(60);
            GameHost.Press(Keys.Left);
            GameHost.Frames(60);
            float stoodUp = GameHost.Run(() => Obj("player").Position.X);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(-8, standing);
            Xunit.Assert.True(crouched < -11, "crouched x " + crouched);
            Xunit.Assert.InRange(speed, -10, -9);
            Xunit.Assert.Equal(-8, stoodUp);
        }

        [Fact]
        public void FallingFurtherThanTheDistanceCostsFallDamage()
        {
            Play("pl_fall", 120);
            float health = GameHost.Run(() => Player().Health);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(70, health);
        }

        /// <summary>The grab key mounts the touched crate, drops it, and can grab it again.</summary>
        [Fact]
        public void GrabMountsTheTouchedCrateAgainAfterADrop()
        {
            bool[] held = new bool[3];
            GameHost.LoadLevel("pl_player");
            GameHost.Frames(10);
            for (int i = 0; i < 3; i++)
            {
                GameHost.Press(Keys.E);
                GameHost.Frames(2);
                held[i] = GameHost.Run(() => Obj("crate").MountedTo == Obj("player"));
                GameHost.Press();
                GameHost.Frames(2);
            }
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new[] { true, false, true }, held);
        }

        [Fact]
        public void JumpLiftsThePlayer()
        {
            Play("pl_player", 5, Keys.Space);
            float y = GameHost.Run(() => Obj("player").Position.Y);
            GameHost.UnloadAll();
            Xunit.Assert.True(y < 4, "y " + y);
        }

        /// <summary>The gravity key turns inertia mode (weightless) on, and again off.</summary>
        [Fact]
        public void GravityKeyTogglesInertiaMode()
        {
            Play("pl_player", 2, Keys.G);
            var on = GameHost.Run(() => new { Player().Inertia, Player().Gravity });
            GameHost.Press();
            GameHost.Frames(2);
            GameHost.Press(Keys.G);
            GameHost.Frames(2);
            var off = GameHost.Run(() => new { Player().Inertia, Player().Gravity });
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new { Inertia = true, Gravity = 0f }, on);
            Xunit.Assert.Equal(new { Inertia = false, Gravity = 1f }, off);
        }

        /// <summary>A weightless player that falls onto the floor bounces back up at the speed it fell.</summary>
        [Fact]
        public void WeightlessPlayerBouncesOffTheFloor()
        {
            Play("pl_player", 55, Keys.Space);
            GameHost.Press(Keys.G);
            GameHost.Frames(2);
            GameHost.Press();
            float fall = GameHost.Run(() => Obj("player").Physics.VelocityY);
            GameHost.Frames(40);
            float bounce = GameHost.Run(() => Obj("player").Physics.VelocityY);
            GameHost.UnloadAll();
            Xunit.Assert.InRange(fall, 10, 20);
            Xunit.Assert.Equal(-fall, bounce);
        }

        [Fact]
        public void MeleeHurtsTheEnemyInReach()
        {
            Play("pl_player", 3, Keys.K);
            float health = GameHost.Run(() => Obj("enemy").Components.FindComponent<Actor_WorldComponent>().Health);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(75, health);
        }

        [Fact]
        public void DeathPlaysTheParticleEffect()
        {
            GameHost.LoadLevel("pl_player");
            GameHost.Frames(5);
            GameHost.Run(() => Game.Instance.EventManager.PostEvent("#pl_kill"));
            GameHost.Frames(2);
            bool effect = GameHost.Run(() => TorqueObjectDatabase.Instance.CurrentFolder.OfType<T2DParticleEffect>().Any(e => e.MountedTo == Obj("player")));
            GameHost.UnloadAll();
            Xunit.Assert.True(effect);
        }

        /// <summary>
        /// A player killed on its last life, with respawn allowed and no scene change, comes back
        /// visible at its respawn point, shows its spawn effect and posts its spawned event (JOBS 21).
        /// </summary>
        [Fact]
        public void RespawnPlaysTheSpawnEffectAndPostsTheEvent()
        {
            GameHost.LoadLevel("pl_respawn");
            GameHost.Frames(5);
            int[] heard = EventTests.Listen("#pl_spawned");
            GameHost.Run(() => Game.Instance.EventManager.PostEvent("#pl_kill"));
            GameHost.Frames(10);
            var after = GameHost.Run(() => new
            {
                Player().Alive,
                Obj("player").Visible,
                X = Obj("player").Position.X,
                Effect = TorqueObjectDatabase.Instance.CurrentFolder.OfType<T2DParticleEffect>().Any(e => e.MountedTo == Obj("player"))
            });
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new { Alive = true, Visible = true, X = 0f, Effect = true }, after);
            Xunit.Assert.Equal(1, heard[0]);
        }

        [Fact]
        public void DeathWithNoLivesLeftChangesToTheDeathScene()
        {
            GameHost.LoadLevel("pl_death");
            GameHost.Frames(5);
            GameHost.Run(() => Game.Instance.EventManager.PostEvent("#pl_kill"));
            for (int i = 0; i < 60 && GameHost.Run(() => GUIScreenMgr.Instance.CurrentLevel) != "pl_gameover"; i++)
            {
                GameHost.Frames(1);
            }
            string scene = GameHost.Run(() => GUIScreenMgr.Instance.CurrentLevel);
            for (int i = 0; i < 60 && GameHost.Run(() => GUIScreenMgr.Instance.IsFading()); i++)
            {
                GameHost.Frames(1);
            }
            GameHost.UnloadAll();
            Xunit.Assert.Equal("pl_gameover", scene);
        }

        /// <summary>A shot spawns a projectile and uses the ammo; with no ammo left nothing is shot.</summary>
        [Fact]
        public void ShootSpendsAmmo()
        {
            Play("pl_player", 2, Keys.J);
            int first = Count(o => o.Components.FindComponent<Actor_ProjectileComponent>() != null);
            float ammo = GameHost.Run(() => Obj("player").Components.FindComponent<Inventory_Manager>().Inventory[0].CurrentValue);
            GameHost.Press();
            GameHost.Frames(3);
            GameHost.Press(Keys.J);
            GameHost.Frames(2);
            int second = Count(o => o.Components.FindComponent<Actor_ProjectileComponent>() != null);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new[] { 1, 0, 1 }, new[] { first, (int)ammo, second });
        }

        [Fact]
        public void DeathSpawnsTheDeathObject()
        {
            GameHost.LoadLevel("pl_player");
            GameHost.Frames(5);
            GameHost.Run(() => Game.Instance.EventManager.PostEvent("#pl_kill"));
            GameHost.Frames(2);
            int spawned = Count(o => o.GetType() == typeof(T2DStaticSprite));
            GameHost.UnloadAll();
            Xunit.Assert.Equal(1, spawned);
        }

        /// <summary>The swap key replaces the player with a clone of its swap actor, whose camera rotation setting
        /// the clone keeps: the camera follows its rotation.</summary>
        [Fact]
        public void SwapKeyReplacesThePlayerWithTheSwapActor()
        {
            Play("pl_player", 1);
            T2DSceneObject before = GameHost.Run(() => Obj("player"));
            GameHost.Press(Keys.Tab);
            GameHost.Frames(3);
            var after = GameHost.Run(() => new { Player = Game.Instance.GetPlayerActor(), Named = Obj("player"), before.IsRegistered });
            GameHost.Run(() => after.Player.Rotation = 30);
            GameHost.Frames(1);
            float camera = GameHost.Run(() => Obj("Camera").Rotation);
            GameHost.UnloadAll();
            Xunit.Assert.NotSame(before, after.Player);
            Xunit.Assert.Same(after.Named, after.Player);
            Xunit.Assert.Equal(new Microsoft.Xna.Framework.Vector2(2, 4), after.Player.Size);
            Xunit.Assert.False(after.IsRegistered);
            Xunit.Assert.Equal(30, camera);
        }
    }
}
