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
    
        /// <summary>JOBS 24: a flying patroller flies to one world limit, turns, flies to the other and keeps its height.</summary>
        [Fact]
        public void FlyerPatrolsBetweenItsWorldLimits()
        {
            GameHost.LoadLevel("en_fly");
            float minX = float.MaxValue, maxX = float.MinValue, maxDy = 0;
            for (int i = 0; i < 180; i++)
            {
                GameHost.Frames(1);
                Microsoft.Xna.Framework.Vector2 p = GameHost.Run(() => _find("patroller").Position);
                minX = Math.Min(minX, p.X);
                maxX = Math.Max(maxX, p.X);
                maxDy = Math.Max(maxDy, Math.Abs(p.Y));
            }
            GameHost.UnloadAll();
            Xunit.Assert.Equal(9f, maxX, 2);
            Xunit.Assert.Equal(-9f, minX, 2);
            Xunit.Assert.Equal(0f, maxDy, 2);
        }

        /// <summary>JOBS 24: a random flyer flies both ways at its own height.</summary>
        [Fact]
        public void RandomFlyerFliesBothWays()
        {
            GameHost.LoadLevel("en_fly");
            bool left = false, right = false;
            float maxDy = 0;
            for (int i = 0; i < 900 && !(left && right); i++)
            {
                GameHost.Frames(1);
                Microsoft.Xna.Framework.Vector2 v = GameHost.Run(() => _find("rover").Physics.Velocity);
                left |= v.X < 0;
                right |= v.X > 0;
                maxDy = Math.Max(maxDy, Math.Abs(GameHost.Run(() => _find("rover").Position.Y) + 40));
            }
            GameHost.UnloadAll();
            Xunit.Assert.True(left && right);
            Xunit.Assert.Equal(0f, maxDy, 2);
        }
    }
}
