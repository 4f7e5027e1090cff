using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.MathUtil;
using System;
using System.Collections.Generic;

namespace PlatformerStarter
{
    /// <summary>
    /// Singleton to manage collectible inventory
    /// </summary>
    [TorqueXmlSchemaType]
    public class Inventory_Manager : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Inventory slot Class
        /// </summary>
        public class InventorySlot
        {
            protected T2DSceneObject _Object;
            protected string _invItemName;
            protected float _invItemCurrentValue;
            protected float _invItemInitialValue;
            protected float _invItemMinValue;
            protected float _invItemMaxValue;
            protected string _onItemMinReached;
            protected string _onItemMaxReached;

            /// <summary>
            /// Object Package
            /// </summary>
            public T2DSceneObject Object
            {
                get { return _Object; }
                set { _Object = value; }
            }

            /// <summary>
            /// Name of this Inventory Item
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "")]
            public string ItemName
            {
                get { return _invItemName; }
                set { _invItemName = value; }
            }
            /// <summary>
            /// Starting Count Value of this Inventory Item
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "0")]
            public float InitialValue
            {
                get { return _invItemInitialValue; }
                // Setting InitialValue also resets CurrentValue, so a slot loaded from the schema
                // starts at its initial value.
                set { _invItemInitialValue = _invItemCurrentValue = value; }
            }
            /// <summary>
            /// Lowest possible value for this Inventory Item
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "0")]
            public float MinimumValue
            {
                get { return _invItemMinValue; }
                set { _invItemMinValue = value; }
            }
            /// <summary>
            /// Maximum possible value for this Inventory Item
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "0")]
            public float MaximumValue
            {
                get { return _invItemMaxValue; }
                set { _invItemMaxValue = value; }
            }
            /// <summary>
            /// Event to be fired when Minimum was reached
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "")]
            public string OnMinimumReached
            {
                get { return _onItemMinReached; }
                set { _onItemMinReached = value; }
            }
            /// <summary>
            /// Event to be fired when Maximum was reached
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "")]
            public string OnMaximumReached
            {
                get { return _onItemMaxReached; }
                set { _onItemMaxReached = value; }
            }
            /// <summary>
            /// Current value of this Inventory Item
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public float CurrentValue
            {
                get { return _invItemCurrentValue; }
                set { _invItemCurrentValue = value; }
            }
        }

        private static Inventory_Manager _instance;
        protected List<InventorySlot> _Inventory = new List<InventorySlot>();
        protected float _elapsed;

        /// <summary>
        /// Creates singleton of this object if it doesn't exist, or returns the existing singleton
        /// </summary>
        public static Inventory_Manager Instance
        {
            get
            {
                // Lazily created and not attached to any owner. The Update_ methods below use this
                // instance and look up the real inventory on the target actor.
                if (_instance == null)
                {
                    _instance = new Inventory_Manager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Constructor (can be used to add/initialize a Component that is added as default in Player Actors, like Health)
        /// </summary>
        public Inventory_Manager()
        {

        }

        /// <summary>
        /// Inventory Object List
        /// </summary>
        public List<InventorySlot> Inventory
        {
            get { return _Inventory; }
            set { _Inventory = value; }
        }

        /// <summary>
        /// Inheritted from ITickObject
        /// </summary>
        /// <param name="k"></param>
        public void InterpolateTick(float k)
        {

        }

        /// <summary>
        /// Inheritted from ITickObject. Rechecks the limits of the player's inventory when requested.
        /// </summary>
        /// <param name="move"></param>
        /// <param name="elapsed"></param>
        public void ProcessTick(Move move, float elapsed)
        {
            _elapsed += elapsed;

            // The recheck runs only when RecheckInventories is raised, and only once more than 0.1
            // s of tick time has built up. With 0.032 s ticks it can run from the fourth tick on.
            // The flag is cleared so that one request gives one pass.
            if (_elapsed > 0.1 && Game.Instance.RecheckInventories)
            {
                Game.Instance.RecheckInventories = false;
                _elapsed = 0;

                T2DSceneObject player = Game.Instance.GetPlayerActor(false);

                if (player != null)
                {
                    // Every ticking manager checks the player's inventory here, not its own
                    // Inventory list.
                    Inventory_Manager playerInv = Game.Instance.GetPlayerInventory(false);
                    if (playerInv != null)
                    {
                        foreach (InventorySlot slot in playerInv.Inventory)
                        {
                            // A value at or past the maximum is pinned there and fires
                            // OnMaximumReached. The minimum is tested only when the maximum is not
                            // reached, so with min and max both 0 only the maximum event fires.
                            if (slot.CurrentValue >= slot.MaximumValue)
                            {
                                slot.CurrentValue = slot.MaximumValue;
                                Game.Instance.EventManager.PostEvent(slot.OnMaximumReached);
                            }
                            else if (slot.CurrentValue <= slot.MinimumValue)
                            {
                                slot.CurrentValue = slot.MinimumValue;
                                Game.Instance.EventManager.PostEvent(slot.OnMinimumReached);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cycles through and updates values in the Inventory
        /// </summary>
        /// <param name="invMod"></param>
        public void Update_Inventory(List<Pickup_Inventory.InventoryModifier> invMod)
        {
            bool foundNothing;

            foreach (Pickup_Inventory.InventoryModifier mod in invMod)
            {
                // Reset for each modifier so a failure on one does not skip the ones after it.
                foundNothing = false;

                T2DSceneObject actor = mod.Object;
                if (actor == null)
                {
                    DevConsole.Warning("No actor specified, cannot alter a nonexistant actor's inventory");
                    foundNothing = true;
                }

                // A modifier aimed at any object with a player component is redirected to the
                // current player actor; with no player actor registered, nothing changes.
                if (!foundNothing && actor.Components.FindComponent<Actor_PlayerComponent>() != null)
                {
                    actor = Game.Instance.GetPlayerActor(false);
                    foundNothing = actor == null;
                }

                Inventory_Manager invManager = new Inventory_Manager();

                if (!foundNothing)
                {
                    invManager = actor.Components.FindComponent<Inventory_Manager>();

                    if (invManager == null)
                    {
                        DevConsole.Warning("No Inventory_Manager component found on actor '" + actor.Name + "'.");
                        foundNothing = true;
                    }
                }

                if (!foundNothing)
                {
                    bool foundItem = false;

                    foreach (InventorySlot item in invManager.Inventory)
                    {
                        // Only the first slot with a matching name is changed; later slots with
                        // the same name are left alone.
                        if (!foundItem && item.ItemName == mod.InventoryItem)
                        {
                            foundItem = true;

                            // Modifier may be negative. The sound plays for any matching slot,
                            // even when the clamp leaves the value unchanged.
                            item.CurrentValue += mod.Modifier;

                            if (mod.PickupSound != "")
                            {
                                SoundManager.Instance.PlaySound("General", mod.PickupSound);
                            }

                            // Clamped to the minimum first and the maximum second, so if min
                            // exceeds max the maximum wins. With min 0, max 5 and a value of 3, a
                            // +4 modifier gives 7, which is clamped to 5 and fires
                            // OnMaximumReached.
                            if (item.CurrentValue <= item.MinimumValue)
                            {
                                item.CurrentValue = item.MinimumValue;
                            }

                            if (item.CurrentValue >= item.MaximumValue)
                            {
                                item.CurrentValue = item.MaximumValue;
                            }

                            // Events fire whenever the value sits at a limit after the change, so
                            // a further pickup into a full slot fires again. Event names must not
                            // be null; empty names are skipped.
                            if (item.CurrentValue <= item.MinimumValue && item.OnMinimumReached.Length > 0)
                            {
                                Game.Instance.EventManager.PostEvent(item.OnMinimumReached);
                            }
                            if (item.CurrentValue >= item.MaximumValue && item.OnMaximumReached.Length > 0)
                            {
                                Game.Instance.EventManager.PostEvent(item.OnMaximumReached);
                            }
                        }
                    }
                }
            }
        }

        public void Update_PlayerInventory(List<Pickup_Player.PlayerInventoryModifier> playerInvMod)
        {
            // Changes always go to the current player actor, whoever touched the pickup; with no
            // player actor, nothing happens.
            T2DSceneObject player = Game.Instance.GetPlayerActor(false);
            if (player == null) return;

            foreach (Pickup_Player.PlayerInventoryModifier mod in playerInvMod)
            {
                if (mod.PickupSound != "")
                {
                    SoundManager.Instance.PlaySound("General", mod.PickupSound);
                }

                switch (mod.InventoryItem)
                {
                    case Pickup_Player.PlayerInventoryModifier._playerPickupProperties.Health:
                        {
                            // Negative modifiers go to TakeDamage and zero or positive ones go to
                            // HealDamage.
                            if (mod.Modifier < 0) player.Components.FindComponent<ActorComponent>().TakeDamage(-mod.Modifier, null);
                            else player.Components.FindComponent<ActorComponent>().HealDamage(mod.Modifier, null);
                            break;
                        }
                    case Pickup_Player.PlayerInventoryModifier._playerPickupProperties.Armor:
                        {
                            // Armor is not clamped here.
                            player.Components.FindComponent<Actor_PlayerComponent>().Armor += mod.Modifier;
                            break;
                        }
                    case Pickup_Player.PlayerInventoryModifier._playerPickupProperties.Lives:
                        {
                            // Convert.ToInt16 rounds to the nearest integer, ties to even: 1.5
                            // gives 2 and 2.5 gives 2. Values outside the Int16 range throw
                            // OverflowException.
                            player.Components.FindComponent<Actor_PlayerComponent>().Lives += Convert.ToInt16(mod.Modifier);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Copy properties from this object onto 'obj'.
        /// </summary>
        /// <param name="obj">The object to copy properties to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Inventory_Manager invManager = obj as Inventory_Manager;

            // Each slot is copied, so every copy made from one template has slots and current
            // values of its own.
            invManager.Inventory = new List<InventorySlot>();
            foreach (InventorySlot slot in this.Inventory)
            {
                InventorySlot copy = new InventorySlot();
                copy.Object = slot.Object;
                copy.ItemName = slot.ItemName;
                copy.InitialValue = slot.InitialValue;
                copy.MinimumValue = slot.MinimumValue;
                copy.MaximumValue = slot.MaximumValue;
                copy.OnMinimumReached = slot.OnMinimumReached;
                copy.OnMaximumReached = slot.OnMaximumReached;
                copy.CurrentValue = slot.CurrentValue;
                invManager.Inventory.Add(copy);
            }
        }

        /// <summary>
        /// Called when the object is added to a scene.
        /// </summary>
        /// <remarks>Do not override this method. If you would like to initialize your component when it is owned by a <see cref="TorqueObject" /> register for the 
        /// <see cref="TorqueObject.OnRegistered" /> event and handle it accordingly.</remarks>
        /// <param name="owner"></param>
        /// <returns>Returns true if successful; otherwise, false.</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            _elapsed = 0;

            // The tick callback is what drives the limit recheck in ProcessTick.
            ProcessList.Instance.AddTickCallback(this.Owner, this);

            return true;
        }
    }
}
