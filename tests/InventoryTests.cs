using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 18-20 on tests/levels/ev_inventory.txscene: the player stands on a coin and a heart.</summary>
    public class InventoryTests
    {
        private static T2DSceneObject Player()
        {
            return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("player");
        }

        private static float Slot(string item)
        {
            foreach (Inventory_Manager.InventorySlot slot in Player().Components.FindComponent<Inventory_Manager>().Inventory)
            {
                if (slot.ItemName == item)
                {
                    return slot.CurrentValue;
                }
            }
            return float.NaN;
        }

        /// <summary>JOBS 18: a slot pushed past a limit is pinned there by the manager's tick, which posts the limit's event.</summary>
        [Theory]
        [InlineData("ev_addgem", "ev_gems_max")]
        [InlineData("ev_takegem", "ev_gems_min")]
        public void ManagerPinsSlotAtItsLimitAndPostsTheEvent(string change, string limitEvent)
        {
            int[] heard = EventTests.Listen(limitEvent);
            GameHost.LoadLevel("ev_inventory");
            GameHost.Frames(2);
            EventTests.Post(change);
            GameHost.Frames(15);
            float gems = GameHost.Run(() => Slot("gems"));
            GameHost.UnloadAll();
            Xunit.Assert.Equal(1, gems);
            Xunit.Assert.Equal(1, heard[0]);
        }

        /// <summary>A change through the manager is clamped to the slot's range and posts the limit's event.</summary>
        [Theory]
        [InlineData(10, 3, "ev_fullcoins")]
        [InlineData(-10, 0, "ev_nocoins")]
        public void UpdateInventoryClampsToLimits(float modifier, float expected, string limitEvent)
        {
            GameHost.LoadLevel("ev_inventory");
            GameHost.Frames(3);
            int[] heard = EventTests.Listen(limitEvent);
            float coins = GameHost.Run(() =>
            {
                Pickup_Inventory.InventoryModifier mod = new Pickup_Inventory.InventoryModifier();
                mod.Object = Player();
                mod.InventoryItem = "coins";
                mod.Modifier = modifier;
                mod.PickupSound = "";
                Inventory_Manager.Instance.Update_Inventory(new List<Pickup_Inventory.InventoryModifier> { mod });
                return Slot("coins");
            });
            GameHost.Frames(2);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(expected, coins);
            Xunit.Assert.Equal(1, heard[0]);
        }

        /// <summary>A change aimed at the player while no player actor is registered changes nothing.</summary>
        [Fact]
        public void UpdateInventoryWithNoPlayerActorChangesNothing()
        {
            GameHost.LoadLevel("ev_inventory");
            GameHost.Frames(3);
            float coins = GameHost.Run(() =>
            {
                T2DSceneObject player = Player();
                TorqueObjectDatabase.Instance.Unregister(player);
                Pickup_Inventory.InventoryModifier mod = new Pickup_Inventory.InventoryModifier();
                mod.Object = player;
                mod.InventoryItem = "coins";
                mod.Modifier = 1;
                Inventory_Manager.Instance.Update_Inventory(new List<Pickup_Inventory.InventoryModifier> { mod });
                return player.Components.FindComponent<Inventory_Manager>().Inventory[0].CurrentValue;
            });
            GameHost.UnloadAll();
            Xunit.Assert.Equal(1, coins);
        }

        /// <summary>JOBS 19: the player touching an inventory pickup collects it into its slot.</summary>
        [Fact]
        public void InventoryPickupIsCollected()
        {
            GameHost.LoadLevel("ev_inventory");
            GameHost.Frames(3);
            float coins = GameHost.Run(() => Slot("coins"));
            bool gone = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("coin") == null);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(1, coins);
            Xunit.Assert.True(gone);
        }

        /// <summary>JOBS 19, 20: a pickup with gravity falls onto the ground and rests there, not taken by the
        /// ground, also when it is not for the player only.</summary>
        [Theory]
        [InlineData("fallingCoin")]
        [InlineData("freeCoin")]
        [InlineData("fallingHeart")]
        public void FallingPickupRestsOnTheGround(string name)
        {
            GameHost.LoadLevel("ev_inventory");
            GameHost.Frames(60);
            T2DSceneObject coin = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(name));
            float y = GameHost.Run(() => coin == null ? float.NaN : coin.Position.Y);
            GameHost.UnloadAll();
            Xunit.Assert.NotNull(coin);
            Xunit.Assert.InRange(y, 7f, 9f);
        }

        /// <summary>JOBS 20: the player touching a player pickup gains its life and takes its damage.</summary>
        [Fact]
        public void PlayerPickupIsCollected()
        {
            GameHost.LoadLevel("ev_inventory");
            GameHost.Frames(3);
            int lives = GameHost.Run(() => Player().Components.FindComponent<Actor_PlayerComponent>().Lives);
            float health = GameHost.Run(() => Player().Components.FindComponent<Actor_PlayerComponent>().Health);
            bool gone = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject("heart") == null);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(4, lives);
            Xunit.Assert.Equal(70, health);
            Xunit.Assert.True(gone);
        }
    }
}
