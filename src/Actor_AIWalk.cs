/*
 * Runs a walking enemy's choice of controller state on each update. It turns the actor to face the
 * player, attacks when the player is within an enabled melee or shoot range, and otherwise goes
 * back to patrolling in its current direction or to idle. _OnRegister caches the owner and
 * controller and sets the first state. OnWorldLimit turns the actor away from the nearer X limit,
 * OnCollision with the player either turns or attacks, and FinishMeleeAttack restores patrol or
 * idle. Every handler reads the _owner and _aiController fields, so each one expects registration
 * to have set them first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil; // Vector2F
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework; // Vector2
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Materials;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType,
    TorqueXmlSchemaField(Name = "MaxVelocity", ExportField=true),
    TorqueXmlSchemaField(Name = "RunStepAnimations", ExportField=true),
    TorqueXmlSchemaField(Name = "MaxHealth", ExportField = true)]
    [TorqueXmlSchemaField(Name = "Armor", ExportField = true)]
    [TorqueXmlSchemaField(Name = "MaxVelocity", ExportField = true)]
    [TorqueXmlSchemaField(Name = "MaxMoveSpeed", ExportField = true)]

    ///
    /// This file contains the C# code for the Actor_AIWalk
    /// 
    /// WHAT'S NEW IN THIS FILE?
    ///		This is the main component class that defines how a AIWalking enemy will work. 
    ///		They will walk back and forth in which they will track perimeter using world limits.
    /// 
    ///			
    ///		This control class is similar to the player controlled control except it moves back and forth
    ///		and seeks out for the player to attack.
    /// 		
    ///		
    /// 
    /// Notes: Inherits from the Actor_AIComponent which inherits from ActorComponent
    ///        which does pretty much everything except basic walking movements.

    public class Actor_AIWalk : Actor_AIComponent
    {
        /// <summary>
        /// Idle replaces a patrol state with "idle" after each turn in _preUpdate,
        /// _switchDirection, FinishMeleeAttack and _OnRegister. Patrol keeps "patrolleft" or
        /// "patrolright". The values start at 1, so a value of 0 matches no case in the switches
        /// below, and the controller state is then left unchanged.
        /// </summary>
        public enum _aiStatesList
        {
            Idle = 1,			
            Patrol = 2,	
        }

        #region Fields

        /// <summary>
        /// This instance is replaced in _OnRegister by the component's Controller, cast to
        /// Actor_AIController. Until then it is a separate controller that no scene logic drives.
        /// </summary>
        private Actor_AIController _aiController = new Actor_AIController();

        protected Actor_AIComponent _enemy;

        /// <summary>
        /// Set in _OnRegister. It is read for X position, for FlipX, and for the Alive check that
        /// each handler makes before acting.
        /// </summary>
        protected T2DSceneObject _owner;
        protected T2DSceneObject _target;
        /// <summary>
        /// Backing field for InitialAIState. It is read again after every turn and attack, not only
        /// at registration.
        /// </summary>
        protected _aiStatesList _aiMyState;
        
        #endregion

        #region Properties
        [TorqueXmlSchemaType(DefaultValue = "Idle")]
        public _aiStatesList InitialAIState
        {
            get { return _aiMyState; }
            set { _aiMyState = value; }
        }

        #endregion

        #region Interface to ActorCollisionStrategy
        /// <summary>
        /// Base world-limit handling runs first. The actor then faces away from whichever X limit
        /// is closer and takes the matching patrol state. Unlike the other handlers, this one does
        /// not switch to "idle" for the Idle setting; _preUpdate does that on a later update once
        /// the player is out of range.
        /// </summary>
        public override void OnWorldLimit(T2DSceneObject ourObject, T2DSceneObject theirObject,
           T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            base.OnWorldLimit(ourObject,theirObject, info, ref resolve, ref physicsMaterial);
            // Both distances are measured on X. For example, with limits 0 and 100 and X = 95,
            // distanceToMin is 95 and distanceToMax is 5, so the actor turns left.
            double distanceToMin = Math.Abs(_owner.Position.X - _WorldLimitMinX);
            double distanceToMax = Math.Abs(_owner.Position.X - _WorldLimitMaxX);

            // A tie, such as X = 50 with limits 0 and 100, takes the else branch and turns right.
            if (distanceToMax < distanceToMin)
            {
                // Throughout this class, FlipX true goes with Left and false goes with Right.
                _owner.FlipX = true;
                CurrentDirection = _enumAIDirection.Left;
                _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolleft");
            }
            else
            {
                _owner.FlipX = false;
                CurrentDirection = _enumAIDirection.Right;
                _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolright");
            }
        }
        

        /// <summary>
        /// A collision with the player either turns the actor and returns early, which skips base
        /// handling, or attacks and then falls through to base.OnCollision. Collisions with
        /// anything else go straight to the base.
        /// </summary>
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info,
            ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            
            // Collisions are ignored when our object has no Actor_WorldComponent.
            if (ourObject.Components.FindComponent<Actor_WorldComponent>() == null)
                return;

            // A dead actor does nothing here, not even the base collision handling.
            if (!_owner.Components.FindComponent<Actor_AIComponent>().Alive)
                return;
            if (theirObject.TestObjectType(PlatformerData.PlayerObjectType))
            {
                // This reduces to _abilityMelee || _abilityShoot. For example, melee on and shoot
                // off gives (true && true) || false = true.
                if ((_abilityMelee && !_abilityShoot) || (_abilityShoot))
                {
                    // The actor turns when _getDirectionOfPlayer() is false while it faces left,
                    // or true while it faces right; only the remaining cases attack. The method
                    // can be called twice per collision.
                    if (!_getDirectionOfPlayer() && CurrentDirection == _enumAIDirection.Left)
                    {
                        _switchDirection();
                        return;
                    }
                    else if (_getDirectionOfPlayer() && CurrentDirection == _enumAIDirection.Right)
                    {
                        _switchDirection();
                        return;
                    }
                    else
                    {
                        // The overload with no argument is used here, whereas _preUpdate passes
                        // the measured distance.
                        _handleAttack();
                    }
                }
            }

            base.OnCollision(ourObject, theirObject, info, ref resolve, ref physicsMaterial);
        }

        /// <summary>
        /// This method is called when the enemy has stopped their melee attack action. This method figures out
        /// what action to take when they are done attacking.
        /// </summary>
        public override void FinishMeleeAttack()
        {
            // The base runs before the Alive check, so it still runs for a dead actor.
            base.FinishMeleeAttack();
            if (!_owner.Components.FindComponent<Actor_AIComponent>().Alive)
                return;

            // Resumes the configured behaviour. Patrol picks the side from CurrentDirection, which
            // an attack may have changed through _switchDirection.
            switch (InitialAIState)
            {
                case _aiStatesList.Idle:
                    _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "idle");
                break;

                case _aiStatesList.Patrol:
                _aiController.CurrentState = (_enumAIDirection.Left == CurrentDirection) ?
                    GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolleft") : GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolright");
                break;
            }

            
        }
        #endregion


        #region Interface to ActorComponent

        public override void CopyTo(TorqueComponent obj)
        {
           // Let the base class copy its fields
           base.CopyTo(obj);
           // Copy the fields we need
           Actor_AIWalk c = obj as Actor_AIWalk;
           // Only InitialAIState is copied here. Direction, abilities and ranges are left to
           // base.CopyTo.
           c.InitialAIState = InitialAIState;

        }

        #endregion

        /// <summary>
        /// Each update, attacks when the player is in an enabled range. Once the player is beyond
        /// the range of each attack the actor has, it resumes patrol or idle; an attack under way
        /// is left to finish.
        /// </summary>
        protected override void _preUpdate(float elapsed)
        {
            
            base._preUpdate(elapsed);

            if (!_owner.Components.FindComponent<Actor_AIComponent>().Alive)
                return;

            float DistanceToPlayer = _getDistanceToPlayer();
            // An attack counts only if its ability flag is set, its distance is non-zero and it is
            // not already running. Example: melee range 2, shoot range 0, player at 1.5 and not
            // melee attacking gives true on the melee side, so the actor turns or attacks.
            if ((( _abilityMelee && _aiMeleeDistance != 0 && !_meleeAttacking ) && DistanceToPlayer <= _aiMeleeDistance ) 
                || ((_abilityShoot && _aiShootDistance != 0 && !_shootAttacking ) && DistanceToPlayer <= _aiShootDistance ))
            {
                if (!_getDirectionOfPlayer() && CurrentDirection == _enumAIDirection.Left)
                {
                    _switchDirection();
                }
                else if (_getDirectionOfPlayer() && CurrentDirection == _enumAIDirection.Right)
                {
                    _switchDirection();
                }
                else
                {
                    _handleAttack(DistanceToPlayer);
                }
                // Returning here stops the patrol code below from overwriting the state set by the
                // turn or attack.
                return;
            }
            else if ((!_abilityMelee || _aiMeleeDistance < DistanceToPlayer) && (!_abilityShoot || _aiShootDistance <DistanceToPlayer))
            {


                // _lastMoveRight is kept in step with the direction even when the Idle setting
                // then overrides the state.
                if (CurrentDirection == _enumAIDirection.Left)
                {
                    _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolleft");
                    _lastMoveRight = false;
                }
                else if (CurrentDirection == _enumAIDirection.Right)
                {
                    _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolright");
                    _lastMoveRight = true;
                }

                // For Idle, "idle" replaces the patrol state chosen just above. Facing and
                // _lastMoveRight stay as they are.
                if (InitialAIState == _aiStatesList.Idle)
                {
                    _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "idle");
                }
            }
        }
        /// <summary>
        /// Reverses facing, direction and _lastMoveRight together and sets the matching patrol
        /// state, then falls back to "idle" for the Idle setting. A direction other than Left or
        /// Right changes nothing except that fallback.
        /// </summary>
        protected virtual void _switchDirection()
        {
            if (CurrentDirection == _enumAIDirection.Left)
            {
                _owner.FlipX = false;
                _lastMoveRight = true;
                CurrentDirection = _enumAIDirection.Right;
                _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolright");
            }
            else if (CurrentDirection == _enumAIDirection.Right)
            {
                _owner.FlipX = true;
                _lastMoveRight = false;
                CurrentDirection = _enumAIDirection.Left;
                _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolleft");
            }

            if (InitialAIState == _aiStatesList.Idle)
            {
                _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "idle");
            }
        }
        #region TorqueObject

        protected override bool _OnRegister(TorqueObject owner)
        {
            // If base registration fails, nothing is cached and registration fails.
            if (!base._OnRegister(owner)) return false;

            _owner = owner as T2DSceneObject;
            _aiController = Controller as Actor_AIController;
            
            // The starting direction comes from InitialDirection; later turns change only
            // CurrentDirection.
            CurrentDirection = InitialDirection;
            switch (InitialAIState)
            {
                case _aiStatesList.Idle:

                    // In the Idle case the patrol state is set and then overwritten by "idle" at
                    // the end of this case. Only the left-facing flip remains in effect. The
                    // Patrol case does not set FlipX here.
                    if (CurrentDirection == _enumAIDirection.Left)
                    {
                        _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolleft");
                        _owner.FlipX = true;
                    }
                    else
                    {
                        _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolright");
                    }

                    _aiController.CurrentState = GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "idle");
                break;

                case _aiStatesList.Patrol:
                    _aiController.CurrentState = (_enumAIDirection.Left == CurrentDirection) ? 
                        GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolleft") : GarageGames.Torque.PlatformerFramework.FSM.Instance.GetState(_aiController, "patrolright");
                break;
            }
            
            return true;
        }
        
        #endregion
    }
}
