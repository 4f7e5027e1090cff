/*
 * Spawn point tests load a level, step frames through GameHost, and read state inside
 * GameHost.Run. Each test unloads the level before asserting, so a failed assertion leaves no
 * level loaded. Every test finds its spawns with the shared _spawned helper, so it sees exactly
 * the objects typed as spawned that are still registered at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Xunit;

namespace PlatformerStarter.Tests
{
    public class EnemySpawnTests
    {
        /// <summary>
        /// Only registered objects are counted, so a spawn that has been removed does not count
        /// even if the folder still yields it. The cast throws if a spawned-type object is not a
        /// T2DSceneObject.
        /// </summary>
        private static List<T2DSceneObject> _spawned()
        {
            List<T2DSceneObject> list = new List<T2DSceneObject>();
            foreach (TorqueObject obj in TorqueObjectDatabase.Instance.CurrentFolder)
            {
                if (obj.IsRegistered && obj.TestObjectType(PlatformerData.SpawnedObjectType))
                {
                    list.Add((T2DSceneObject)obj);
                }
            }
            return list;
        }

        /// <summary>JOBS 26: a spawn point near the player spawns its template there; one far away does not.</summary>
        [Fact]
        public void SpawnPointNearThePlayerSpawnsItsTemplate()
        {
            GameHost.LoadLevel("en_spawn");
            GameHost.Frames(5);
            // The whole list is compared, so this proves there is exactly one spawn, at (10, 0); a
            // spawn from the far point would make the list longer.
            List<Vector2> at = GameHost.Run(() => _spawned().ConvertAll(o => o.Position));
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new List<Vector2> { new Vector2(10, 0) }, at);
        }

        /// <summary>Spawns are spaced by SpawnTimeout and stop at SpawnLimit.</summary>
        [Fact]
        public void SpawnPointKeepsItsTimeoutAndLimit()
        {
            GameHost.LoadLevel("en_spawn");
            GameHost.Frames(20);
            // The counts are sampled after 20, 45 and 165 frames. One spawn, then a second, shows
            // the spacing; the third count, taken after a long wait, is still 3, which shows the
            // limit holds.
            int first = GameHost.Run(() => _spawned().Count);
            GameHost.Frames(25);
            int second = GameHost.Run(() => _spawned().Count);
            GameHost.Frames(120);
            int last = GameHost.Run(() => _spawned().Count);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new[] { 1, 2, 3 }, new[] { first, second, last });
        }
    
        /// <summary>
        /// JOBS 26: an AI spawn point spawns flyers that take its path node and world limits;
        /// each turns back at the right limit.
        /// </summary>
        [Fact]
        public void AISpawnPointHandsItsLimitsAndPathNodeToItsFlyers()
        {
            GameHost.LoadLevel("en_spawnai");
            // Each bat's furthest right X is kept under its own object key. A bat spawned partway
            // through enters the table on the frame it is first seen, starting from
            // float.MinValue.
            Dictionary<T2DSceneObject, float> maxX = new Dictionary<T2DSceneObject, float>();
            for (int i = 0; i < 120; i++)
            {
                GameHost.Frames(1);
                foreach (T2DSceneObject bat in GameHost.Run(() => _spawned()))
                {
                    maxX[bat] = Math.Max(maxX.ContainsKey(bat) ? maxX[bat] : float.MinValue, bat.Position.X);
                }
            }
            T2DSceneObject node = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("node"));
            // Each bat becomes one string: whether it took the node, its peak X rounded to 2
            // places, and whether it is now back left of 10. Both expected strings are the same,
            // so the order of the keys does not matter, but the count must be exactly two.
            List<string> bats = GameHost.Run(() => new List<T2DSceneObject>(maxX.Keys).ConvertAll(b =>
                (b.Components.FindComponent<Actor_AIFly>().PathNodeObject == node) + " " + Math.Round(maxX[b], 2) + " " + (b.Position.X < 10)));
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new List<string> { "True 14 True", "True 14 True" }, bats);
        }

        /// <summary>
        /// JOBS 26: two spawns of one template each keep their own inventory, and each answers
        /// the template's effect and swap events itself.
        /// </summary>
        [Fact]
        public void SpawnsOfOneTemplateKeepTheirOwnInventoryEffectsAndSwaps()
        {
            GameHost.LoadLevel("en_clones");
            GameHost.Frames(10);
            List<T2DSceneObject> imps = GameHost.Run(() => _spawned());
            List<float> gold = GameHost.Run(() =>
            {
                // A modifier of 2 gold is applied to the first spawn only. Reading slot 0 of both
                // inventories, expected as [2, 0], shows that the second spawn holds its own
                // inventory.
                Pickup_Inventory.InventoryModifier mod = new Pickup_Inventory.InventoryModifier();
                mod.Object = imps[0];
                mod.InventoryItem = "gold";
                mod.Modifier = 2;
                Inventory_Manager.Instance.Update_Inventory(new List<Pickup_Inventory.InventoryModifier> { mod });
                return imps.ConvertAll(i => i.Components.FindComponent<Inventory_Manager>().Inventory[0].CurrentValue);
            });
            EventTests.Post("ev_puff");
            GameHost.Frames(2);
            // Counts the particle effects mounted to each spawn; one each means each spawn
            // answered the event for itself.
            List<int> effects = GameHost.Run(() => imps.ConvertAll(i => TorqueObjectDatabase.Instance.CurrentFolder.OfType<T2DParticleEffect>().Count(e => e.MountedTo == i)));
            EventTests.Post("ev_grow");
            GameHost.Frames(3);
            // After the swap event, neither original is registered and two registered 2 by 8
            // objects exist, so each spawn was replaced on its own.
            int[] after = GameHost.Run(() => new[] { imps.Count(i => i.IsRegistered),
                TorqueObjectDatabase.Instance.CurrentFolder.OfType<T2DSceneObject>().Count(o => o.IsRegistered && o.Size == new Vector2(2, 8)) });
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new List<float> { 2, 0 }, gold);
            Xunit.Assert.Equal(new List<int> { 1, 1 }, effects);
            Xunit.Assert.Equal(new[] { 0, 2 }, after);
        }
    
        /// <summary>
        /// JOBS 26: when the player respawns at the checkpoint, a spawned enemy still alive is
        /// spawned afresh, while one that was killed stays dead.
        /// </summary>
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 0)]
        public void CheckpointRespawnBringsBackOnlyLivingSpawnedEnemies(bool killed, int expected)
        {
            GameHost.LoadLevel("en_checkpoint");
            GameHost.Frames(5);
            T2DSceneObject grunt = GameHost.Run(() => _spawned()[0]);
            // With killed true, the grunt dies before the player does. The expected count is 0
            // because it stays dead; otherwise it is 1, a fresh spawn.
            if (killed)
            {
                GameHost.Run(() => grunt.Components.FindComponent<ActorComponent>().Kill());
                GameHost.Frames(5);
            }
            GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("player").Components.FindComponent<ActorComponent>().Kill());
            GameHost.Frames(60);
            List<T2DSceneObject> after = GameHost.Run(() => _spawned());
            bool alive = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("player").Components.FindComponent<ActorComponent>().Alive);
            GameHost.UnloadAll();
            Xunit.Assert.True(alive);
            Xunit.Assert.Equal(expected, after.Count);
            // A living grunt must come back as a new object, not the same one kept in place.
            Xunit.Assert.DoesNotContain(grunt, after);
        }
    }
}
