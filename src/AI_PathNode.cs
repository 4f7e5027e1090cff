using System;
using GarageGames.Torque.Core;

namespace PlatformerStarter
{
    /// <summary>
    /// Marks an object as a path node that a flying enemy's spawn point can use.
    /// </summary>
    [TorqueXmlSchemaType]
    public class AI_PathNode : TorqueComponent
    {
    }
}
