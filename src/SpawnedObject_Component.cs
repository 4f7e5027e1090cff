/*
 * Declares a schema-exported spawned-object component with no members, so its behaviour is all
 * inherited from CheckpointSystemSpawnedObjectComponent.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil; // Vector2F
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework; // Vector2
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    public class SpawnedObject_Component : CheckpointSystemSpawnedObjectComponent
    {
    }
}
