using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework.Input;

namespace PlatformerStarter
{
    
	/// <summary>
	/// Central event hub, ticked by the process list. Every tick, each listener receives one queue
	/// holding the pending events followed by all permanent events.
	/// </summary>
	public class EventManager : TorqueObject, ITickObject
    {
        Queue<string> _pendingEvents = new Queue<string>();
        List<string> _permanentEvents = new List<string>();
		List<IEvent_ListenerComponent> _listEventListeners = new List<IEvent_ListenerComponent>();
		List<IEvent_ListenerComponent> _removeEventListeners = new List<IEvent_ListenerComponent>();
		
        public EventManager()
        {
            // Registers itself for ticks in its constructor, so just creating an instance starts
            // dispatching.
            ProcessList.Instance.AddTickCallback(this, this);
        }
		
		/// <summary>
        /// Post an event to the EventManager.  This could be something like:
        /// eventManager.PostEvent("Dead");
        /// </summary>
        /// <param name="eventName">Name of the event to post.</param>
        public void PostEvent(string eventName)
        {
            PostEvent(eventName, false);
        }

        /// <summary>
        /// Post an event to the EventManager. if <param name="isPermanent"> is true, then the
        /// event will stick around forever, until kill permanent event is called.  
        /// </summary>
        /// <param name="eventName">Name of the event to post</param>
        /// <param name="isPermanent">If true, then the event will stick around for ever, 
        /// until killpermanentevent is called.  If false the event will be removed after 
        /// it is first dispatched.</param>
        public void PostEvent(string eventName, bool isPermanent)
        {
            if (isPermanent)
            {
                if (!_permanentEvents.Contains(eventName))
                {
                    _permanentEvents.Add(eventName);
                }
            }
            else
            {
                // Duplicates are dropped, so a one-shot event posted several times in one tick is
                // delivered once. A permanent event is kept at most once.
                if (!_pendingEvents.Contains(eventName))
                {
                    _pendingEvents.Enqueue(eventName);
                }
			}
            DevConsole.Log("Event '" + eventName + " ' posted.");
        }

        /// <summary>
        /// Call to remove permanent events from the event manager. 
        /// This would likely be something like the jump rules never changing.  
        /// If this function is called and no events are present, this function will return, no worries.
        /// </summary>
        /// <param name="eventName">The event name to shut off.</param>
		public void KillPermanentEvent(string eventName)
        {
            if (_permanentEvents.Contains(eventName))
            {
                _permanentEvents.Remove(eventName);
            }
        }
		
		/// <summary>
        /// Call to register with the event manager.  
        /// </summary>
        /// <param name="listener">The event listener to add.</param>
		public void RegisterListener(IEvent_ListenerComponent listener)
        {
            // No duplicate check is made. A listener registered twice gets every event twice, and
            // a single unregister removes only one of the copies.
            _listEventListeners.Add(listener);
        }
		/// <summary>
        /// Tell the event manager that we no longer wish to be registered with it and
        /// do not need to recieve messages.
        /// </summary>
        /// <param name="listener">The event listener to remove.</param>
        public void UnregisterListener(IEvent_ListenerComponent listener)
        {
            // Removal is deferred to the next tick, so a listener can unregister itself while the
            // listener list is being enumerated during dispatch.
            _removeEventListeners.Add(listener);
        }
		/// <summary>
        /// Call to determine if a given component is already registered with the event manager.
        /// </summary>
        /// <param name="listener">The event listener to look for.</param>
        public bool HasListener(IEvent_ListenerComponent listener)
        {
            return _listEventListeners.Contains(listener);
        }
		
		/// <summary>
        /// Call to clear all listeners from the event manager.
		/// Edit: The Event manager does not respond kindly to having lists cleared.
		///       There be dragons here.
        /// </summary>
        public void ClearAllListeners()
        {
            // Unlike unregistering, this clears the list at once. Calling it from inside a
            // RespondToEvents would modify the list during the foreach in DispatchMessages and
            // throw.
            _listEventListeners.Clear();
        }
		
		/// <summary>
        /// Call to return the listeners registered to the event manager.
        /// This could be used to perform bulk operations with the listeners.
        /// </summary>
        public IEvent_ListenerComponent[] GetListeners()
        {
            return _listEventListeners.ToArray();
        }

        // Inherited From ITickObject
        public virtual void ProcessTick(Move move, float elapsed)
        {
            // Deferred removals are applied before dispatch, so a listener that unregistered last
            // tick gets no events this tick.
            if (_removeEventListeners.Count != 0)
            {
                foreach (IEvent_ListenerComponent listener in _removeEventListeners)
                {
                    _listEventListeners.Remove(listener);
                }
                _removeEventListeners.Clear();
            }
            DispatchMessages();
        }

        public virtual void InterpolateTick(float k)
        {
        }

        public virtual void DispatchMessages()
        {
            // The pending queue is copied and cleared before dispatch, so events posted by
            // listeners during dispatch wait until the next tick.
            Queue<string> tempPendingEvents = new Queue<string>(_pendingEvents);
            _pendingEvents.Clear();

            foreach (string s in _permanentEvents)
            {
                tempPendingEvents.Enqueue(s);
            }

            // All listeners share one queue instance. A listener that dequeues from it changes
            // what later listeners see.
            foreach (IEvent_ListenerComponent element in _listEventListeners)
            {
                element.RespondToEvents(tempPendingEvents);
            }
        }
    }
}
