using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 30: the starter kit's player (PlayerActorComponent).</summary>
    public class PlayerTestsStarter
    {
        /// <summary>The starter player is a player, the camera follows it and its own controller walks it with the keys.</summary>
        [Fact]
        public void StarterPlayerWalksWithTheKeysUnderTheCamera()
        {
            GameHost.LoadLevel("pl_starter");
            GameHost.Frames(10);
            GameHost.Press(Keys.Right);
            GameHost.Frames(20);
            var hero = GameHost.Run(() => new
            {
                PlayerTests.Obj("hero").Position.X,
                Player = PlayerTests.Obj("hero").TestObjectType(PlatformerData.PlayerObjectType),
                Camera = PlayerTests.Obj("Camera").MountedTo == PlayerTests.Obj("hero")
            });
            GameHost.UnloadAll();
            Xunit.Assert.True(hero.X > 2, "x " + hero.X);
            Xunit.Assert.True(hero.Player && hero.Camera);
        }
    }
}
