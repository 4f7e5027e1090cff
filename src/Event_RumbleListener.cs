/*
 * Holds a set of event-driven listener components: timed gamepad rumble, inventory and player-stat
 * changes, particle effect control, killing the player, running console commands, swapping the
 * pause screen material, and toggling visibility. Each listener points its OnTriggered delegate at
 * a static handler, which receives the listener itself and casts it back to read its settings.
 * RumbleUnit is the only ticking listener here. Its units record an end time when triggered and
 * keep player one's gamepad vibrating each tick until that time. They switch the motors off only
 * once no unit in their shared list is still rumbling.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core.Xml;

namespace PlatformerStarter
{
    /// <summary>
    /// The outer component only stores rumble units, gives copies fresh unit objects, and on
    /// register hands every unit the same shared list of siblings.
    /// </summary>
    [TorqueXmlSchemaType()]
    public class Event_RumbleListener : TorqueComponent
    {
        [TorqueXmlSchemaType()]
        [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
        [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
        public class RumbleUnit : Event_ListenerComponent, ITickObject
        {

            /// <summary>
            /// Rumble length; OnRumble multiplies it by 1000 before adding it to
            /// Game.Instance.Time, so the end time is in the same units as that clock.
            /// </summary>
            protected float _duration; [TorqueXmlSchemaType(DefaultValue = "0.5")]
            public float Duration { get { return _duration; } set { _duration = value; } }

            /// <summary>
            /// Left motor speed passed straight to GamePad.SetVibration, which expects a value from
            /// 0 to 1; IntensityRight feeds the right motor the same way.
            /// </summary>
            protected float _intensityLeft; [TorqueXmlSchemaType(DefaultValue = "0.5")]
            public float IntensityLeft { get { return _intensityLeft; } set { _intensityLeft = value; } }

            protected float _intensityRight; [TorqueXmlSchemaType(DefaultValue = "0.5")]
            public float IntensityRight { 
                get{
                    return _intensityRight;
                } 
                set{
                    _intensityRight = value;
                } 
            }
            /// <summary>
            /// End time on the Game.Instance.Time clock; 0 is the idle marker, and any value
            /// further than 0.0001 from zero counts as rumbling.
            /// </summary>
            private float _timeToEndRumble;


            /// <summary>
            /// The owning component's RumbleUnits list, this unit included, shared by every sibling
            /// so each can see whether another is still rumbling.
            /// </summary>
            private List<RumbleUnit> _parentRumbleUnits;

            public static EventResponseDelegate Rumble
            {
                get
                {
                    return OnRumble;
                }
            }

            /// <summary>
            /// A trigger during a rumble restarts the window from the current time; with Time 12000
            /// and Duration 0.5 the end becomes 12000 + 500 = 12500.
            /// </summary>
            public static void OnRumble(IEvent_ListenerComponent self)
            {
                RumbleUnit pRU = (self as RumbleUnit);
                
                pRU._timeToEndRumble = Game.Instance.Time + pRU.Duration * 1000;
            }

            /// <summary>
            /// Registers for events and ticks, then keeps the shared sibling list, which the idle
            /// branch of ProcessTick walks on every tick.
            /// </summary>
            public void Init(TorqueObject owner, List<RumbleUnit> rumbleunits)
            {
                Game.Instance.EventManager.RegisterListener(this);
                ProcessList.Instance.AddTickCallback(owner, this);
                
                OnTriggered = Rumble;

                _parentRumbleUnits = rumbleunits;
            }

            /// <summary>
            /// Same near-zero test as ProcessTick, exposed so sibling units can check this one from
            /// their idle branch.
            /// </summary>
            public bool IsRumbling()
            {
                if (_timeToEndRumble < -0.0001f || _timeToEndRumble > 0.0001f)
                {
                    return true;
                }

                return false;
            }

            public virtual void ProcessTick(Move move, float elapsed)
            {
                if (_timeToEndRumble < -0.0001f || _timeToEndRumble > 0.0001f)
                {
                    

                    // Reapplied every tick while active, so when several units rumble at once,
                    // whichever ticks last in a frame decides the motor speeds.
                    GamePad.SetVibration(PlayerIndex.One, IntensityLeft, IntensityRight);
                    // The tick that passes the end time still sets vibration, then resets to idle;
                    // the motors stop on a later tick. With end 12500, a tick at 12510 vibrates
                    // once more and then zeroes the end time.
                    if (_timeToEndRumble < Game.Instance.Time)
                    {
                        _timeToEndRumble = 0;
                    }
                }
                else
                {
                    // Motors are stopped only when every unit in the shared list is idle, so one
                    // unit's expiry does not cut off another's rumble; while all are idle, each
                    // unit re-zeroes the motors on every tick.
                    bool noUnitRumbling = true;
                    for (int i = 0; i < _parentRumbleUnits.Count; i++)
                    {
                        if (_parentRumbleUnits[i].IsRumbling())
                        {
                            noUnitRumbling = false;
                            break;
                        }
                    }

                    if (noUnitRumbling)
                        GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
                }
            }

            public virtual void InterpolateTick(float k)
            {
            }

            /// <summary>
            /// Copies the settings and the end time, so a copy made mid-rumble runs to the same
            /// end; the sibling list is not copied because Init supplies it.
            /// </summary>
            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);

                RumbleUnit pRU = obj as RumbleUnit;
                pRU.Duration = Duration;
                pRU.IntensityLeft = IntensityLeft;
                pRU.IntensityRight = IntensityRight;
                pRU._timeToEndRumble = _timeToEndRumble;
            }

        }

        protected List<RumbleUnit> _rumbleUnits = new List<RumbleUnit>();
        public List<RumbleUnit> RumbleUnits { get { return _rumbleUnits; } set { _rumbleUnits = value; } }

        /// <summary>
        /// Each copy gets new unit objects in a new list, and these are tied to that copy's own
        /// shared list when it registers.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Event_RumbleListener pERL = obj as Event_RumbleListener;
            pERL.RumbleUnits = new List<RumbleUnit>();
            foreach (RumbleUnit unit in RumbleUnits)
            {
                RumbleUnit copy = new RumbleUnit();
                unit.CopyTo(copy);
                pERL.RumbleUnits.Add(copy);
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {

            // Every unit receives the same RumbleUnits list object, which is what lets their idle
            // checks see one another.
            for (int i = 0; i < RumbleUnits.Count; i++)
            {
                RumbleUnits[i].Init(base.Owner, RumbleUnits);
            }

            return base._OnRegister(owner);
        }

        protected override void _OnUnregister()
        {
            // Stops vibration when the component goes away, since units only stop it from their
            // tick. Each unit registered itself in Init, so each one leaves the event manager here.
            GamePad.SetVibration(PlayerIndex.One, 0.0f, 0.0f);
            foreach (RumbleUnit unit in RumbleUnits)
            {
                Game.Instance.EventManager.UnregisterListener(unit);
            }
            base._OnUnregister();
        }

      
    }

    /// <summary>
    /// When triggered, applies each configured modifier in list order to a named actor's inventory
    /// slot or player stat; a failed lookup is logged and the loop moves on to the next modifier.
    /// </summary>
    [TorqueXmlSchemaType()]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    public class Event_InventoryModifierListener : Event_ListenerComponent
    {
        public static EventResponseDelegate ModifyInventory
        {
            get
            {
                return OnInventoryModify;
            }
        }

        public static void OnInventoryModify(IEvent_ListenerComponent self)
        {
            bool useHUDArray = true;
            GarageGames.Torque.T2D.T2DSceneObject pActor;
            bool bItemFound;

            List<EventsInventoryModifier> EIModifiers = (self as Event_InventoryModifierListener).InvModifiers;
            foreach (EventsInventoryModifier pModifier in EIModifiers)
            {
                // A modifier whose actor carries a player component is retargeted to the actor
                // from Game.Instance.GetPlayerActor(false), and this is stored back into the
                // modifier, so later triggers start from that actor.
                if (pModifier.Actor.Components.FindComponent<Actor_PlayerComponent>() != null)
                    pModifier.Actor = Game.Instance.GetPlayerActor(false);

                // The actor is then looked up again by name in the object database, so the change
                // lands on whichever scene object is registered under that name.
                pActor = GarageGames.Torque.Core.TorqueObjectDatabase.Instance.FindObject<GarageGames.Torque.T2D.T2DSceneObject>(pModifier.Actor.Name);

                if (pActor != null)
                {
                    bool IsHUDArrayVar = false;
                    // For player-type objects, LIVES, ARMOR and HEALTH go to the player component
                    // instead of inventory slots; ToUpper makes the match ignore case, so "Lives"
                    // qualifies.
                    if (pActor.TestObjectType(GarageGames.Torque.PlatformerFramework.PlatformerData.PlayerObjectType))
                    {
                        if (pModifier.ItemName.ToUpper() == "LIVES" || pModifier.ItemName.ToUpper() == "ARMOR" || pModifier.ItemName.ToUpper() == "HEALTH")
                        {
                            IsHUDArrayVar = true;
                        }
                    }

                    if (!IsHUDArrayVar)
                    {

                        Inventory_Manager pInvMan = pActor.Components.FindComponent<Inventory_Manager>();
                        if (pInvMan != null)
                        {
                            bItemFound = false;
                            // Slot names must match exactly, case included, and the loop does not
                            // stop at the first hit, so every slot with that name is changed.
                            foreach (Inventory_Manager.InventorySlot pSlot in pInvMan.Inventory)
                            {
                                if (pSlot.ItemName == pModifier.ItemName)
                                {
                                    bItemFound = true;
                                    
                                    // _ModifierOptions starts at 1, so a modifier left at the
                                    // default 0 matches no case and leaves the slot alone, though
                                    // the recheck flag below is still raised.
                                    switch (pModifier.Modifier)
                                    {
                                        case EventsInventoryModifier._ModifierOptions.Plus1:
                                            pSlot.CurrentValue += 1;
                                            break;
                                        case EventsInventoryModifier._ModifierOptions.Minus1:
                                            pSlot.CurrentValue -= 1;
                                            break;
                                        case EventsInventoryModifier._ModifierOptions.SetToMinimum:
                                            pSlot.CurrentValue = pSlot.MinimumValue;
                                            break;
                                        case EventsInventoryModifier._ModifierOptions.SetToMaximum:
                                            pSlot.CurrentValue = pSlot.MaximumValue;
                                            break;
                                    }
                                    
                                    Game.Instance.RecheckInventories = true;

                                }
                            }

                            if (!bItemFound)
                            {
                                GarageGames.Torque.Core.DevConsole.Error("Event_InventoryModifierListener -> OnInventoryModify: " + pModifier.ItemName + " not found on actor '" + pModifier.Actor.Name + "'");
                            }
                        }
                        else
                        {
                            GarageGames.Torque.Core.DevConsole.Error("Event_InventoryModifierListener -> OnInventoryModify: '" + pModifier.Actor.Name + "' has no Inventory");
                        }
                    }
                    else if(IsHUDArrayVar == useHUDArray){
                            Actor_PlayerComponent pActorPC = pActor.Components.FindComponent<Actor_PlayerComponent>();
                            bItemFound = false;
                            switch (pModifier.ItemName.ToUpper())
                            {
                                case "LIVES":
                                    bItemFound = true;
                                    // Lives and Armor react only to Plus1 and Minus1; SetToMinimum
                                    // and SetToMaximum leave them unchanged but still raise the
                                    // recheck flag.
                                    switch (pModifier.Modifier)
                                    {
                                        case EventsInventoryModifier._ModifierOptions.Plus1:
                                            pActorPC.Lives += 1;
                                            break;
                                        case EventsInventoryModifier._ModifierOptions.Minus1:
                                            pActorPC.Lives -= 1;
                                            break;
                                    }
                                    Game.Instance.RecheckInventories = true;
                                    break;
                                case "ARMOR":
                                    bItemFound = true;
                                    switch (pModifier.Modifier)
                                    {
                                        case EventsInventoryModifier._ModifierOptions.Plus1:
                                            pActorPC.Armor += 1;
                                            break;
                                        case EventsInventoryModifier._ModifierOptions.Minus1:
                                            pActorPC.Armor -= 1;
                                            break;
                                    }
                                    Game.Instance.RecheckInventories = true;
                                    break;
                                case "HEALTH":
                                    bItemFound = true;
                                    // Health changes go through HealDamage and TakeDamage rather
                                    // than a direct write; SetToMaximum heals by MaxHealth, and
                                    // SetToMinimum matches no case.
                                    switch (pModifier.Modifier)
                                    {
                                        case EventsInventoryModifier._ModifierOptions.Plus1:
                                            pActorPC.HealDamage(1, null);
                                            break;
                                        case EventsInventoryModifier._ModifierOptions.Minus1:
                                            pActorPC.TakeDamage(1, null);
                                            break;
                                        case EventsInventoryModifier._ModifierOptions.SetToMaximum:
                                            pActorPC.HealDamage(pActorPC.MaxHealth, null);
                                            break;
                                    }
                                    Game.Instance.RecheckInventories = true;
                                    break;
                            }

                            if (!bItemFound)
                            {
                                GarageGames.Torque.Core.DevConsole.Error("Event_InventoryModifierListener -> OnInventoryModify: " + pModifier.ItemName + " not found on actor '" + pModifier.Actor.Name + "'");
                            }
                        
                    }//IsHUDArrayVar

                }
                else
                {
                    GarageGames.Torque.Core.DevConsole.Error("Event_InventoryModifierListener -> OnInventoryModify: cannot find actor called '" + pModifier.Actor.Name + "'");
                }
            }


        }

        /// <summary>
        /// CopyTo hands this same list to the copy, so modifiers, including any actor retargeting
        /// done in OnInventoryModify, are shared between copies.
        /// </summary>
        protected List<EventsInventoryModifier> _eInvModifier = new List<EventsInventoryModifier>();
        public List<EventsInventoryModifier> InvModifiers { get { return _eInvModifier; } set { _eInvModifier = value; } }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Event_InventoryModifierListener o = obj as Event_InventoryModifierListener;
            o.InvModifiers = InvModifiers;
        }

        public class EventsInventoryModifier
        {
            protected GarageGames.Torque.T2D.T2DSceneObject _eInvModActor;
            public GarageGames.Torque.T2D.T2DSceneObject Actor { get { return _eInvModActor; } set { _eInvModActor = value; } }

            protected string _eInvModItem;
            public string ItemName { get { return _eInvModItem; } set { _eInvModItem = value; } }

            public enum _ModifierOptions
            {
                Plus1 = 1,
                Minus1,
                SetToMinimum,
                SetToMaximum
            }

            protected _ModifierOptions _eInvModValue;
            public _ModifierOptions Modifier { get { return _eInvModValue; } set { _eInvModValue = value; } }
        }


        protected override bool _OnRegister(TorqueObject owner)
        {
            OnTriggered = ModifyInventory;
            return base._OnRegister(owner);
        }     

        protected override void _OnUnregister()
        {
            // Unregistering this listener also marks its owner object for deletion.
            base.Owner.MarkForDelete = true;
            base._OnUnregister();
        }
    }

    [TorqueXmlSchemaType()]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    public class Event_ParticleEffectListener : Event_ListenerComponent
    {
        /// <summary>
        /// Values start at 1, so an unset modifier of 0 matches no case in OnTriggerEffect and the
        /// trigger does nothing.
        /// </summary>
        public enum _enumFX
        {
            Toggle = 1,
            Restart,
            Stop,
            Kill
        };

        protected _enumFX _particleEffectModifier;
        public _enumFX ParticleEffectModifier { get { return _particleEffectModifier; } set { _particleEffectModifier = value; } }

        public static EventResponseDelegate triggerDelegate
        {
            get
            {
                return OnTriggerEffect;
            }
        }

        public static void OnTriggerEffect(IEvent_ListenerComponent self)
        {
            // Only an owner that is a T2DParticleEffect is affected; for any other owner type the
            // trigger is a no-op.
            GarageGames.Torque.T2D.T2DSceneObject pOwner = (self as Event_ParticleEffectListener).Owner as GarageGames.Torque.T2D.T2DSceneObject;
            if (pOwner == null)
                return;

            _enumFX effectAction = (self as Event_ParticleEffectListener).ParticleEffectModifier;

            GarageGames.Torque.T2D.T2DParticleEffect pFX = pOwner as GarageGames.Torque.T2D.T2DParticleEffect;
            if (pFX != null)
            {
                switch (effectAction)
                {
                    // Stops the effect first, then marks the object for deletion.
                    case _enumFX.Kill:
                        pFX.StopEffect(true);
                        pFX.MarkForDelete = true;
                        break;
                    case _enumFX.Restart:
                        pFX.PlayEffect(false);
                        break;
                    case _enumFX.Stop:
                        pFX.StopEffect(true);
                        break;
                    // Chooses by the current EffectPlaying state, so each trigger alternates
                    // between stopping and playing.
                    case _enumFX.Toggle:
                        if (pFX.EffectPlaying)
                        {
                            pFX.StopEffect(true);
                        }
                        else
                        {
                            pFX.PlayEffect(false);
                        }
                        break;
                }
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Event_ParticleEffectListener pFX = obj as Event_ParticleEffectListener;
            pFX.ParticleEffectModifier = ParticleEffectModifier;
        }


        protected override bool _OnRegister(TorqueObject owner)
        {
            OnTriggered = triggerDelegate;
            return base._OnRegister(owner);
        }
    }

    [TorqueXmlSchemaType()]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    public class Event_KillPlayerListener : Event_ListenerComponent
    {
        public static EventResponseDelegate Kill
        {
            get
            {
                return OnKill;
            }
        }

        /// <summary>
        /// Acts on the current player actor no matter which object owns this listener, through the
        /// ActorComponent found on that player.
        /// </summary>
        public static void OnKill(IEvent_ListenerComponent self)
        {
            GarageGames.Torque.T2D.T2DSceneObject pActor = Game.Instance.GetPlayerActor(false);
            if (pActor != null)
            {
                pActor.Components.FindComponent<GarageGames.Torque.PlatformerFramework.ActorComponent>().Kill(pActor);
            }
            else
            {
                GarageGames.Torque.Core.DevConsole.Error("EVENT_KILLPLAYERLISTENER: no player object found to kill");
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            OnTriggered = Kill;
            return base._OnRegister(owner);
        }
    }

    [TorqueXmlSchemaType()]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    public class Event_ConsoleCommandListener : Event_ListenerComponent
    {
        /// <summary>
        /// Each string is passed as-is to DevConsole.Command.
        /// </summary>
        protected List<string> _commands = new List<string>();
        public List<string> ConsoleCommands { get { return _commands; } set { _commands = value; } }

        public static EventResponseDelegate SendCommands
        {
            get
            {
                return OnSendCommands;
            }
        }

        /// <summary>
        /// Commands run in list order, each logged just before it is sent.
        /// </summary>
        public static void OnSendCommands(IEvent_ListenerComponent self)
        {
            Event_ConsoleCommandListener CCL = self as Event_ConsoleCommandListener;
            foreach (string c in CCL._commands)
            {
                GarageGames.Torque.Core.DevConsole.Log("Sending Console Command: " + c, Color.Thistle);
                GarageGames.Torque.Core.DevConsole.Command(c);
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Event_ConsoleCommandListener o = obj as Event_ConsoleCommandListener;
            // The copy shares this list object, so editing one component's commands changes the
            // other's.
            o.ConsoleCommands = ConsoleCommands;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            OnTriggered = SendCommands;
            return base._OnRegister(owner);
        }
    }

    [TorqueXmlSchemaType()]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    public class Event_SwapPauseScreenListener : Event_ListenerComponent
    {
        protected GarageGames.Torque.Materials.RenderMaterial _pauseScreenMaterial;
        public GarageGames.Torque.Materials.RenderMaterial PauseScreenMaterial { get { return _pauseScreenMaterial; } set{ _pauseScreenMaterial = value;  } }

        /// <summary>
        /// The game's material saved while the swap is in effect; null marks the unswapped state.
        /// </summary>
        protected GarageGames.Torque.Materials.RenderMaterial _OriginalPauseScreenMaterial;

        public static EventResponseDelegate SwapPauseScreen
        {
            get
            {
                return OnSwapPauseScreen;
            }
        }

        /// <summary>
        /// Alternates between installing PauseScreenMaterial and restoring the saved one. If the
        /// game's material was null when saved, the saved value stays null, so the next trigger
        /// installs PauseScreenMaterial again instead of restoring.
        /// </summary>
        public static void OnSwapPauseScreen(IEvent_ListenerComponent self)
        {
            Event_SwapPauseScreenListener pSPSL = self as Event_SwapPauseScreenListener;
            if (pSPSL._OriginalPauseScreenMaterial == null)
            {
                pSPSL._OriginalPauseScreenMaterial = Game.Instance.PauseScreenMaterial;
                Game.Instance.PauseScreenMaterial = pSPSL._pauseScreenMaterial;
            }
            else
            {
                Game.Instance.PauseScreenMaterial = pSPSL._OriginalPauseScreenMaterial;
                pSPSL._OriginalPauseScreenMaterial = null;
            }
        }

        /// <summary>
        /// Only the replacement material is copied, so a copy starts in the unswapped state.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            (obj as Event_SwapPauseScreenListener).PauseScreenMaterial = PauseScreenMaterial;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            OnTriggered = SwapPauseScreen;
            return base._OnRegister(owner);
        }
    }

    [TorqueXmlSchemaType()]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    public class Event_ToggleVisibilityListener : Event_ListenerComponent
    {
        protected GarageGames.Torque.T2D.T2DSceneObject _sprite;
        public static EventResponseDelegate ToggleVisibility
        {
            get
            {
                return OnToggleVisibility;
            }
        }

        /// <summary>
        /// Each trigger flips the owner's Visible flag, so two triggers bring it back to where it
        /// started.
        /// </summary>
        public static void OnToggleVisibility(IEvent_ListenerComponent self)
        {
            Event_ToggleVisibilityListener pEV = self as Event_ToggleVisibilityListener;
            pEV._sprite.Visible = !pEV._sprite.Visible;

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Any scene object can be shown and hidden, animated sprites as well as static ones.
            _sprite = owner as GarageGames.Torque.T2D.T2DSceneObject;
            OnTriggered = ToggleVisibility;
            return base._OnRegister(owner);
        }
    }
}
