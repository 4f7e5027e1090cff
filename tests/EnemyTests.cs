/*
 * Enemy movement tests sample an enemy's position or velocity after every single frame and keep
 * the extremes reached. They then assert on those extremes and on the final position and
 * direction. Each test unloads the level before asserting.
 */
using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Xunit;

namespace PlatformerStarter.Tests
{
    public class EnemyTests
    {
        private static T2DSceneObject _find(string name)
        {
            return TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>(name);
        }

        /// <summary>JOBS 24: a patrolling walker walks to a wall, turns there and walks back.</summary>
        [Fact]
        public void WalkerPatrolsAndTurnsAtAWall()
        {
            GameHost.LoadLevel("en_walk");
            // The peak X seen over 180 frames: a peak between 11 and 12.5 shows the walker stopped
            // at the wall, and a final X at least 5 below the peak shows it walked back.
            float maxX = float.MinValue;
            for (int i = 0; i < 180; i++)
            {
                GameHost.Frames(1);
                maxX = Math.Max(maxX, GameHost.Run(() => _find("walker").Position.X));
            }
            float x = GameHost.Run(() => _find("walker").Position.X);
            Actor_AIComponent._enumAIDirection dir = GameHost.Run(() => _find("walker").Components.FindComponent<Actor_AIWalk>().CurrentDirection);
            GameHost.UnloadAll();
            Xunit.Assert.InRange(maxX, 11f, 12.5f);
            Xunit.Assert.True(x < maxX - 5, "x=" + x);
            Xunit.Assert.Equal(Actor_AIComponent._enumAIDirection.Left, dir);
        }
    
        /// <summary>A walker with world limits turns at its left limit and faces right.</summary>
        [Fact]
        public void WalkerTurnsAtItsWorldLimit()
        {
            // The limited walker's lowest X must equal -48 to two decimal places, which shows it
            // stops exactly at its limit and does not pass it.
            GameHost.LoadLevel("en_walk");
            float minX = float.MaxValue;
            for (int i = 0; i < 150; i++)
            {
                GameHost.Frames(1);
                minX = Math.Min(minX, GameHost.Run(() => _find("limited").Position.X));
            }
            float x = GameHost.Run(() => _find("limited").Position.X);
            Actor_AIComponent._enumAIDirection dir = GameHost.Run(() => _find("limited").Components.FindComponent<Actor_AIWalk>().CurrentDirection);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(-48f, minX, 2);
            Xunit.Assert.True(x > minX + 5, "x=" + x);
            Xunit.Assert.Equal(Actor_AIComponent._enumAIDirection.Right, dir);
        }

        /// <summary>
        /// JOBS 24: a flying patroller flies to one side, turns at its world limit or at a wall,
        /// flies to the other side and keeps its height.
        /// </summary>
        [Theory]
        [InlineData("patroller")]
        [InlineData("waller")]
        public void FlyerPatrolsAndTurns(string name)
        {
            GameHost.LoadLevel("en_fly");
            // The starting Y is the baseline; maxDy is the largest vertical drift from it over 180
            // frames, which must round to 0.
            float y0 = GameHost.Run(() => _find(name).Position.Y);
            float minX = float.MaxValue, maxX = float.MinValue, maxDy = 0;
            for (int i = 0; i < 180; i++)
            {
                GameHost.Frames(1);
                Microsoft.Xna.Framework.Vector2 p = GameHost.Run(() => _find(name).Position);
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                maxDy = Math.Max(maxDy, Math.Abs(p.Y - y0));
            }
            GameHost.UnloadAll();
            Xunit.Assert.Equal(9f, maxX, 1);
            Xunit.Assert.Equal(-9f, minX, 1);
            Xunit.Assert.Equal(0f, maxDy, 2);
        }

        /// <summary>JOBS 24: a random flyer flies both ways at its own height.</summary>
        [Fact]
        public void RandomFlyerFliesBothWays()
        {
            GameHost.LoadLevel("en_fly");
            bool left = false, right = false;
            float maxDy = 0;
            // The loop ends as soon as both a negative and a positive X velocity have been seen,
            // or after 900 frames.
            for (int i = 0; i < 900 && !(left && right); i++)
            {
                GameHost.Frames(1);
                Microsoft.Xna.Framework.Vector2 v = GameHost.Run(() => _find("rover").Physics.Velocity);
                left |= v.X < 0;
                right |= v.X > 0;
                // Adding 40 measures the drift from Y of -40, the height the rover is expected to
                // hold.
                maxDy = Math.Max(maxDy, Math.Abs(GameHost.Run(() => _find("rover").Position.Y) + 40));
            }
            GameHost.UnloadAll();
            Xunit.Assert.True(left && right);
            Xunit.Assert.Equal(0f, maxDy, 2);
        }
    }
}
