using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    public class Actor_AIFly : Actor_AIComponent
    {
        public T2DSceneObject PathNodeObject { get; set; }

        public void Fly(bool flyRight)
        {
        }

        public void FlyRandom()
        {
        }
    }
}
