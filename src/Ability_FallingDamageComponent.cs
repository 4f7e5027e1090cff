/*
 * Carries falling-damage settings for an actor. The two values are set on the component and copied
 * to clones by CopyTo. When the component registers, it pushes them onto the owner's
 * Actor_WorldComponent and switches that component's AbilityFallingDamage flag on.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    class Ability_FallingDamageComponent : TorqueComponent
    {
        protected float _fallDamageDistance;
        protected float _fallDamage;

        public float FallDamageDistance
        {
            get { return _fallDamageDistance; }
            set { _fallDamageDistance = value; }
        }

        public float FallDamage
        {
            get { return _fallDamage; }
            set { _fallDamage = value; }
        }


        /// <summary>
        /// Copies the Ability_FallingDamageComponent to an object.
        /// </summary>
        /// <param name="obj">The object to be copied to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Ability_FallingDamageComponent abilityFall = obj as Ability_FallingDamageComponent;

            // Copy
            abilityFall.FallDamage = this.FallDamage;
            abilityFall.FallDamageDistance = this.FallDamageDistance;
        }

        // Social link ups
        protected override bool _OnRegister(TorqueObject owner)
        {
            // If base registration fails, nothing is handed to the actor.
            if (!base._OnRegister(owner))
            {
                return false;
            }

            // The owner must already hold an Actor_WorldComponent. The floats are copied once
            // here, so later changes to this component's properties do not reach the actor.
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityFallingDamage = true;
            owner.Components.FindComponent<Actor_WorldComponent>().FallDamage = this.FallDamage;
            owner.Components.FindComponent<Actor_WorldComponent>().FallDamageDistance = this.FallDamageDistance;
            return true;
        }
    }
}
