/*
 * Posts a list of named events through the game's event manager at set delays after the component
 * is triggered, and can repeat the whole schedule. A trigger runs BeginSchedule, which stamps a
 * start time and registers for ticks. ProcessTick then posts each entry whose delay came due since
 * the previous tick. When all entries are posted, EndSchedule either restarts the clock for
 * another loop or returns to idle, which a negative start time marks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;

using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil;

namespace PlatformerStarter
{
	[TorqueXmlSchemaType]
	public class Event_Delay : Event_ListenerComponent, ITickObject
	{
		
	   public class EventInfo
	   {
	       string _eventName;
	       float _delaySeconds;
	       
	       [TorqueCloneIgnore]
	       public string Event
	       {
	           get { return _eventName; }
	           set {_eventName = value; }
	       }
	       public float Delay
	       {
	           get { return _delaySeconds; }
	           set { _delaySeconds = value; }
	       }
	       
	       public EventInfo()
	       {
	       }
	   }
	
	   	//list of Delayed Events
		List<EventInfo> _listSchedule = new List<EventInfo>();
	
	    // Time in seconds at which to start posting our events.
	    double _startTime = -1.0;
	    /// <summary>
	    /// Elapsed time of the previous processed tick; entries with a delay at or below it were
	    /// already posted, and -1 lets a zero delay fire on the first tick.
	    /// </summary>
	    double _lastDelayTimeExecuted = -1.0;  
	    private int _nLoopsExecuted = 0;
	    /// <summary>
	    /// Number of passes through the schedule; zero or less repeats forever, see EndSchedule.
	    /// </summary>
	    private int _nTimesToLoop = 1;
	    private bool _allowRestart = false;
		
	   [TorqueCloneIgnore]
	   public List<EventInfo> PostedEvents
	   {
	       get { return _listSchedule; }
	       set 
	       { 
	           _listSchedule = value;
	           // ProcessTick stops at the first entry not yet due, so the list must stay in
	           // ascending delay order; entries added through the getter are not re-sorted.
	           _listSchedule.Sort(CompareEvents);
	       }
	   }
	   
	   public int Loops
	   {
	       get { return _nTimesToLoop; }
	       set { _nTimesToLoop = value; }
	   }
	   
	   public bool AllowRestart
	   {
	       get { return _allowRestart; }
	       set { _allowRestart = value; }
	   }
	   
	   [XmlIgnore]
	   public EventResponseDelegate OnTriggered
	   {
	       get { return _onTriggered; }
	       set { _onTriggered = value; }
	   }
	
	   [XmlIgnore]
	   public EventResponseDelegate ReTriggered
	   {
	       get { return _reTriggered; }
	       set { _reTriggered = value; }
	   }
	
	   [XmlIgnore]
	   public EventResponseDelegate UnTriggered
	   {
	       get { return _unTriggered; }
	       set { _unTriggered = value; }
	   }
	   
	   public Event_Delay()
	   {
	       _listSchedule.Sort(CompareEvents);
	       OnTriggered = BeginSchedule;
	   }
	   
	   public override void CopyTo(TorqueComponent obj)
	   {
	       base.CopyTo(obj);
	       Event_Delay delay = obj as Event_Delay;
	       // The copy keeps its own BeginSchedule, not the one of this component.
	       delay.OnTriggered = delay.BeginSchedule;
	       // The copy gets the same list object, not a new one, and that list is sorted again.
	       delay.PostedEvents = PostedEvents;
	       delay.Loops = Loops;
	       delay.AllowRestart = AllowRestart;
	   }
	   
	   public virtual void ProcessTick(Move move, float elapsed)
	    {
	        if (_startTime < 0) return;
	   
	        double time = GetTimeSeconds() - _startTime;
	   
	        // Skips a tick when no time has passed since the previous one, so no entry is posted
	        // twice at the same time.
	        if (time <= _lastDelayTimeExecuted) return;
	
	        bool finished = true;
	
	        // Example: with delays 0.5 and 1.0, a tick at 0.6 posts the first and stops at the
	        // second; a tick at 1.2 skips the first (not above 0.6), posts the second and
	        // finishes. An empty list finishes on its first tick.
	        foreach (EventInfo eventInfo in _listSchedule)
	        {
	            // A negative delay is clamped to zero in the stored entry itself.
	            if(eventInfo.Delay < 0) 
	                eventInfo.Delay = 0;
	                
	            if (eventInfo.Delay <= time)
	            {
	                if (eventInfo.Delay > _lastDelayTimeExecuted)
	                {
	                    Game.Instance.EventManager.PostEvent(eventInfo.Event);
	                }
	            }
	            else
	            {
	                finished = false;
	                break;
	            }
	        }		
	        _lastDelayTimeExecuted = time;
	   
	        if (finished)
	        {
	            // EndSchedule does not remove the tick callback; the idle start time makes later
	            // ticks return early.
	            EndSchedule();
	        }
	    }
	   
	    public virtual void InterpolateTick(float k) {}
	   
	    protected void BeginSchedule(IEvent_ListenerComponent self)
	    {
	        // While a schedule runs, another trigger is ignored unless AllowRestart is set, in
	        // which case the clock and loop count start over.
	        if (_startTime >= 0 && !_allowRestart)
	            return;
	   
	        _startTime = GetTimeSeconds();
	        _lastDelayTimeExecuted = -1;
	   		   
	        _nLoopsExecuted = 0;
	        ProcessList.Instance.AddTickCallback(Owner, this);
	    }
	   
	    protected void EndSchedule()
	    {
	        _nLoopsExecuted++;
	   
	        // Example: with Loops 2, the first finish gives a count of 1 and restarts; the second
	        // gives 2 and goes idle.
	        if (_nTimesToLoop <= 0 || 
	            _nLoopsExecuted < _nTimesToLoop)
	        {
	            _startTime = GetTimeSeconds();
	            _lastDelayTimeExecuted = -1;
	            return;
	        }
	   
	        _startTime = -1;
	        _lastDelayTimeExecuted = -1;
	        _nLoopsExecuted = 0;
	    }
	   
	    protected double GetTimeSeconds()
	    {
	        return TorqueEngineComponent.Instance.GameTime.TotalGameTime.TotalSeconds;
	    }
	   
	    static private int CompareEvents(EventInfo info1, EventInfo info2)
	    {
	        // Sorts ascending by delay; equal delays compare as 0, and List.Sort does not keep
	        // their relative order.
	        if (info1.Delay < info2.Delay)
	            return -1;
	        if (info1.Delay > info2.Delay)
	            return 1;
	
	        return 0;
	    }
	}
}
