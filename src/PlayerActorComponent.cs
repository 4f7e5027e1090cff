/*
 * Turns the owning actor into the player. Registration tags the owner with the player object type,
 * attaches a new player controller that possesses this component, and mounts the scene camera to
 * the actor.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
	[TorqueXmlSchemaType]
	class PlayerActorComponent : ActorComponent
	{
		protected override bool _OnRegister(TorqueObject owner)
		{
			base._OnRegister(owner);

			owner.SetObjectType(PlatformerData.PlayerObjectType, true);

			// attach the player controller
			Actor_PlayerController controller = new Actor_PlayerController();
			controller.PossessMover(this);

			//attach the camera to the player
			T2DSceneCamera camera = _sceneObject.SceneGraph.Camera as T2DSceneCamera;
			if (camera != null)
			{
				// The camera follows the actor with a (0, -1) offset, pulled by a mount force of
				// 15. The ±1000 limits are set while use of world limits is turned off.
				camera.Mount(_actor, string.Empty, new Vector2(0, -1), 0, true);
				camera.UseMountForce = true;
				camera.MountForce = 15;
				camera.UseCameraWorldLimits = false;
				camera.CameraWorldLimitMin = new Vector2(-1000, -1000);
				camera.CameraWorldLimitMax = new Vector2(1000, 1000);
				
			}

			return true;
		}
	}
}
