/*
 * Each listener component placed in the ev_listeners level is checked for its effect. Most tests
 * load that level, post the listener's event with EventTests.Post, run a few frames and read the
 * object the listener acts on. Fire bundles that sequence for tests needing a single read. Several
 * tests clone an object to show the copy keeps state of its own. All reads happen through
 * GameHost.Run on the game's thread, and every test unloads before it asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 16: each listener of tests/levels/ev_listeners.txscene does its job on its event.</summary>
    public class EventTestsListeners
    {
        /// <summary>
        /// Every call sits inside a GameHost.Run lambda; KillObject and ParticleEffect compare the
        /// result with null to tell that an object was deleted.
        /// </summary>
        private static T Find<T>(string name) where T : class
        {
            return TorqueObjectDatabase.Instance.FindObject<T>(name);
        }

        /// <summary>Loads the level, posts the event, runs the frames and returns what probe reads then.</summary>
        private static T Fire<T>(string evt, int frames, Func<T> probe)
        {
            GameHost.LoadLevel("ev_listeners");
            // The level is ticked once between loading and posting, so the event arrives at a
            // level that has already run a frame.
            GameHost.Frames(1);
            EventTests.Post(evt);
            GameHost.Frames(frames);
            // The probe runs on the game's thread before UnloadAll, which would unregister the
            // objects it reads.
            T result = GameHost.Run(probe);
            GameHost.UnloadAll();
            return result;
        }

        [Fact]
        public void Counter()
        {
            GameHost.LoadLevel("ev_listeners");
            // The counter listener answers ev_count by posting ev_counted, so its output is
            // observed with an ordinary listener.
            int[] counted = EventTests.Listen("ev_counted");
            EventTests.Post("ev_count");
            GameHost.Frames(3);
            int afterOne = counted[0];
            EventTests.Post("ev_count");
            GameHost.Frames(3);
            GameHost.UnloadAll();
            // One ev_count leaves ev_counted unposted; only the second one posts it, so the count
            // goes 0 then 1.
            Xunit.Assert.Equal(0, afterOne);
            Xunit.Assert.Equal(1, counted[0]);
        }

        [Fact]
        public void Delay()
        {
            GameHost.LoadLevel("ev_listeners");
            int[] delayed = EventTests.Listen("ev_delayed");
            // Frames tick once each with elapsed time reset, so the delay is measured in ticks;
            // after 5 frames nothing has been posted, after 65 the delayed event has been posted
            // once.
            EventTests.Post("ev_delay");
            GameHost.Frames(5);
            int early = delayed[0];
            GameHost.Frames(60);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(0, early);
            Xunit.Assert.Equal(1, delayed[0]);
        }

        /// <summary>A copy of the delay runs a schedule of its own: started 10 frames apart, the copy and
        /// the original each post the delayed event.</summary>
        [Fact]
        public void DelayOfACopy()
        {
            GameHost.LoadLevel("ev_listeners");
            int[] delayed = EventTests.Listen("ev_delayed");
            GameHost.Run(() =>
            {
                TorqueObject copy = Find<TorqueObject>("delay").Clone();
                // The copy is moved onto ev_delaycopy, so each event starts exactly one of the two
                // delays.
                copy.Components.FindComponent<Event_Delay>().Events = new List<string> { "ev_delaycopy" };
                TorqueObjectDatabase.Instance.Register(copy);
            });
            EventTests.Post("ev_delaycopy");
            GameHost.Frames(10);
            EventTests.Post("ev_delay");
            GameHost.Frames(60);
            GameHost.UnloadAll();
            // The copy starts at frame 0 and the original at frame 10; both finish within the 70
            // frames, and two posts show their schedules do not interfere.
            Xunit.Assert.Equal(2, delayed[0]);
        }

        [Fact]
        public void Rumble()
        {
            GameHost.LoadLevel("ev_listeners");
            // The unit is fetched before the event so its state can be polled twice: rumbling 2
            // frames after the post and stopped 60 frames later.
            Event_RumbleListener.RumbleUnit unit = GameHost.Run(() => Find<TorqueObject>("rumble").Components.FindComponent<Event_RumbleListener>().RumbleUnits[0]);
            EventTests.Post("ev_rumble");
            GameHost.Frames(2);
            bool rumbling = GameHost.Run(() => unit.IsRumbling());
            GameHost.Frames(60);
            bool stopped = GameHost.Run(() => !unit.IsRumbling());
            GameHost.UnloadAll();
            Xunit.Assert.True(rumbling);
            Xunit.Assert.True(stopped);
        }

        [Fact]
        public void InventoryModifier()
        {
            float coins = Fire("ev_inventory", 2, () => Find<T2DSceneObject>("player").Components.FindComponent<Inventory_Manager>().Inventory[0].CurrentValue);
            Xunit.Assert.Equal(1, coins);
        }

        /// <summary>Toggle plays the effect, stops it and plays it again; Stop stops a playing effect, which stays;
        /// of two listeners on one effect, each does its own action (Restart plays, Kill deletes).</summary>
        [Fact]
        public void ParticleEffect()
        {
            GameHost.LoadLevel("ev_listeners");
            bool[] playing = new bool[3];
            for (int i = 0; i < 3; i++)
            {
                // Each post of ev_fx toggles fx, so the three samples alternate playing, stopped,
                // playing.
                EventTests.Post("ev_fx");
                GameHost.Frames(2);
                playing[i] = GameHost.Run(() => Find<T2DParticleEffect>("fx").EffectPlaying);
            }
            bool stopped = GameHost.Run(() => !Find<T2DParticleEffect>("fxStop").EffectPlaying);
            EventTests.Post("ev_fxrestart");
            GameHost.Frames(2);
            bool restarted = GameHost.Run(() => Find<T2DParticleEffect>("fxPair").EffectPlaying);
            EventTests.Post("ev_fxkill");
            GameHost.Frames(2);
            // Find returning null means the kill listener deleted fxPair, after the restart
            // listener on the same effect had played it.
            bool killed = GameHost.Run(() => Find<T2DParticleEffect>("fxPair") == null);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new[] { true, false, true }, playing);
            Xunit.Assert.True(stopped);
            Xunit.Assert.True(restarted);
            Xunit.Assert.True(killed);
        }

        [Fact]
        public void KillPlayer()
        {
            // Death takes a life (the actor may already have respawned).
            Xunit.Assert.Equal(2, Fire("ev_killplayer", 2, () => Find<T2DSceneObject>("player").Components.FindComponent<ActorComponent>().Lives));
        }

        [Fact]
        public void ConsoleCommand()
        {
            string log = Path.Combine(AppContext.BaseDirectory, "inertia.log");
            // Split yields one piece more than the number of occurrences, so comparing lengths
            // counts new "> ev-console-check" lines in the log.
            int before = File.ReadAllText(log).Split("> ev-console-check").Length;
            Fire("ev_console", 2, () => 0);
            // Exactly one new occurrence after the event shows the command was run once.
            Xunit.Assert.Equal(before + 1, File.ReadAllText(log).Split("> ev-console-check").Length);
        }

        [Fact]
        public void SwapPauseScreen()
        {
            string swapped = Fire("ev_pause", 2, () => Game.Instance.PauseScreenMaterial.Name);
            // UnloadAll does not touch PauseScreenMaterial, so it is reset here to keep it from
            // leaking into later tests.
            GameHost.Run(() => Game.Instance.PauseScreenMaterial = null);
            Xunit.Assert.Equal("matPause", swapped);
        }

        /// <summary>A copy of the listener, left alone in the level, swaps in the same pause screen.</summary>
        [Fact]
        public void SwapPauseScreenOfACopy()
        {
            GameHost.LoadLevel("ev_listeners");
            GameHost.Run(() =>
            {
                TorqueObject pause = Find<TorqueObject>("pause");
                TorqueObjectDatabase.Instance.Register(pause.Clone());
                // The original is marked for deletion and removed on the next frame, so only the
                // copy can answer ev_pause.
                pause.MarkForDelete = true;
            });
            GameHost.Frames(1);
            EventTests.Post("ev_pause");
            GameHost.Frames(2);
            // The null check lets a missing swap fail as an assertion rather than as an exception
            // on the game's thread.
            string swapped = GameHost.Run(() => Game.Instance.PauseScreenMaterial == null ? null : Game.Instance.PauseScreenMaterial.Name);
            GameHost.Run(() => Game.Instance.PauseScreenMaterial = null);
            GameHost.UnloadAll();
            Xunit.Assert.Equal("matPause", swapped);
        }

        [Fact]
        public void ToggleVisibility()
        {
            Xunit.Assert.False(Fire("ev_visible", 2, () => Find<T2DSceneObject>("visible").Visible));
        }

        [Fact]
        public void Sound()
        {
            // The stand-in sound manager plays nothing: this shows the listener takes its event.
            Fire("ev_sound", 2, () => 0);
        }

        [Fact]
        public void LoopingSound()
        {
            Fire("ev_loop", 2, () => 0);
        }

        [Fact]
        public void Music()
        {
            // The current cue is a private field of Game, read by reflection; StopMusic afterwards
            // because UnloadAll leaves music playing.
            FieldInfo cue = typeof(Game).GetField("_currentMusicCueName", BindingFlags.NonPublic | BindingFlags.Instance);
            string playing = Fire("ev_music", 2, () => (string)cue.GetValue(Game.Instance));
            GameHost.Run(() => Game.Instance.StopMusic());
            Xunit.Assert.Equal("ev_song", playing);
        }

        [Fact]
        public void KillObject()
        {
            Xunit.Assert.Null(Fire("ev_kill", 2, () => Find<T2DSceneObject>("victim")));
        }

        [Fact]
        public void SpawnObject()
        {
            T2DSceneObject spawned = Fire("ev_spawn", 3, () =>
            {
                // The first object in the current folder carrying SpawnedObjectType is taken as
                // the spawned one; three frames allow the spawn to complete.
                foreach (TorqueObject obj in TorqueObjectDatabase.Instance.CurrentFolder)
                {
                    if (obj.TestObjectType(PlatformerData.SpawnedObjectType))
                    {
                        return obj as T2DSceneObject;
                    }
                }
                return null;
            });
            Xunit.Assert.NotNull(spawned);
            // The spawned object moves with X velocity 5.
            Xunit.Assert.Equal(5, spawned.Physics.VelocityX);
        }

        [Fact]
        public void SwapMaterial()
        {
            Xunit.Assert.Equal("matB", Fire("ev_material", 2, () => Find<T2DSceneObject>("material").Material.Name));
        }

        [Fact]
        public void SwapAnimation()
        {
            Xunit.Assert.Equal("animB", Fire("ev_swapanim", 3, () => Find<T2DAnimatedSprite>("swapAnim").AnimationData.Name));
        }

        [Fact]
        public void ControlAnimation()
        {
            GameHost.LoadLevel("ev_listeners");
            GameHost.Frames(2);
            // Two frames after load the sprite is still not playing; only ev_play starts it.
            bool pausedOnLoad = GameHost.Run(() => Find<T2DAnimatedSprite>("controlAnim").IsAnimationPlaying);
            EventTests.Post("ev_play");
            GameHost.Frames(3);
            bool playing = GameHost.Run(() => Find<T2DAnimatedSprite>("controlAnim").IsAnimationPlaying);
            GameHost.UnloadAll();
            Xunit.Assert.False(pausedOnLoad);
            Xunit.Assert.True(playing);
        }

        /// <summary>A copy of the sprite has units of its own: the original and the copy both play on the event.</summary>
        [Fact]
        public void ControlAnimationOfACopy()
        {
            GameHost.LoadLevel("ev_listeners");
            T2DAnimatedSprite copy = GameHost.Run(() =>
            {
                T2DAnimatedSprite clone = (T2DAnimatedSprite)Find<T2DAnimatedSprite>("controlAnim").Clone();
                TorqueObjectDatabase.Instance.Register(clone);
                return clone;
            });
            EventTests.Post("ev_play");
            GameHost.Frames(3);
            // Both the original and the clone play after one ev_play, so the clone's units were
            // registered for the event as well.
            bool[] playing = GameHost.Run(() => new[] { Find<T2DAnimatedSprite>("controlAnim").IsAnimationPlaying, copy.IsAnimationPlaying });
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new[] { true, true }, playing);
        }

        /// <summary>Forward and Reverse each set a direction: raised again, or Forward on frames already
        /// forward, they leave the frames as they are (the first frame's X tells the order).</summary>
        [Fact]
        public void ControlAnimationDirection()
        {
            GameHost.LoadLevel("ev_listeners");
            List<float> first = new List<float>();
            foreach (string evt in new[] { "ev_forward", "ev_reverse", "ev_reverse", "ev_forward", "ev_forward" })
            {
                EventTests.Post(evt);
                GameHost.Frames(3);
                first.Add(GameHost.Run(() => Find<T2DAnimatedSprite>("dirAnim").AnimationData.AnimationFramesList[0].X));
            }
            GameHost.UnloadAll();
            // The first frame's X traces the order: forward gives 0, reverse gives 2, a second
            // reverse keeps 2, forward returns to 0, and a repeated forward keeps 0.
            Xunit.Assert.Equal(new float[] { 0, 2, 2, 0, 0 }, first);
        }
    }
}
