using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Xunit;

namespace PlatformerStarter.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void PlayerLandsOnPlatform()
        {
            GameHost.LoadLevel("smoke");
            GameHost.Frames(120);
            float y = GameHost.Run(() => TorqueObjectDatabase.Instance.FindObject<T2DSceneObject>("player").Position.Y);
            GameHost.UnloadAll();
            Xunit.Assert.InRange(y, 4.5f, 5.5f);
        }
    }
}
