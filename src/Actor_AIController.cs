/*
 * Drives AI-controlled actors through a named finite state machine. The controller registers eight
 * states with the FSM singleton, and each state's Update and Execute receive the controller and
 * act on the movers it possesses. Wall hits reported through ActorHitWall set a shared _hitWall
 * flag and flip the hit actor's CurrentDirection. The patrol states read and clear that flag to
 * switch to the opposite patrol. The attack states stop movement unless a mover allows moving
 * while attacking, then fire melee or shoot on every mover.
 */
namespace PlatformerStarter
{
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.T2D;
    using Microsoft.Xna.Framework;

    class Actor_AIController : ActorAIController
    {
        /// <summary>
        /// Set by ActorHitWall and consumed by the next patrol state that checks it, which clears
        /// it so that one wall hit causes one turn; walking and flying patrols share this flag.
        /// </summary>
        protected bool _hitWall = false;

        public override void ActorHitWall(ActorComponent actor, T2DCollisionInfo info, float dot)
        {
            base.ActorHitWall(actor, info, dot);

            // Only a dot of zero or less counts as a wall hit here: for example 0.3 changes
            // nothing beyond the base call, while -1 sets the flag and flips direction.
            if (dot <= 0.00f)
            {
                // The flag is set before the cast below, so the patrol states still turn even when
                // the actor is not an Actor_AIComponent.
                _hitWall = true;

                Actor_AIComponent aiActor = actor as Actor_AIComponent;
                if (aiActor == null)
                    return;

                // Left becomes Right, and any other value becomes Left.
                if (aiActor.CurrentDirection == Actor_AIComponent._enumAIDirection.Left)
                    aiActor.CurrentDirection = Actor_AIComponent._enumAIDirection.Right;
                else
                    aiActor.CurrentDirection = Actor_AIComponent._enumAIDirection.Left;
            }
        }

        public override void ActorSpawned(ActorComponent actor)
        {
            base.ActorSpawned(actor);
        }

        protected override void _registerAIStates()
        {
            base._registerAIStates();

            // These strings are case-sensitive keys used elsewhere: Actor_AIComponent requests
            // "attackshoot" and "attackmelee", and the patrol states return the patrol names, so
            // any rename here must be matched there.
            FSM.Instance.RegisterState<Idle>(this, "idle");
            FSM.Instance.RegisterState<PatrolLeft>(this, "patrolleft");
            FSM.Instance.RegisterState<PatrolRight>(this, "patrolright");
            FSM.Instance.RegisterState<PatrolFlyLeft>(this, "patrolflyleft");
            FSM.Instance.RegisterState<PatrolFlyRight>(this, "patrolflyright");
            // This key is mixed case, and FlyRandom.Execute returns exactly "flyRandom".
            FSM.Instance.RegisterState<FlyRandom>(this, "flyRandom");
            FSM.Instance.RegisterState<AttackMelee>(this, "attackmelee");
            FSM.Instance.RegisterState<AttackShoot>(this, "attackshoot");
        }

        protected virtual void _meleeAttack()
        {
            // The typed foreach casts each mover, so every possessed mover must be an
            // Actor_WorldComponent or the loop throws InvalidCastException.
            foreach (Actor_WorldComponent component in Movers)
                component.MeleeAttack();
        }

        protected virtual void _shootAttack()
        {
            foreach (Actor_WorldComponent component in Movers)
                component.Shoot();
        }

        protected virtual void _fly(bool flyRight)
        {
            // Every mover must be an Actor_AIFly; the fly patrol states pass true to fly right and
            // false to fly left.
            foreach (Actor_AIFly component in Movers)
                component.Fly(flyRight);
        }

        protected virtual void _flyRandom()
        {
            foreach (Actor_AIFly component in Movers)
                component.FlyRandom();
        }

        #region AI State Classes
        /// <summary>
        /// Halts both axes in Update and in Execute and returns null from both paths.
        /// </summary>
        protected class Idle : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                ai._horizontalStop();
                ai._verticalStop();
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;

                ai._horizontalStop();
                ai._verticalStop();

                return null;
            }
        }

        protected class PatrolLeft : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                ai._moveLeft();
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;

                // Clearing the flag before returning the opposite state keeps one wall hit from
                // turning the patrol twice.
                if (ai._hitWall == true)
                {
                    ai._hitWall = false;
                    return "patrolright";
                }

                return null;
            }
        }

        protected class PatrolRight : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                ai._moveRight();
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;

                if (ai._hitWall == true)
                {
                    ai._hitWall = false;
                    return "patrolleft";
                }

                return null;
            }
        }

        protected class PatrolFlyLeft : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                ai._fly(false);
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;

                if (ai._hitWall == true)
                {
                    ai._hitWall = false;
                    return "patrolflyright";
                }

                return null;
            }
        }

        protected class PatrolFlyRight : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                ai._fly(true);
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;

                if (ai._hitWall == true)
                {
                    ai._hitWall = false;
                    return "patrolflyleft";
                }

                return null;
            }
        }

        protected class FlyRandom : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                ai._flyRandom();
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;
                
                // Returns its own name on every Execute, so it keeps selecting itself.
                return "flyRandom";
            }
        }

        protected class AttackShoot : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                // Every mover must be an Actor_AIComponent for this cast. The stop calls go to the
                // controller rather than the single mover and run once for each mover that may not
                // move while attacking and is still registered.
                foreach (Actor_AIComponent component in ai.Movers)
                {
                    if (!component.MoveWhileAttacking && component.Actor.IsRegistered)
                    {
                        ai._horizontalStop();
                        ai._verticalStop();
                    }
                }
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;

                foreach (Actor_AIComponent component in ai.Movers)
                {
                    if (!component.MoveWhileAttacking && component.Actor.IsRegistered)
                    {
                        ai._horizontalStop();
                        ai._verticalStop();
                    }
                }

                // Shooting follows the stop check. Actor_AIComponent.Shoot returns early until
                // engine time passes its shoot timeout, so calling it on every Execute does not
                // fire every time.
                ai._shootAttack();

                return null;
            }
        }

        protected class AttackMelee : AIState
        {
            public override void Update(ActorAIController AI)
            {
                Actor_AIController ai = AI as Actor_AIController;

                if (ai == null)
                    return;

                foreach (Actor_AIComponent component in ai.Movers)
                {
                    if (!component.MoveWhileAttacking && component.Actor.IsRegistered)
                    {
                        ai._horizontalStop();
                        ai._verticalStop();
                    }
                }
            }

            public override string Execute(IFSMObject obj)
            {
                Actor_AIController ai = obj as Actor_AIController;

                if (ai == null)
                    return null;

                foreach (Actor_AIComponent component in ai.Movers)
                {
                    if (!component.MoveWhileAttacking && component.Actor.IsRegistered)
                    {
                        ai._horizontalStop();
                        ai._verticalStop();
                    }
                }

                // Same stop-then-attack order as AttackShoot, but calls MeleeAttack on every
                // mover.
                ai._meleeAttack();

                return null;
            }
        }
        #endregion
    }
}
