using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter
{
    public class Actor_PlayerController : ActorController, ITickObject
    {
        public void SetupInputMap(Actor_ControlConfigComponent config)
        {
        }

        public void ProcessTick(Move move, float dt)
        {
        }

        public void InterpolateTick(float k)
        {
        }
    }
}
