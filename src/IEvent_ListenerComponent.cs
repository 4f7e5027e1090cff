using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
    /// <summary>
    /// Response signature for an event; self is the listener that received the events.
    /// </summary>
    [TorqueXmlSchemaType]
    public delegate void EventResponseDelegate(IEvent_ListenerComponent self);

    /// <summary>
    /// Implement IEvent_ListenerComponent to listen for events and be able to perform 
    /// functions when the events are triggered.
    /// </summary>
    public interface IEvent_ListenerComponent
    {
        /// <summary>
        /// Receives the queue of event names raised since the last call.
        /// </summary>
        void RespondToEvents(Queue<string> raisedEvents);
        string[] GetRespondingEvents();
    }

}
