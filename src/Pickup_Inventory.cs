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
    public class Pickup_Inventory : Trigger_EventComponent, ITickObject
    {
        /// <summary>
        /// Inventory modifier pair class used for increments/decrements on object Inventory.
        /// </summary>
        public class InventoryModifier
        {
            protected string _invItemName;
            protected float _invItemModifier;
            protected T2DSceneObject _Object;
            protected string _pickupSound;

            /// <summary>
            /// The object that needs to have its inventory altered
            /// </summary>
            public T2DSceneObject Object
            {
                get { return _Object; }
                set { _Object = value; }
            }
            /// <summary>
            /// The Inventory Item to modify
            /// </summary>
            [TorqueXmlSchemaType(DefaultValue = "")]
            public string InventoryItem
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

        private static Pickup_Inventory _instance;
        protected float _invItemModifier;
        protected bool updatenow = false;
        protected List<InventoryModifier> _InventoryMod = new List<InventoryModifier>();
        protected float _gravity;
        protected bool _falling = true;
        protected bool _playerOnly = true;
        protected T2DSceneObject _pickup;

        /// <summary>
        /// Creates a singleton for this object
        /// </summary>
        public static Pickup_Inventory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Pickup_Inventory();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Sets allowable collision range.  If false, will collide with non-player objects that are of type 'Test' from Trigger_EventComponent
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "true")]
        public bool PlayerOnly
        {
            get { return _playerOnly; }
            set { _playerOnly = value; }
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
        public List<InventoryModifier> InventoryMod
        {
            get { return _InventoryMod; }
            set { _InventoryMod = value; }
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
            // off. With 0.5, ten ticks add 5. Falling ends at the first platform contact and never
            // resumes.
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
            // On the first platform contact the velocity is zeroed once and the gravity feed in
            // ProcessTick stops.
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

            if (!theirObject.TestObjectType(PlatformerData.PlayerObjectType) && _playerOnly)
            {
                return;
            }

            // Without SelectedOnly, and with PlayerOnly off, any other contact that gets this far
            // consumes the pickup.
            if (_triggerType == TriggerType.SelectedOnly)
            {
                if (!theirObject.TestObjectType(_triggerWith)) return;
            }

            // Goes through the shared Inventory_Manager.Instance. Each modifier's own Object
            // decides whose inventory changes, not theirObject.
            Inventory_Manager.Instance.Update_Inventory(_InventoryMod);
            // Hidden and taken out of collisions before it is unregistered.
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

            Pickup_Inventory inv = obj as Pickup_Inventory;

            // The modifier list is assigned by reference and is shared with the prototype.
            inv.InventoryMod = this.InventoryMod;

            inv.Gravity = this.Gravity;

            inv.PlayerOnly = this.PlayerOnly;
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

            // Adds platforms to what the pickup collides with so it can land on them. The
            // collectible type is one that Actor_ProjectileComponent flies through.
            _pickup.Collision.CollidesWith = _pickup.Collision.CollidesWith + PlatformerData.PlatformObjectType;
            _pickup.SetObjectType(PlatformerData.CollectibleObjectType, true);

            return true;
        }

        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            base._onEnter(ourObject, theirObject, info);

            // The base trigger handling runs first, then the pickup resolves itself.
            ResolveCollision(ourObject, theirObject);
        }
    }
}
