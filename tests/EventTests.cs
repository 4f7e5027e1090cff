/*
 * These tests exercise the game's event manager from the test thread. Each test registers
 * listeners or loads a level, posts events through GameHost.Run and advances the game with
 * GameHost.Frames. It then reads counters or lists filled by callbacks on the game's thread.
 * GameHost.UnloadAll runs before the asserts, so a failing assertion still leaves no loaded
 * objects or registered listeners for the next test. Listen and Post are shared with
 * EventTestsListeners.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using Xunit;

namespace PlatformerStarter.Tests
{
    public class EventTests
    {
        /// <summary>
        /// Registers a listener for these events with the game's event manager; the returned box
        /// counts the dispatches in which they were raised (OnTriggered and ReTriggered).
        /// </summary>
        public static int[] Listen(params string[] events)
        {
            // The counter is a one-element array, so the caller keeps seeing the increments made
            // on the game's thread after Listen has returned; a returned int would be a copy
            // frozen at zero.
            int[] count = new int[1];
            // Registration happens inside GameHost.Run, so it is done on the game's thread and
            // finished before Listen returns.
            GameHost.Run(() =>
            {
                Event_ListenerComponent listener = new Event_ListenerComponent();
                listener.Events = new List<string>(events);
                // Both callbacks feed one counter, so a permanent event adds one per tick it is
                // dispatched on, not only on the first.
                listener.OnTriggered = self => count[0]++;
                listener.ReTriggered = self => count[0]++;
                Game.Instance.EventManager.RegisterListener(listener);
            });
            return count;
        }

        public static void Post(string name, bool permanent = false)
        {
            // Posting only queues the event; OneShotEventIsDispatchedOnNextTickOnce shows nothing
            // reaches a listener until the next frame.
            GameHost.Run(() => Game.Instance.EventManager.PostEvent(name, permanent));
        }

        /// <summary>JOBS 15: a one-shot event reaches its listener on the next tick, once.</summary>
        [Fact]
        public void OneShotEventIsDispatchedOnNextTickOnce()
        {
            int[] heard = Listen("ev_hub");
            Post("ev_hub");
            Post("ev_hub");
            // This is read before any frame runs, so a zero here shows PostEvent does not dispatch
            // synchronously.
            int before = heard[0];
            GameHost.Frames(1);
            int after = heard[0];
            GameHost.Frames(5);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(0, before);
            // Two posts of the same one-shot event before one tick give one dispatch, not two, and
            // the five later frames add nothing.
            Xunit.Assert.Equal(1, after);
            Xunit.Assert.Equal(1, heard[0]);
        }

        [Fact]
        public void PermanentEventIsDispatchedEveryTickUntilKilled()
        {
            int[] heard = Listen("ev_forever");
            Post("ev_forever", true);
            GameHost.Frames(3);
            int whileAlive = heard[0];
            GameHost.Run(() => Game.Instance.EventManager.KillPermanentEvent("ev_forever"));
            GameHost.Frames(3);
            GameHost.UnloadAll();
            // Three ticks with a live permanent event give at least one dispatch each; ">=" leaves
            // room for any dispatch on the tick of posting.
            Xunit.Assert.True(whileAlive >= 3);
            // An unchanged count over three more frames shows KillPermanentEvent stops dispatch.
            Xunit.Assert.Equal(whileAlive, heard[0]);
        }

        [Fact]
        public void UnregisterIsDeferredToTheNextTick()
        {
            // Slot 0 counts the listener removed before any tick; slot 1 counts the listener that
            // removes itself from its own callback.
            int[] heard = new int[2];
            bool listedUntilTick = GameHost.Run(() =>
            {
                EventManager events = Game.Instance.EventManager;
                Event_ListenerComponent gone = new Event_ListenerComponent();
                gone.Events = new List<string> { "ev_bye" };
                gone.OnTriggered = self => heard[0]++;
                events.RegisterListener(gone);
                events.UnregisterListener(gone);
                // This one leaves from inside its own callback, during the dispatch loop.
                Event_ListenerComponent leaving = new Event_ListenerComponent();
                leaving.Events = new List<string> { "ev_bye" };
                leaving.OnTriggered = self => { heard[1]++; events.UnregisterListener(self); };
                leaving.ReTriggered = leaving.OnTriggered;
                events.RegisterListener(leaving);
                events.PostEvent("ev_bye", true);
                // Still true right after UnregisterListener in the same call, so removal is
                // deferred until the event manager next ticks.
                return events.HasListener(gone);
            });
            GameHost.Frames(3);
            GameHost.Run(() => Game.Instance.EventManager.KillPermanentEvent("ev_bye"));
            GameHost.UnloadAll();
            Xunit.Assert.True(listedUntilTick);
            // The deferred removal of gone takes effect before the event's first dispatch, so it
            // never hears ev_bye.
            Xunit.Assert.Equal(0, heard[0]);
            // One call across three ticks of a permanent event: the self-removal inside the
            // dispatch loop holds before the next tick.
            Xunit.Assert.Equal(1, heard[1]);
        }

        /// <summary>A listener in a level registers with the event manager and leaves it when its object goes.</summary>
        [Fact]
        public void LevelListenerRegistersAndUnregisters()
        {
            GameHost.LoadLevel("ev_listeners");
            bool listed = GameHost.Run(() => Game.Instance.EventManager.HasListener(
                TorqueObjectDatabase.Instance.FindObject("counter").Components.FindComponent<Event_CounterListener>()));
            Event_CounterListener counter = GameHost.Run(() =>
            {
                TorqueObject owner = TorqueObjectDatabase.Instance.FindObject("counter");
                owner.MarkForDelete = true;
                // The component is returned as well, so HasListener can still be asked about it
                // once its object has left the database.
                return owner.Components.FindComponent<Event_CounterListener>();
            });
            // The marked object is removed on a later tick, and its listener leaves the manager
            // with it.
            GameHost.Frames(2);
            bool listedAfterUnload = GameHost.Run(() => Game.Instance.EventManager.HasListener(counter));
            GameHost.UnloadAll();
            Xunit.Assert.True(listed);
            Xunit.Assert.False(listedAfterUnload);
        }

        [Fact]
        public void ListenerTriggersOnAnyOrOnAllOfItsEvents()
        {
            int[] any = Listen("ev_a", "ev_b");
            // Built inline because Listen cannot set TriggerWhenALLEventsRaised.
            int[] all = GameHost.Run(() =>
            {
                int[] count = new int[1];
                Event_ListenerComponent listener = new Event_ListenerComponent();
                listener.Events = new List<string> { "ev_a", "ev_b" };
                listener.TriggerWhenALLEventsRaised = true;
                listener.OnTriggered = self => count[0]++;
                Game.Instance.EventManager.RegisterListener(listener);
                return count;
            });
            Post("ev_a");
            GameHost.Frames(2);
            int allOnOne = all[0];
            Post("ev_a");
            Post("ev_b");
            GameHost.Frames(2);
            GameHost.UnloadAll();
            // The any-listener counts 1 for ev_a alone, then 1 more when ev_a and ev_b arrive on
            // the same tick, giving 2.
            Xunit.Assert.Equal(2, any[0]);
            // ev_a alone is not enough for the all-listener; it counts only once both are raised,
            // giving all[0] = 1.
            Xunit.Assert.Equal(0, allOnOne);
            Xunit.Assert.Equal(1, all[0]);
        }

        [Fact]
        public void ListenerIsTriggeredReTriggeredThenUnTriggered()
        {
            List<string> calls = new List<string>();
            GameHost.Run(() =>
            {
                Event_ListenerComponent listener = new Event_ListenerComponent();
                listener.Events = new List<string> { "ev_state" };
                listener.OnTriggered = self => calls.Add("on");
                listener.ReTriggered = self => calls.Add("re");
                listener.UnTriggered = self => calls.Add("un");
                Game.Instance.EventManager.RegisterListener(listener);
                // The permanent event is posted in the same call as registration, so the listener
                // sees it from its first dispatch.
                Game.Instance.EventManager.PostEvent("ev_state", true);
            });
            GameHost.Frames(2);
            GameHost.Run(() => Game.Instance.EventManager.KillPermanentEvent("ev_state"));
            GameHost.Frames(2);
            GameHost.UnloadAll();
            Xunit.Assert.Equal("on", calls[0]);
            Xunit.Assert.Equal("re", calls[1]);
            Xunit.Assert.Equal("un", calls[calls.Count - 1]);
            // Apart from any number of "re" entries, only two entries exist: the single "on" first
            // and the single "un" last, after KillPermanentEvent.
            Xunit.Assert.Equal(2, calls.FindAll(c => c != "re").Count);
        }
    }
}
