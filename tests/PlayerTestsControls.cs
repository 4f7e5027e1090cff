using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PlatformerStarter.Tests
{
    /// <summary>JOBS 22: the player controller turns keys into the actor's moves and actions.</summary>
    public class PlayerTestsControls
    {
        /// <summary>The default keys: Right walks right, Down with Space drops through the ledge below.</summary>
        [Fact]
        public void DefaultKeysMoveAndJumpDown()
        {
            GameHost.LoadLevel("pl_move");
            GameHost.Frames(10);
            GameHost.Press(Keys.Right);
            GameHost.Frames(20);
            float x = GameHost.Run(() => PlayerTests.Obj("player").Position.X);
            GameHost.Press(Keys.Down, Keys.Space);
            GameHost.Frames(30);
            float y = GameHost.Run(() => PlayerTests.Obj("player").Position.Y);
            GameHost.UnloadAll();
            Xunit.Assert.True(x > 3, "x " + x);
            Xunit.Assert.True(y > 12, "y " + y);
        }

        /// <summary>A level's control config binds its own keys; with the PC defaults off, the default keys do nothing.</summary>
        [Fact]
        public void RemappedKeysReplaceTheDefaults()
        {
            GameHost.LoadLevel("pl_controls");
            GameHost.Frames(10);
            GameHost.Press(Keys.Left, Keys.Space);
            GameHost.Frames(10);
            var still = GameHost.Run(() => PlayerTests.Obj("player").Position);
            GameHost.Press(Keys.H, Keys.L);
            GameHost.Frames(10);
            var moved = GameHost.Run(() => PlayerTests.Obj("player").Position);
            GameHost.UnloadAll();
            Xunit.Assert.Equal(new Microsoft.Xna.Framework.Vector2(0, 6.5f), still);
            Xunit.Assert.True(moved.X < -0.3f && moved.Y < 5.5f, "moved " + moved);
        }
    }
}
