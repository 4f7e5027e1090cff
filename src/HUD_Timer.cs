using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;


namespace PlatformerStarter
{
    ///<summary>
    ///<para> The HUD_Timer class provides timing functionality for the player HUD. It is attached to 
    ///a scene object whose position and size place the timer text on the screen. Additionally, the 
    ///font of the timer is data driven.
    ///</para>
    /// <para> As with timers in general, there are 4 primary functions:</para>
    /// <para> 1) The timer can count from a begining zero, or specified time,  UP to an ending time, or infinitely (no ending time)</para>
    /// <para> 2) The timer can count DOWN starting from a specified time, ending at a specified time. </para>
    /// <para> 3) The timer can have starting, pausing or ending time event triggers that are activated when a 
    /// speciified event is raised.  </para>
    /// <para> 4) The timer can raise events upon starting, pausing or ending. </para>
    /// 
    /// <para> Examples of how these methods can be used: </para>
    /// <para> 1) Starting a chronological timer at the beginning of a level and stopping at the end of the level, noting
    /// how quickly the player completes this. </para>
    /// <para> 2) Using a countdown method to notify the player how much more time exists to complete the level. </para>
    /// 
    /// </summary>

    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "Events", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    public class HUD_Timer : Event_ListenerComponent, ITickObject
    {
        /// <summary>
        /// Created on first access with no owner. Only _OnRegister builds the GUI and adds the tick
        /// callback, so this instance shows nothing and never ticks on its own.
        /// </summary>
        static HUD_Timer _instance = null;

        public static HUD_Timer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HUD_Timer();
                }
                return _instance;
            }
        }
        #region Nested Event Classes

        /// <summary>
        /// Listener that moves every HUD timer found on a "hud" object to Running. _OnRegister
        /// creates one of these for each TimerStartEvent entry in TimerListensFor.
        /// </summary>
        [TorqueXmlSchemaType]
        [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
        [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
        private class Event_TimerStartListener : Event_ListenerComponent
        {
            public static EventResponseDelegate TimerStart
            {
                get { return new EventResponseDelegate(StartTimer); }
            }


            public static void StartTimer(IEvent_ListenerComponent self)
            {
                foreach (TorqueObject hudObject in TorqueObjectDatabase.Instance.CurrentFolder)
                {

                    // The handler ignores self and searches the current folder by name. The timer
                    // must therefore sit on an object named "hud", and every such timer there is
                    // affected. Scene graphs are skipped even if one carries that name.
                    if (hudObject.GetType().Name != "T2DSceneGraph" && hudObject.Name == "hud")
                    {
                        if (hudObject.Components.FindComponent<HUD_Timer>() != null)
                        {
                            // Ended is final for this handler: a start event never revives a
                            // stopped timer.
                            if (hudObject.Components.FindComponent<HUD_Timer>().TimerState != HUD_Timer._enumTimerState.Ended)
                            {
                                hudObject.Components.FindComponent<HUD_Timer>().TimerState = HUD_Timer._enumTimerState.Running;
                            }
                        }
                    }
                }
            }

            public virtual void InitTimerStart(TorqueObject owner)
            {
                // Events must already hold the event name before this registers the listener;
                // _OnRegister adds it first.
                OnTriggered = new EventResponseDelegate(StartTimer);

                //don't forget to register the listener
                Game.Instance.EventManager.RegisterListener(this);
            }

            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);
            }

            protected override bool _OnRegister(TorqueObject owner)
            {
                // Set again here because CopyTo copies nothing beyond the base. A registered copy
                // gets its handler from this line.
                OnTriggered = new EventResponseDelegate(StartTimer);


                return base._OnRegister(owner);
            }


        }
        /// <summary>
        /// Listener that toggles every HUD timer on a "hud" object between Paused and Running.
        /// </summary>
        [TorqueXmlSchemaType]
        [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
        [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
        private class Event_TimerPauseListener : Event_ListenerComponent
        {
            public static EventResponseDelegate TimerPause
            {
                get { return new EventResponseDelegate(PauseTimer); }
            }

            public static void PauseTimer(IEvent_ListenerComponent self)
            {
                foreach (TorqueObject hudObject in TorqueObjectDatabase.Instance.CurrentFolder)
                {

                    if (hudObject.GetType().Name != "T2DSceneGraph" && hudObject.Name == "hud")
                    {
                        if (hudObject.Components.FindComponent<HUD_Timer>() != null)
                        {
                            if (hudObject.Components.FindComponent<HUD_Timer>().TimerState != HUD_Timer._enumTimerState.Ended)
                            {
                                // This is a toggle, not a plain pause. Paused goes to Running, and
                                // any other state except Ended goes to Paused, including Created.
                                if (hudObject.Components.FindComponent<HUD_Timer>().TimerState == HUD_Timer._enumTimerState.Paused)
                                {
                                    hudObject.Components.FindComponent<HUD_Timer>().TimerState = HUD_Timer._enumTimerState.Running;
                                }
                                else
                                {
                                    hudObject.Components.FindComponent<HUD_Timer>().TimerState = HUD_Timer._enumTimerState.Paused;
                                }
                            }
                        }
                    }
                }
            }

            public virtual void InitTimerPause(TorqueObject owner)
            {
                OnTriggered = new EventResponseDelegate(PauseTimer);

                //don't forget to register the listener
                Game.Instance.EventManager.RegisterListener(this);
            }

            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);
            }

            protected override bool _OnRegister(TorqueObject owner)
            {
                OnTriggered = new EventResponseDelegate(PauseTimer);


                return base._OnRegister(owner);
            }


        }
        /// <summary>
        /// Listener that ends every HUD timer on a "hud" object.
        /// </summary>
        [TorqueXmlSchemaType]
        [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
        [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
        private class Event_TimerStopListener : Event_ListenerComponent
        {
            public static EventResponseDelegate TimerStop
            {
                get { return new EventResponseDelegate(StopTimer); }
            }

            public static void StopTimer(IEvent_ListenerComponent self)
            {
                foreach (TorqueObject hudObject in TorqueObjectDatabase.Instance.CurrentFolder)
                {
                    if (hudObject.GetType().Name != "T2DSceneGraph" && hudObject.Name == "hud")
                    {
                        if (hudObject.Components.FindComponent<HUD_Timer>() != null)
                        {
                            // Sets Ended unconditionally, even when the timer is already Ended or
                            // was never started.
                            hudObject.Components.FindComponent<HUD_Timer>().TimerState = HUD_Timer._enumTimerState.Ended;
                        }
                    }
                }
            }

            public virtual void InitTimerStop(TorqueObject owner)
            {
                OnTriggered = new EventResponseDelegate(StopTimer);

                //don't forget to register the listener
                Game.Instance.EventManager.RegisterListener(this);
            }

            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);
            }

            protected override bool _OnRegister(TorqueObject owner)
            {
                OnTriggered = new EventResponseDelegate(StopTimer);


                return base._OnRegister(owner);
            }


        }

        #endregion


        #region Timer Events and Timer Calls to Functions Control

        /// <summary>
        /// One entry per incoming event name. Each entry becomes a separate listener in
        /// _OnRegister.
        /// </summary>
        public class HUD_TimerControlEvents
        {
            // enumerations for  behavior to be defined.
            public enum _enumTimerEvents
            {
                TimerStartEvent, TimerPauseEvent, TimerEndEvent
            }


            protected _enumTimerEvents _timerListensFor;
            protected string _eventName;

            public _enumTimerEvents ListenFor
            {
                get { return _timerListensFor; }
                set { _timerListensFor = value; }
            }
            public string EventName
            {
                get { return _eventName; }
                set { _eventName = value; }
            }
        }
        protected List<HUD_TimerControlEvents> _timerControlEvents = new List<HUD_TimerControlEvents>();

        public List<HUD_TimerControlEvents> TimerListensFor
        {
            get { return _timerControlEvents; }
            set { _timerControlEvents = value; }
        }



        /// <summary>
        /// Events this timer posts on its own state changes. Several entries may share a
        /// transition, and each is posted.
        /// </summary>
        public class HUD_TimerCallsEvents
        {
            // enumerations for  behavior to be defined.
            public enum _enumTimerEvents
            {
                whenTimerStarted, whenTimerPaused, whenTimerEnded
            }


            protected _enumTimerEvents _timerCalls;
            protected string _eventName;

            public _enumTimerEvents Calls
            {
                get { return _timerCalls; }
                set { _timerCalls = value; }
            }
            public string EventName
            {
                get { return _eventName; }
                set { _eventName = value; }
            }
        }
        protected List<HUD_TimerCallsEvents> _timerCallsEvents = new List<HUD_TimerCallsEvents>();

        public List<HUD_TimerCallsEvents> TimerCallsEvents
        {
            get { return _timerCallsEvents; }
            set { _timerCallsEvents = value; }
        }
        #endregion

        #region Class Data and Accessor Properties

        // enumerations for counter behavior to be defined.
        public enum _enumCounterDirection
        {
            Up = 1, Down = 2
        }

        // enumerations for timer state to be defined.
        public enum _enumTimerState
        {
            /// <summary>
            /// Created is 0, the default of an enum field, so the timer reads Created until
            /// CreateHUDTimerGUI sets it.
            /// </summary>
            Created = 0, Running = 1, Paused = 2, Ended = 3
        }

        // enumerations for Font Types that can be set using these methods
        public enum _textSize
        {
            /// <summary>
            /// Custom maps to a font path rather than a stock Arial size; see the switch in
            /// CreateHUDTimerGUI.
            /// </summary>
            Arial12, Arial14, Arial16, Arial18, Arial20, Arial22, Custom
        }

        // form that unarchived data takes...
        protected bool _autorunTimer;
        protected _enumCounterDirection _counterBehavior;
        protected bool _counterCarries;
        
        protected float _counterStartTime;
        protected float _counterEndTime;
        
        protected string _counterStartedEvent;
        protected string _counterPausedEvent;
        protected string _counterEndedEvent;

        protected _textSize _tSize;

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public bool AutoRun
        {
            get { return _autorunTimer; }
            set { _autorunTimer = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "false")]
        public bool TimerCarriesOver
        {
            get { return _counterCarries; }
            set { _counterCarries = value; }
        }
        [TorqueXmlSchemaType(DefaultValue = "Up")]
        public _enumCounterDirection Behavior
        {
            get { return _counterBehavior; }
            set { _counterBehavior = value; }
        }
        [TorqueXmlSchemaType(DefaultValue = "Arial12")]
        public _textSize TextSize
        {
            get { return _tSize; }
            set { _tSize = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public float StartTime
        {
            get { return _counterStartTime; }
            set { _counterStartTime = value; }
        }
        // EndTime is in Seconds.
        // the end time will be used if Behavior == down
        // or
        // if EndTime != -1 & Behavior == up (we will use EndTime to stop counting at that time)
        
        [TorqueXmlSchemaType(DefaultValue = "-1")]
        public float EndTime
        {
            get { 
                return _counterEndTime; 
            }
            set { _counterEndTime = value; }
        }
        public GUIControl GUI
        {
            get { return _GUIHUDTimerWindow; }
        }

        /// <summary>
        /// Not cloned. CreateHUDTimerGUI sets it from StartTime.
        /// </summary>
        [TorqueCloneIgnore]
        [XmlIgnore]
        public float CurrentTime
        {
            get { return _counterCurrentTime; }
            set { _counterCurrentTime = value; }
        }

        [XmlIgnore]
        public _enumTimerState TimerState
        {
            get { return _timerState; }
            set { _timerState = value; }
        }
        /// <summary>
        /// The state whose events have already been posted. ProcessTick compares TimerState against
        /// it to post each transition once.
        /// </summary>
        [XmlIgnore]
        public _enumTimerState LastTimerState
        {
            get { return _timerLastState; }
            set { _timerLastState = value; }
        }
        
        
        protected float _counterCurrentTime;
        protected _enumTimerState _timerState;
        protected _enumTimerState _timerLastState;
        /// <summary>
        /// Frame time gathered toward the next one-second step.
        /// </summary>
        protected float _elapsed;

        #endregion

        #region Operational Data
        protected Vector2 _pos;
        protected Vector2 _size;

        protected GUIControl _GUIHUDTimerWindow = null;
        protected GUIBitmapStyle _GUIHUDTimerBitmapStyle = null;
        protected GUITextStyle _GUIHUDTimerTextStyle = null;
        protected GUIText _GUIHUDTimerText = null;
        /// <summary>
        /// The start, pause and end listeners _OnRegister made; _OnUnregister unregisters them.
        /// </summary>
        protected List<Event_ListenerComponent> _timerListeners = new List<Event_ListenerComponent>();
        #endregion

        #region Methods for tick updates

        /// <summary>
        /// no interpolateable variables inside of this class.
        /// </summary>
        /// <param name="k"></param>
        public void InterpolateTick(float k)
        {
        }
        public void ProcessTick(Move move, float elapsed)
        {
            // Nothing happens, not even the end check, while there is no player actor, nor when
            // no GUI was built (no player at registration). The first tick with a player attaches
            // the window to the canvas so it is drawn.
            T2DSceneObject PlayerActor = Game.Instance.GetPlayerActor(false);

            if (PlayerActor != null && GUI != null)
            {
                if (GUI.Folder == null)
                {
                    GUI.Folder = GUICanvas.Instance;
                }
            }
            else
            {
                return;
            }

            // check to see if timer is complete... for counting up, and counting down
            if ((Behavior == _enumCounterDirection.Up && EndTime != -1 && CurrentTime >= EndTime) ||
                 (Behavior == _enumCounterDirection.Down && CurrentTime <= EndTime))
            {
                TimerState = _enumTimerState.Ended;
            }


            // Setting LastTimerState to Ended makes the ended events post once. Afterwards the
            // start and pause transitions below can no longer match.
            if (TimerState == _enumTimerState.Ended && LastTimerState != _enumTimerState.Ended)
            {
                // Send Counter Ended Event
                foreach (HUD_TimerCallsEvents timer in TimerCallsEvents)
                {
                    if (timer.Calls == HUD_TimerCallsEvents._enumTimerEvents.whenTimerEnded)
                    {
                        // Empty names are skipped. A null EventName throws NullReferenceException
                        // here.
                        if (timer.EventName.Length > 0)
                        {
                            Game.Instance.EventManager.PostEvent(timer.EventName, false);
                        }
                    }
                }
                LastTimerState = _enumTimerState.Ended;
            }

            // if we are in the created state, or if we've been paused, and we're starting or starting back up again
            // then we should issue the start event, as well as assume the running state.
            if ((TimerState == _enumTimerState.Running && LastTimerState == _enumTimerState.Created) ||
                (TimerState == _enumTimerState.Running && LastTimerState == _enumTimerState.Paused))
            {
                // Send Counter Started Event
                foreach (HUD_TimerCallsEvents timer in TimerCallsEvents)
                {
                    if (timer.Calls == HUD_TimerCallsEvents._enumTimerEvents.whenTimerStarted)
                    {
                        if (timer.EventName.Length > 0)
                        {
                            Game.Instance.EventManager.PostEvent(timer.EventName, false);
                        }
                    }
                }
                LastTimerState = _enumTimerState.Running;
            }
            
            // we're paused now, but we were previously counting, so we should call the whenTimerPaused event
            // if it exists, and set the next transition state to the paused state.
            if (TimerState == _enumTimerState.Paused && LastTimerState == _enumTimerState.Running)
            {
                // Send Counter Paused Event
                foreach (HUD_TimerCallsEvents timer in TimerCallsEvents)
                {
                    if (timer.Calls == HUD_TimerCallsEvents._enumTimerEvents.whenTimerPaused)
                    {
                        if (timer.EventName.Length > 0)
                        {
                            Game.Instance.EventManager.PostEvent(timer.EventName, false);
                        }
                    }
                }
                LastTimerState = _enumTimerState.Paused;

            }
            
            // only perform updates if the timer is running... Also check for playeractor as well.
            if (TimerState == _enumTimerState.Running && PlayerActor != null)
            {
                    // At most one step per tick. For example, frames of 0.3 s give 0.3, 0.6, 0.9
                    // and then 1.2; the timer steps once and keeps the extra 0.2 s toward the next
                    // step, so the count keeps real time. The partial second is kept while paused.
                    _elapsed += elapsed;
                    if (_elapsed >= 1.0f) //no faster than 1 second
                    {
                        _elapsed -= 1.0f;
                        // update the timer either up or down, depending on our behavior.
                        if (Behavior == _enumCounterDirection.Up)
                        {
                            CurrentTime += 1;
                        }
                        else
                        {
                            CurrentTime -= 1;
                        }

                        // convert the current time into minutes and seconds and update the associated GUI
                        float seconds = CurrentTime % 60;
                        float minutes = 0;

                        float tempTime = CurrentTime;

                        while (tempTime >= 0)
                        {
                            tempTime -= 60;

                            if (tempTime >= 0)
                            {
                                minutes += 1;
                            }
                        }


                        string minutesString = "";
                        // Pads to two digits. 100 minutes or more print with all their digits.
                        if (minutes <= 9)
                        {
                            minutesString = "0" + minutes.ToString();
                        }
                        else
                        {
                            minutesString = minutes.ToString();
                        }

                        string secondsString = "";
                        if (seconds <= 9)
                        {
                            secondsString = "0" + seconds.ToString();
                        }
                        else
                        {
                            secondsString = seconds.ToString();
                        }

                        _GUIHUDTimerText.Text = minutesString + ":" + secondsString;
                    }
            }
        }
        #endregion

        #region GUI Creation
        public void CreateHUDTimerGUI()
        {
            // Without a player actor no GUI is built and CurrentTime is not set from StartTime.
            T2DSceneObject PlayerActor = Game.Instance.GetPlayerActor(false);
            
            if (PlayerActor != null)
            {
                (Owner as T2DSceneObject).SetPosition(Game.Instance.thisPlatform.ConvertCoordsToSafeFrame((Owner as T2DSceneObject).Position),false);
                // A Down timer left at the -1 sentinel counts down to zero instead.
                if (Behavior == _enumCounterDirection.Down && EndTime <= -1)
                {
                    EndTime = 0;
                }
                
                GUIStyle windowStyle = new GUIStyle();
                windowStyle.IsOpaque = false;
                _GUIHUDTimerBitmapStyle = new GUIBitmapStyle();
                _GUIHUDTimerBitmapStyle.HasBorder = true;

                // Setting the style of the entire HUD Window.
                _GUIHUDTimerWindow = new GUIControl();
                _GUIHUDTimerWindow.Style = windowStyle;
                _GUIHUDTimerWindow.Name = "TheHUD";
                _GUIHUDTimerWindow.Position = new Vector2(0, 0);
                _GUIHUDTimerWindow.Size = new Vector2(0, 0);

                // making the text...
                _GUIHUDTimerTextStyle = new GUITextStyle();
                // Placeholder only; the switch below overwrites it from TextSize.
                _GUIHUDTimerTextStyle.FontType = "arial12";
                _GUIHUDTimerTextStyle.TextColor[CustomColor.ColorBase] = Color.White;
                _GUIHUDTimerTextStyle.SizeToText = true;
                _GUIHUDTimerTextStyle.Alignment = TextAlignment.JustifyLeft;

                _GUIHUDTimerText = new GUIText();
                _GUIHUDTimerText.Name = "HUDWindow1";
                _GUIHUDTimerText.Style = _GUIHUDTimerTextStyle;
                _GUIHUDTimerText.Visible = true;
                _GUIHUDTimerText.Folder = _GUIHUDTimerWindow;

                switch (_tSize)
                {
                    case _textSize.Arial12:
                        _GUIHUDTimerTextStyle.FontType = "arial12";
                        break;
                    case _textSize.Arial14:
                        _GUIHUDTimerTextStyle.FontType = "arial14";
                        break;
                    case _textSize.Arial16:
                        _GUIHUDTimerTextStyle.FontType = "arial16";
                        break;
                    case _textSize.Arial18:
                        _GUIHUDTimerTextStyle.FontType = "arial18";
                        break;
                    case _textSize.Arial20:
                        _GUIHUDTimerTextStyle.FontType = "arial20";
                        break;
                    case _textSize.Arial22:
                        _GUIHUDTimerTextStyle.FontType = "arial22";
                        break;
                    case _textSize.Custom:
                        _GUIHUDTimerTextStyle.FontType = "inertiaData\\fonts\\BPNumbers";
                        break;
                }


                // Takes the stored "leveltime" only when the persistence manager holds something.
                // It writes StartTime itself, so a later CopyTo copies the carried value.
                if (TimerCarriesOver)
                {
                    if (!Game.Instance.PersistenceManager.IsManagerEmpty())
                    {
                        StartTime = Game.Instance.PersistenceManager.GetIntValue("leveltime");

                    }
                }
                CurrentTime = StartTime;

                // Exact type-name match. Any other owner type, including derived ones such as a
                // static or animated sprite, goes through the sprite branch.
                if (Owner.GetType().Name == "T2DSceneObject")
                {
                    _pos = new Vector2((Owner as T2DSceneObject).Position.X, (Owner as T2DSceneObject).Position.Y);
                    _size = new Vector2((Owner as  T2DSceneObject).Size.X,(Owner as T2DSceneObject).Size.Y);
                }
                else // its a sprite
                {
                    T2DSceneObject StatObject = Owner as T2DSceneObject;
                    _pos = new Vector2((StatObject).Position.X, (StatObject).Position.Y);
                    _size = new Vector2((StatObject).Size.X, (StatObject).Size.Y);
                }

                Vector2 fixedCoords = new Vector2();
                
                // Position is the owner's centre, so half the size is subtracted to get the
                // top-left corner before conversion. For example, centre (100,50) and size (40,20)
                // give (80,40).
                fixedCoords = Game.Instance.thisPlatform.ConvertScreenToWorldCoords(new Vector2(_pos.X - (_size.X/2.0f), _pos.Y - (_size.Y/2.0f)));

                _GUIHUDTimerText.Position = new Vector2(fixedCoords.X,fixedCoords.Y);
                _GUIHUDTimerText.Size = new Vector2(_size.X, _size.Y);


                // convert the current time into minutes and seconds and update the associated GUI
                float seconds = CurrentTime % 60;
                float minutes = 0;

                // StartTime equals CurrentTime here because CurrentTime was just set from it. Both
                // halves of the display describe the same value.
                float tempTime = StartTime; 
                // start time is already set by this point.

                while (tempTime >= 0)
                {
                    tempTime -= 60;

                    if (tempTime >= 0)
                    {
                        minutes += 1;
                    }
                }


                string minutesString = "";
                if (minutes <= 9)
                {
                    minutesString = "0" + minutes.ToString();
                }
                else
                {
                    minutesString = minutes.ToString();
                }

                string secondsString = "";
                if (seconds <= 9)
                {
                    secondsString = "0" + seconds.ToString();
                }
                else
                {
                    secondsString = seconds.ToString();
                }

                _GUIHUDTimerText.Text = minutesString + ":" + secondsString;

                // LastTimerState starts equal to TimerState, so no transition is pending. AutoRun
                // then leaves a Created to Running change for the first tick to post.
                TimerState = _enumTimerState.Created;
                LastTimerState = TimerState;
                if (AutoRun)
                {
                    TimerState = _enumTimerState.Running;
                }
            }
        }
        #endregion


        #region Component Polymorphic methods
        //
        // Components
        //


        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            HUD_Timer pComponent = obj as HUD_Timer;
            pComponent.AutoRun = this.AutoRun;
            pComponent.Behavior = this.Behavior;
            pComponent.TimerCarriesOver = this.TimerCarriesOver;
            pComponent.TextSize = this.TextSize;
            pComponent.StartTime = this.StartTime;
            pComponent.EndTime = this.EndTime;
            // Both lists are shared by reference, not copied. Editing one component's list changes
            // the other's.
            pComponent.TimerCallsEvents = this.TimerCallsEvents;
            pComponent.TimerListensFor = this.TimerListensFor;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // On failure no listeners, tick callback or GUI are set up.
            if (!base._OnRegister(owner))
            {
                return false;
            }

            _elapsed = 0.0f;
            // Each listener is a separate object registered with the event manager and is not
            // attached to the owner. _OnUnregister unregisters the set again.
            foreach (HUD_TimerControlEvents Timer in TimerListensFor)
            {
                switch (Timer.ListenFor)
                {
                    case HUD_Timer.HUD_TimerControlEvents._enumTimerEvents.TimerStartEvent:
                         Event_TimerStartListener pStart = new Event_TimerStartListener();
                         pStart.Events.Add(Timer.EventName);
                         pStart.InitTimerStart(owner);
                         _timerListeners.Add(pStart);
                        break;
                    case HUD_Timer.HUD_TimerControlEvents._enumTimerEvents.TimerPauseEvent:
                         Event_TimerPauseListener pPause = new Event_TimerPauseListener();
                         pPause.Events.Add(Timer.EventName);
                         pPause.InitTimerPause(owner);
                         _timerListeners.Add(pPause);
                        break;
                    case HUD_Timer.HUD_TimerControlEvents._enumTimerEvents.TimerEndEvent:
                         Event_TimerStopListener pStop = new Event_TimerStopListener();
                         pStop.Events.Add(Timer.EventName);
                         pStop.InitTimerStop(owner);
                         _timerListeners.Add(pStop);
                        break;
                }
            }

            // Ticking begins before the GUI exists. ProcessTick does nothing until a player actor
            // is found.
            ProcessList.Instance.AddTickCallback(Owner, this);

            CreateHUDTimerGUI();

            // Cleared again in _OnUnregister.
            Game.Instance._hudIsAlive = true;

            return true;
        }

        

        protected override void _OnUnregister()
        {
            base._OnUnregister();

            // Marks the timer Ended so the start and pause handlers leave it alone afterwards.
            if (TimerState != _enumTimerState.Ended)
            {
                TimerState = _enumTimerState.Ended;
            }
            if (_GUIHUDTimerWindow != null)
            {
                _GUIHUDTimerWindow.MarkForDelete = true;
            }
            foreach (Event_ListenerComponent listener in _timerListeners)
            {
                Game.Instance.EventManager.UnregisterListener(listener);
            }
            _timerListeners.Clear();

            Game.Instance._hudIsAlive = false;
        }
        #endregion
    }
}
