using GarageGames.Torque.GameUtil;

namespace PlatformerStarter
{
    /// <summary>
    /// Handles global commands
    /// </summary>
    public interface ICommandListener
    {
        /// <summary>
        /// This handles a given command
        /// </summary>
        /// <param name="arguments">A list of given arguments</param>
        /// <param name="startArgument">Where to start processing arguments</param>
        /// <returns>true if handled </returns>
        bool OnCommand(string[] arguments, int startArgument);

        /// <summary>
        /// A description of the command
        /// </summary>
        /// <returns>description</returns>
        string GetDescription();

        /// <summary>
        /// usage of the command
        /// </summary>
        /// <returns>Usage</returns>
        string GetUsage();
    }

}
