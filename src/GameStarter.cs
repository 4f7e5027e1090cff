using GarageGames.Torque.GUI;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
#if WINDOWS || LINUX
    /// <summary>
    /// The main class.
    /// </summary>
    internal class GameStarter
    {
        public static string Gamepad;

        public static PlayerIndex CurrentPlayerIndex;

        public static bool isStartScreen = true;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        public static void Main(string[] args)
        {
            if(args.Length > 0)
            {
                switch (args[0])
                {
                    case "One": Gamepad = "gamepad0"; CurrentPlayerIndex = PlayerIndex.One;break;
                    case "Two": Gamepad = "gamepad1"; CurrentPlayerIndex = PlayerIndex.Two; break;
                    case "Three": Gamepad = "gamepad2"; CurrentPlayerIndex = PlayerIndex.Three; break;
                    case "Four": Gamepad = "gamepad3"; CurrentPlayerIndex = PlayerIndex.Four; break;
                }
            }
            else
            {
                Gamepad = "gamepad0";
                CurrentPlayerIndex = PlayerIndex.One;
            }
            
            Game game = new Game();
            game.Run();
        }
    }
#endif
}
