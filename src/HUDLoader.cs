/*
 * Loads a HUD scene file, collects its displayable objects, and attaches copies of them to the
 * game camera so they move with the view. LoadHUDScene must run first: it deserializes the file,
 * renames each supported object to "hud" and stores it in HUDObject. MountHUDToCamera then clones
 * each stored object, mounts the clone on a helper object that is sized to and mounted on the
 * camera, and leaves it hidden. HUDIsActive shows or hides every object in the current database
 * folder named "hud" and records that state on the game instance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core.Xml;	//for the deserializer
using GarageGames.Torque.T2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace PlatformerStarter
{
	public class HUDLoader {
		
		/// <summary>
		/// Handed to each HUDSceneData that LoadHUDScene creates, so one deserializer is reused
		/// across loads.
		/// </summary>
		private TorqueXmlDeserializer _deserializer = new TorqueXmlDeserializer();
		public TorqueXmlDeserializer HUDDeserializer
		{
			get { return _deserializer; }
			set { _deserializer = value; }
		}
		/// <summary>
		/// Filled by LoadHUDScene and read by MountHUDToCamera; it is not cleared, so each load
		/// appends to what earlier loads added.
		/// </summary>
		public List<TorqueObject> HUDObject = new List<TorqueObject>();
		
		protected T2DSceneCamera gameCam;
		protected Vector2 linkPos;
		public T2DSceneObject camMounter;
		
		public Boolean LoadHUDScene(string filename) {
			
		   HUDSceneData sceneData = new HUDSceneData();
		   sceneData.PreloadMaterials = true;

		   string filePath = "inertiaData\\" + "levels\\" + filename;
		   sceneData.Deserializer = this.HUDDeserializer;

		   sceneData.CreateLevelFolder = false;

		   sceneData.OnLoaded = null;

		   // Any exception from the load is caught, logged with the file name and reported as
		   // false, and no objects are collected.
		   try
		   {
			   // *** load the scene ***
			   sceneData.LoadHUD(filePath);
		   }
		  catch
		   {
			   DevConsole.Error("Could not load hud scene called '" + filename + "'");
		       return false;
		   }
		   // --- access each hud object and put it on a list ---
			for (int j = 0; j <= sceneData.Objects.Count - 1; j++) {
			   object obj = sceneData.Objects[j];
			   // The type checks admit subclasses, but the switch matches the exact runtime type
			   // name, so an object of a derived type passes the check and is still skipped.
			   if (obj is T2DSceneObject || obj is T2DStaticSprite || obj is T2DAnimatedSprite || obj is T2DParticleEffect || obj is T2DScroller) {
					string objType = obj.GetType().Name;
		            switch (objType)
		            {
						case "T2DSceneObject": T2DSceneObject myObject = sceneData.Objects[j] as T2DSceneObject;
											   myObject.Name = "hud";
											   HUDObject.Add(myObject);
						break;
						
						case "T2DAnimatedSprite": T2DAnimatedSprite myAS = sceneData.Objects[j] as T2DAnimatedSprite;
											   myAS.Name = "hud";
											   HUDObject.Add(myAS);
						break;
						
						// Static sprites are handled through the T2DSceneObject type rather than
						// their own.
						case "T2DStaticSprite": T2DSceneObject mySO = sceneData.Objects[j] as T2DSceneObject;
											   mySO.Name = "hud";
											   HUDObject.Add(mySO);
						break;
						
						case "T2DParticleEffect": T2DParticleEffect myPE = sceneData.Objects[j] as T2DParticleEffect;
									 		   myPE.Name = "hud";
											   HUDObject.Add(myPE);
						break;
						
						case "T2DScroller":	   T2DScroller myS = sceneData.Objects[j] as T2DScroller;
											   myS.Name = "hud";
											   HUDObject.Add(myS);
						break;
		            }			
				}
			}
			// Reached even when the scene held no supported objects, and the method still returns
			// true.
			DevConsole.Log("HUD loaded");
			
			
			return true;
		}
		public void MountHUDToCamera()
		{
			// --- grab the camera ---
			T2DSceneCamera myCam = (T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("Camera");
			// If no object named Camera is found, gameCam keeps whatever an earlier call stored.
			if (myCam != null) {
				gameCam = myCam;
			}
			
			// --- Assure the camera is registered in the database pipeline ---
			if (gameCam.IsRegistered) {
			   DevConsole.Log("HUD - gameCam registered");
			}
			else {
			   TorqueObjectDatabase.Instance.Register(gameCam);
			}
			
			//create a camMounter that goes with camera
			T2DSceneObject mounter = new T2DSceneObject();
			// The clones below are mounted on this object at link positions computed from their
			// scene coordinates.
			mounter.CreateWithLinkPoints = true;
			
			// --- Assure the camera is size-matched to the camMounter ---
			mounter.Size = gameCam.Extent;
			
			// --- Register the 'camMounter' object in database pipeline ---
			TorqueObjectDatabase.Instance.Register(mounter);
			
			// --- mount the camMounter to camera ---
			mounter.Mount(gameCam, "", true);
			
			
			/// *** Flag 'display-only' object as a 'hud' element ***
			/// --- attach each T2DSceneObject to the mounter ---
			foreach (TorqueObject obj in HUDObject) 
			{
					// Each stored object is cloned, so the originals from the scene file stay
					// unmounted and only the clones follow the camera.
					T2DSceneObject displayObjectClone = (obj as T2DSceneObject).Clone() as T2DSceneObject;
					TorqueObjectDatabase.Instance.Register(displayObjectClone);
					switch(displayObjectClone.GetType().Name) 
					{
						//attach blank T2DSceneobject
						case "T2DSceneObject": linkPos = new Vector2();
											   // The link position is the object's position divided
											   // by the camera's SceneMax on each axis; for
											   // example, position (40, -30) with SceneMax (80, 60)
											   // gives (0.5, -0.5).
											   linkPos.X = displayObjectClone.Position.X / gameCam.SceneMax.X;
											   linkPos.Y = displayObjectClone.Position.Y / gameCam.SceneMax.Y;
											   displayObjectClone.Name = "hud";		
											   displayObjectClone.MountForce = 0;
											   displayObjectClone.Mount(mounter, "", linkPos, displayObjectClone.Rotation, true);
											   DevConsole.Log("HUD - blank sceneobject hud attached");
						break;
						
						case "T2DStaticSprite": linkPos = new Vector2();
											   linkPos.X = (displayObjectClone as T2DStaticSprite).Position.X / gameCam.SceneMax.X;
											   linkPos.Y = (displayObjectClone as T2DStaticSprite).Position.Y / gameCam.SceneMax.Y;
											   displayObjectClone.Name = "hud";	
											   (displayObjectClone as T2DStaticSprite).MountForce = 0;	
											   (displayObjectClone as T2DStaticSprite).Mount(mounter, "", linkPos, (displayObjectClone as T2DStaticSprite).Rotation, true);
											   DevConsole.Log("HUD - static hud attached");
						break;
						
						//attach animated sprite to hud
						case "T2DAnimatedSprite": linkPos = new Vector2();
											   linkPos.X = (displayObjectClone as T2DAnimatedSprite).Position.X / gameCam.SceneMax.X;
											   linkPos.Y = (displayObjectClone as T2DAnimatedSprite).Position.Y / gameCam.SceneMax.Y;
											   displayObjectClone.Name = "hud";	
											   (displayObjectClone as T2DAnimatedSprite).MountForce = 0;	
											   (displayObjectClone as T2DAnimatedSprite).Mount(mounter, "", linkPos, (displayObjectClone as T2DAnimatedSprite).Rotation, true);
											   DevConsole.Log("HUD - animated hud attached");
						break;
						
						//attach particle effect to hud
						case "T2DParticleEffect": linkPos = new Vector2();
											   // Particle effects take the same steps and also
											   // track the mounter's rotation.
											   linkPos.X = (displayObjectClone as T2DParticleEffect).Position.X / gameCam.SceneMax.X;
											   linkPos.Y = (displayObjectClone as T2DParticleEffect).Position.Y / gameCam.SceneMax.Y;
											   displayObjectClone.Name = "hud";	
											   (displayObjectClone as T2DParticleEffect).MountForce = 0;	
											   (displayObjectClone as T2DParticleEffect).TrackMountRotation = true;
											   (displayObjectClone as T2DParticleEffect).Mount(mounter, "", linkPos, (displayObjectClone as T2DParticleEffect).Rotation, true);
											   DevConsole.Log("HUD - particle effect hud attached");
						break;
						
						//attach scroller to hud
						case "T2DScroller":    linkPos = new Vector2();
											   linkPos.X = (displayObjectClone as T2DScroller).Position.X / gameCam.SceneMax.X;
											   linkPos.Y = (displayObjectClone as T2DScroller).Position.Y / gameCam.SceneMax.Y;
											   displayObjectClone.Name = "hud";	
											   (displayObjectClone as T2DScroller).MountForce = 0;
											   (displayObjectClone as T2DScroller).Mount(mounter, "", linkPos, (displayObjectClone as T2DScroller).Rotation, true);
											   DevConsole.Log("HUD - scroller hud attached");
						break;
					}
					
				// Every clone starts hidden, including one whose type matched no case;
				// HUDIsActive(true) makes them visible.
				displayObjectClone.VisibilityLevel = 0.0f;
			}
			
			DevConsole.Log("HUD mounted");
		}
		
		public void HUDIsActive(bool isActive)
		{
			// Both branches walk the same folder and differ only in the visibility level they set,
			// 0 or 1, and the flag they store.
			if (isActive == false)
			{
				foreach (TorqueObject hudObject in TorqueObjectDatabase.Instance.CurrentFolder)
				{
					// Matching is by name only, so any object in the current folder named "hud" is
					// affected, including the renamed originals if they are in that folder.
					if (hudObject.Name == "hud")
					{
					 	(hudObject as T2DSceneObject).VisibilityLevel = 0.0f;
					}
				}
				// The flag is set even when no object named "hud" was found.
				Game.Instance._hudIsAlive = false;
			}
			else if (isActive == true)
			{
				foreach (TorqueObject hudObject in TorqueObjectDatabase.Instance.CurrentFolder)
				{
				 	if (hudObject.Name == "hud")
					{
					 	(hudObject as T2DSceneObject).VisibilityLevel = 1.0f;
					}
				}
				Game.Instance._hudIsAlive = true;
			}
		}
		
	}
}
