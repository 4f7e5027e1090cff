/*
 * Gives an actor particle effects: three fixed effects for spawn, damage and death, plus a list of
 * event-driven effects. On registration each EventParticleEffect becomes the only component of a
 * new scene object, which is registered and mounted on the actor at that entry's link point. The
 * three fixed effects, with the link points from the first FXLinks entry, are handed to the
 * owner's Actor_WorldComponent. When a listener's event fires, its OnTriggered response reaches
 * the actor it is mounted on and asks that actor's Actor_WorldComponent to spawn its effect at the
 * stored link point.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    class Ability_ParticleFXComponent : TorqueComponent
    {
        // A single particle effect for when the actor dies
        protected T2DParticleEffect _deathEffect;

        // A single particle effect for when the actor spawns
        protected T2DParticleEffect _spawnEffect;

        // A single particle effect for when the actor is hit
        protected T2DParticleEffect _damagedEffect;


        // A collection of particle systems and the events that triggers their spawning
        protected List<EventParticleEffect> _particleEffects = new List<EventParticleEffect>();

        // A collection of link mounts that a system can mount to
        protected List<FXLinks> _fxLinks = new List<FXLinks>(1);

        // The actual behavior effect when the specified event is raised, so when you want the behavior tree 
        // to spawn an explosion, thats in here
        [TorqueXmlSchemaType(DefaultValue = "")]
        public T2DParticleEffect OnDeathEffect
        {
            get { return _deathEffect; }
            set { _deathEffect = value; }
        }
        [TorqueXmlSchemaType(DefaultValue = "")]
        public T2DParticleEffect OnDamagedEffect
        {
            get { return _damagedEffect; }
            set { _damagedEffect = value; }
        }
        [TorqueXmlSchemaType(DefaultValue = "")]
        public T2DParticleEffect OnSpawnEffect
        {
            get { return _spawnEffect; }
            set { _spawnEffect = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "")]
        public List<FXLinks> EffectsLinkPoints
        {
            get { return _fxLinks; }
            set { _fxLinks = value; }
        }

        public List<EventParticleEffect> ParticleEffects
        {
            get { return _particleEffects; }
            set { _particleEffects = value; }
        }


        /// <summary>
        /// Copies the Ability_ParticleFXComponent to an object.
        /// </summary>
        /// <param name="obj">The object to be copied to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // The copy gets its own EventParticleEffect entries, since registration mounts each
            // entry on a scene object of its own. EffectsLinkPoints is shared by reference.
            Ability_ParticleFXComponent abilityParticle = obj as Ability_ParticleFXComponent;

            // Copy
            abilityParticle.ParticleEffects = new List<EventParticleEffect>();
            foreach (EventParticleEffect ef in this.ParticleEffects)
            {
                EventParticleEffect copy = new EventParticleEffect();
                // Each clone receives OnEventEffect and MountEffectToLinkPoint plus whatever the
                // base listener copies. The particle effect object itself is assigned by
                // reference, not duplicated.
                ef.CopyTo(copy);
                abilityParticle.ParticleEffects.Add(copy);
            }
            // The three fixed effects are assigned by reference, so a clone and its source point
            // at the same effect objects.
            abilityParticle.OnDeathEffect = this.OnDeathEffect;
            abilityParticle.OnDamagedEffect = this.OnDamagedEffect;
            abilityParticle.OnSpawnEffect = this.OnSpawnEffect;
            abilityParticle.EffectsLinkPoints = this.EffectsLinkPoints;
        }

        // Social link ups
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            // Registering each wrapper scene object also registers its listener. The listener's
            // _OnRegister records that scene object as _owner and assigns OnTriggered, and the
            // mount follows.
            foreach (EventParticleEffect ef in _particleEffects)
            {
                T2DSceneObject sceneObj = new T2DSceneObject();
                sceneObj.Components.AddComponent(ef);
                TorqueObjectDatabase.Instance.Register(sceneObj);

                // Mounting on the Actor of the owner's Actor_WorldComponent is what later lets
                // SpawnParticleEffect find the actor through MountedTo.
                sceneObj.Mount(owner.Components.FindComponent<Actor_WorldComponent>().Actor,
                               ef.MountEffectToLinkPoint, true);
            }

            // This is an event driven "System"

            if (_fxLinks.Count == 0)
            {
                // An empty list gets one default FXLinks whose three link points are empty
                // strings. This keeps the index 0 reads below inside the list.
                _fxLinks.Add(new FXLinks());
            }

            // Only the first FXLinks entry is read. Any further entries in EffectsLinkPoints are
            // not used here.
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityParticleFX = true;
            owner.Components.FindComponent<Actor_WorldComponent>().OnSpawnEffect = OnSpawnEffect;
            owner.Components.FindComponent<Actor_WorldComponent>().OnSpawnEffectLinkPoint = _fxLinks[0].SpawnEffectLinkPoint;
            owner.Components.FindComponent<Actor_WorldComponent>().OnDamagedEffect = OnDamagedEffect;
            owner.Components.FindComponent<Actor_WorldComponent>().OnDamagedEffectLinkPoint = _fxLinks[0].DamagedEffectLinkPoint;
            owner.Components.FindComponent<Actor_WorldComponent>().OnDeathEffect = OnDeathEffect;
            owner.Components.FindComponent<Actor_WorldComponent>().OnDeathEffectLinkPoint = _fxLinks[0].DeathEffectLinkPoint;

            return true;
        }



        /// <summary>
        /// A listener component that plays one particle effect when its event fires. The three
        /// trigger fields are left out of the schema, and OnTriggered is assigned in _OnRegister
        /// instead.
        /// </summary>
        [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
        public class EventParticleEffect : Event_ListenerComponent
        {
            protected T2DParticleEffect _eventEffect = new T2DParticleEffect();
            protected string _linkPoint;
            /// <summary>
            /// Starts as a placeholder scene object and is replaced at registration by the wrapper
            /// scene object. SpawnParticleEffect reads MountedTo from it.
            /// </summary>
            protected T2DSceneObject _owner = new T2DSceneObject();

            public T2DParticleEffect OnEventEffect
            {
                get { return _eventEffect; }
                set { _eventEffect = value; }
            }
            [TorqueXmlSchemaType(DefaultValue = "")]
            public string MountEffectToLinkPoint
            {
                get { return _linkPoint; }
                set { _linkPoint = value; }
            }

            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);

                EventParticleEffect effect = obj as EventParticleEffect;
                effect.OnEventEffect = this.OnEventEffect;
                effect.MountEffectToLinkPoint = this.MountEffectToLinkPoint;
            }

            // The switch for the event responsibility to do its job
            public static EventResponseDelegate PlayParticleEffect
            {
                // Each read builds a new delegate wrapping the static OnPlayParticleEffect.
                get { return new EventResponseDelegate(OnPlayParticleEffect); }
            }

            // The event responsibility
            public static void OnPlayParticleEffect(IEvent_ListenerComponent self)
            {
                // Searches the listener's Owner scene object for an EventParticleEffect. As the
                // outer _OnRegister builds it, that wrapper holds only this listener, so the
                // search finds the listener itself. A null or non-scene Owner makes the call do
                // nothing.
                EventParticleEffect e = self as EventParticleEffect;
                T2DSceneObject updateObject = e.Owner as T2DSceneObject;

                if (updateObject != null)
                {
                    updateObject.Components.FindComponent<EventParticleEffect>().SpawnParticleEffect();
                }
            }

            protected virtual void SpawnParticleEffect()
            {
                // MountedTo is the actor the wrapper was mounted on. If the effect or that actor's
                // Actor_WorldComponent is missing, the spawn is skipped.
                Actor_WorldComponent world = _owner.MountedTo.Components.FindComponent<Actor_WorldComponent>();

                if (OnEventEffect == null || world == null)
                {
                    return;
                }

                // The actor's world component does the spawning, using this listener's effect and
                // link point.
                world.SpawnObject(_eventEffect, _linkPoint);
            }

            // Social link ups
            protected override bool _OnRegister(TorqueObject owner)
            {
                _owner = owner as T2DSceneObject;

                // The response is assigned on every registration, replacing any OnTriggered set
                // beforehand. The base registration result is returned as is.
                this.OnTriggered = PlayParticleEffect;

                return base._OnRegister(owner);
            }
        }
        /// <summary>
        /// Names of actor link points for the spawn, damaged and death effects; each defaults to an
        /// empty string.
        /// </summary>
        public class FXLinks
        {
            protected string _deathLink = "";
            protected string _damagedLink = "";
            protected string _spawnLink = "";

            public string SpawnEffectLinkPoint
            {
                get { return _spawnLink; }
                set { _spawnLink = value; }
            }

            public string DamagedEffectLinkPoint
            {
                get { return _damagedLink; }
                set { _damagedLink = value; }
            }

            public string DeathEffectLinkPoint
            {
                get { return _deathLink; }
                set { _deathLink = value; }
            }

        }
    }
}
