using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace PlatformerStarter
{
    /// <summary>
    /// Adds a value to this actor's Inventory item (MUST BE REGISTERED THROUGH INVENTORY MANAGER).  This object acts as a 'trigger', the ResolveCollision method can be ovverridden
    /// to perform as any kind of Trigger desired (health pack, instant death, event trigger, etc. as desired).
    /// </summary>
    [TorqueXmlSchemaType]
    public class Pickup_Player : Trigger_EventComponent, ITickObject
    {
        /// <summary>
        /// Player Properties enum used in PlayerInventoryModifier class
        /// </summary>
        public class PlayerInventoryModifier
        {
            public enum _playerPickupProperties
            {
                /// <summary>
                /// Health starts at 1, so an unset item keeps the value 0, which matches no case in
                /// Update_PlayerInventory and changes nothing.
                /// </summary>
                Health = 1,
                Armor,
                Lives
            }
            protected _playerPickupProperties _invItemName;
            protected float _invItemModifier;
            protected string _pickupSound;

            /// <summary>
            /// The Inventory Item to modify
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "")]
            public _playerPickupProperties InventoryItem
            {
                get { return _invItemName; }
                set { _invItemName = value; }
            }
            /// <summary>
            /// The amount by which to increment/decrement the value by
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "0")]
            public float Modifier
            {
                get { return _invItemModifier; }
                set { _invItemModifier = value; }
            }
            /// <summary>
            /// Sound file to be played on pickup
            /// </summary>
            public string PickupSound
            {
                get { return _pickupSound; }
                set
                {
                    // A null sound is stored as an empty string, which Inventory_Manager treats as
                    // "no sound".
                    if (value == null) value = "";
                    _pickupSound = value;
                }
            }
        }

        private static Pickup_Player _instance;
        protected float _invItemModifier;
        protected bool updatenow = false;
        protected List<PlayerInventoryModifier> _PlayerInventory = new List<PlayerInventoryModifier>();
        protected float _gravity;
        protected bool _falling = true;
        protected T2DSceneObject _pickup;

        /// <summary>
        /// Creates a singleton for this object
        /// </summary>
        public static Pickup_Player Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Pickup_Player();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gravity to be applied to the pickup, assigned in Schema
        /// </summary>
        public float Gravity
        {
            get { return _gravity; }
            set { _gravity = value; }
        }

        /// <summary>
        /// Inventory items list for modification for the owning object
        /// </summary>
        public List<PlayerInventoryModifier> PlayerInventory
        {
            get { return _PlayerInventory; }
            set { _PlayerInventory = value; }
        }

        /// <summary>
        /// Inheritted from ITickObject
        /// </summary>
        /// <param name="k"></param>
        public void InterpolateTick(float k)
        {

        }

        /// <summary>
        /// Inheritted from ITickObject.
        /// </summary>
        /// <param name="move"></param>
        /// <param name="elapsed"></param>
        public void ProcessTick(Move move, float elapsed)
        {
            // While falling, Gravity is added to the vertical velocity on every tick; 0 turns this
            // off. Falling ends at the first platform contact.
            if (_gravity != 0)
            {
                if (_falling)
                {
                    _pickup.Physics.VelocityY += _gravity;
                }
            }
        }

        /// <summary>
        /// Changes object properties before continuing on with code
        /// </summary>
        /// <param name="ourObject"></param>
        /// <param name="theirObject"></param>
        public virtual void ResolveCollision(T2DSceneObject ourObject, T2DSceneObject theirObject)
        {
            // There is no player filter here, so any contact reaches this point.
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType) && _pickup.Physics != null)
            {
                if (_falling)
                {
                    ourObject.Physics.Velocity = Vector2.Zero;
                    _falling = false;
                }
            }

            // A platform only stops the fall; it never collects the pickup.
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                return;
            }

            // Unless SelectedOnly is set, any other contact consumes the pickup.
            if (_triggerType == TriggerType.SelectedOnly)
            {
                if (!theirObject.TestObjectType(_triggerWith)) return;
            }

            // The changes always apply to the current player actor, whoever touched the pickup.
            Inventory_Manager.Instance.Update_PlayerInventory(_PlayerInventory);
            ourObject.Visible = false;
            ourObject.CollisionsEnabled = false;

            if (ourObject.IsRegistered == true)
            {
                TorqueObjectDatabase.Instance.Unregister(ourObject);
            }

            ourObject = null;
        }

        /// <summary>
        /// Copy properties from this object onto 'obj'.
        /// </summary>
        /// <param name="obj">The object to copy properties to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Pickup_Player inv = obj as Pickup_Player;

            // The modifier list is assigned by reference and is shared with the prototype.
            inv.PlayerInventory = this.PlayerInventory;

            inv.Gravity = this.Gravity;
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

            _pickup = owner as T2DSceneObject;
            ProcessList.Instance.AddTickCallback(this.Owner, this);

            // Adds platforms to what the pickup collides with so it can land on them, and marks it
            // collectible so projectiles pass through it.
            _pickup.Collision.CollidesWith = _pickup.Collision.CollidesWith + PlatformerData.PlatformObjectType;
            _pickup.SetObjectType(PlatformerData.CollectibleObjectType, true);

            return true;
        }

        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            base._onEnter(ourObject, theirObject, info);

            ResolveCollision(ourObject, theirObject);
        }
    }
}
