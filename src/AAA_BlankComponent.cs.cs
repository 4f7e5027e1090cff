/*
 * Declares a component type with no members of its own; the four schema attributes name trigger
 * fields and keep them out of the exported XML schema.
 */
namespace PlatformerStarter
{
    using Microsoft.Xna.Framework;
    using GarageGames.Torque.Core;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.T2D;


    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    [TorqueXmlSchemaType]
    class AAA_BlankComponent : TorqueComponent
    {
        
    }
}
