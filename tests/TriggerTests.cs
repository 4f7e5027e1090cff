/*
 * Checks how event-posting triggers in the ev_triggers test level react to the player. Each test
 * subscribes to one event name, loads the level and advances a fixed number of frames. Between
 * frame runs it moves the player in or out or posts an event, then compares the first slot of the
 * listener's array, which counts posts, against expected values.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 17: the player of tests/levels/ev_triggers.txscene falls into the triggers at 0 5.</summary>
    public class TriggerTests
    {
        /// <summary>Puts the player elsewhere, as if it walked there.</summary>
        private static void MovePlayer(float x)
        {
            // Only x changes and y stays 5, so x 0 puts the player inside the triggers at 0 5,
            // while -40 and 40 put it elsewhere.
            GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("player").Position = new Vector2(x, 5));
        }

        [Fact]
        public void EventOncePostsOncePerEntry()
        {
            // Staying inside for 30 frames must count one post; leaving and entering again must
            // bring the count to exactly 2.
            int[] heard = EventTests.Listen("ev_once");
            GameHost.LoadLevel("ev_triggers");
            GameHost.Frames(30);
            int firstStay = heard[0];
            MovePlayer(-40);
            GameHost.Frames(3);
            MovePlayer(0);
            GameHost.Frames(3);
            // The level is unloaded before the asserts, so a failing assert still leaves nothing
            // loaded for the next test.
            GameHost.UnloadAll();
            Xunit.Assert.Equal(1, firstStay);
            Xunit.Assert.Equal(2, heard[0]);
        }

        /// <summary>The player staying inside sets the trigger off once; it rearms once the player has been
        /// out for RetriggerTime (0.1: 10 ticks) and fires again on the next entry.</summary>
        [Fact]
        public void EventMultiplePostsOncePerStayAndAgainAfterLeaving()
        {
            int[] heard = EventTests.Listen("ev_multiple");
            GameHost.LoadLevel("ev_triggers");
            GameHost.Frames(40);
            int stay = heard[0];
            MovePlayer(-40);
            // 25 frames outside is more than the 10 ticks of RetriggerTime, so the trigger has
            // rearmed before the player enters again.
            GameHost.Frames(25);
            MovePlayer(0);
            GameHost.Frames(3);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(1, stay);
            Xunit.Assert.Equal(2, heard[0]);
        }

        [Fact]
        public void EventEnterExitPostsOnEnterAndKillsOnExit()
        {
            int[] heard = EventTests.Listen("ev_inside");
            GameHost.LoadLevel("ev_triggers");
            GameHost.Frames(10);
            int inside = heard[0];
            MovePlayer(-40);
            GameHost.Frames(3);
            int leaving = heard[0];
            GameHost.Frames(5);
            GameHost.UnloadAll();
            // After 10 frames inside, at least 5 posts are expected; after leaving, the count must
            // stay frozen for 5 more frames.
            Xunit.Assert.True(inside >= 5);
            Xunit.Assert.Equal(leaving, heard[0]);
        }

        [Fact]
        public void EventTimerPostsRepeatedlyOnceStarted()
        {
            int[] heard = EventTests.Listen("ev_tick");
            GameHost.LoadLevel("ev_triggers");
            GameHost.Frames(10);
            int beforeStart = heard[0];
            EventTests.Post("ev_starttimer");
            GameHost.Frames(20);
            GameHost.UnloadAll();
            // Nothing may arrive before ev_starttimer is posted; 20 frames after it, at least 2
            // ticks are expected.
            Xunit.Assert.Equal(0, beforeStart);
            Xunit.Assert.True(heard[0] >= 2);
        }

        /// <summary>A SelectedOnly trigger is set off by its TriggerWith type and kills permanent events.</summary>
        [Fact]
        public void SelectedOnlyTriggerKillsPermanentEvents()
        {
            int[] heard = EventTests.Listen("ev_held");
            GameHost.LoadLevel("ev_triggers");
            EventTests.Post("ev_held", true);
            GameHost.Frames(3);
            MovePlayer(40);
            GameHost.Frames(3);
            int killed = heard[0];
            GameHost.Frames(3);
            GameHost.UnloadAll();
            // The held event must have posted at least 3 times, and moving the player to x 40 must
            // stop any further posts.
            Xunit.Assert.True(killed >= 3);
            Xunit.Assert.Equal(killed, heard[0]);
        }
    }
}
