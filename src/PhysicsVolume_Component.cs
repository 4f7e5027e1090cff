using System;
using System.Collections.Generic;
using GarageGames.Torque.T2D;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType()]
    public class PhysicsVolume_Component : GarageGames.Torque.PlatformerFramework.DirectionalTriggerComponent
    {
        protected Trigger_EventComponent.TriggerType _triggerType;
        public Trigger_EventComponent.TriggerType Type
        {
            get { return _triggerType; }
            set { _triggerType = value; }
        }

        protected GarageGames.Torque.Core.TorqueObjectType _triggerWith;
        public GarageGames.Torque.Core.TorqueObjectType TriggerWith
        {
            get { return _triggerWith; }
            set { _triggerWith = value; }
        }

        protected Vector2 _direction;
        [TorqueXmlSchemaType(DefaultValue = "0 -1")]
        public Vector2 ForceDirection
        {
            get { return _direction; }
            set { _direction = value; }
        }

        protected float _rampUpForce;
        [TorqueXmlSchemaType(DefaultValue = "10")]
        public float ForceIncrement
        {
            get { return _rampUpForce; }
            set { _rampUpForce = value; }
        }

        public override void CopyTo(GarageGames.Torque.Core.TorqueComponent obj)
        {
            base.CopyTo(obj);

            PhysicsVolume_Component volume = obj as PhysicsVolume_Component;
            volume.Type = this.Type;
            volume.TriggerWith = this.TriggerWith;
            volume.ForceIncrement = this.ForceIncrement;
            volume.ForceDirection = this.ForceDirection;
        }

        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            // first we should make sure that wer are actually colliding with what we
            // should
            if (theirObject.TestObjectType(ourObject.Collision.CollidesWith) == false)
                return;

            base._onEnter(ourObject, theirObject, info);

            if (theirObject.Physics != null)
            {
                // Adds a single impulse on each enter call rather than setting a speed; the
                // default "0 -1" direction with a force of 10 adds (0, -10).
                theirObject.Physics.Velocity += _direction * _rampUpForce;
            }
        }

        protected override bool _OnRegister(GarageGames.Torque.Core.TorqueObject owner)
        {
            SceneObject = owner as T2DSceneObject;

            // first we should make sure that we have a collision
            if (SceneObject.Collision == null)
            {
                DevConsole.Error("TriggerComponent requires a T2DCollisionComponent. Please add these components to your trigger.\n\n" +
                                 "Trigger position: " + SceneObject.Position.ToString());
                return false;
            }

            //T2D doesn't know where to trigger off of with a collision component that has no images, so we put a simple poly that's
            //the scene object's transformed size
            if (SceneObject.Collision.Images.Count == 0)
                SceneObject.Collision.InstallImage(new T2DPolyImage());

            SceneObject.Collision.OnCollision = OnCollision;

            // This makes sure not to do collision responses
            SceneObject.Collision.SolveOverlap = false;

            SceneObject.CollisionsEnabled = true;

            // the last thing we need to do is set the type that the trigger has.  This depends
            // on the enum we choose to use.
            switch (_triggerType)
            {
                // the player enum
                case (Trigger_EventComponent.TriggerType.Player):
                    SceneObject.SetObjectType(PlatformerData.PlayerTriggerObjectType, true);
                    break;

                // the enemy
                case (Trigger_EventComponent.TriggerType.Enemy):
                    SceneObject.SetObjectType(PlatformerData.EnemyTriggerObjectType, true);
                    break;

                // anybody that can be a trigger this is most often used for teleportation addons
                case (Trigger_EventComponent.TriggerType.AllActors):
                    SceneObject.SetObjectType(PlatformerData.ActorTriggerObjectType, true);
                    break;

                // although I am not sure why you wouldn't want to use base collision components
                // to do this, it could be used if enter/exit events are required so I added it in
                case (Trigger_EventComponent.TriggerType.SelectedOnly):
                    SceneObject.SetObjectType(PlatformerData.ActorTriggerObjectType, true);
                    // Adds to the mask instead of replacing it, so earlier types still collide.
                    SceneObject.Collision.CollidesWith += _triggerWith;
                    break;
            }

            return true;
        }
    }
}
