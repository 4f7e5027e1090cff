/*
 * Drives scene transitions for a GUI screen. On registration it asks the shared GUIScreenMgr to
 * begin the scene with the first NextScene entry and the fade timings, and optionally enables skip
 * input. It also hands the pause material to the game. Triggered events end the fade through
 * GUIScreenMgr. RespondToEvents also watches for "#TimesUp" and, when TimeFailScreen is set,
 * redirects the next scene to it before ending the fade.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
	[TorqueXmlSchemaType]
	[TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
	[TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
	public class GUIScreenMgrComponent : Event_ListenerComponent
	{
		/// <summary>
		/// Passed to BeginScene only when a next scene or exit is configured. The fallback branch
		/// passes 0 instead.
		/// </summary>
		protected float _duration = 0.0f;
		protected float _fadeInDuration;
		protected float _fadeOutDuration;
		
		
		protected RenderMaterial _pauseScreenMaterial;
		protected Vector2 _pauseScreenSize;
		
		/// <summary>
		/// When true, registration switches GUIScreenMgr to the "MGR" input map. That happens only
		/// on the branch with a scene or exit configured.
		/// </summary>
		private bool _bAllowSkipping = false;
		private bool _exitGame = false;
		
		//string container for scenes to transition to.
		List<stringList> _nextSceneList = new List<stringList>();
		
		public string TimeFailScreen
        {
            get;
            set;
        }
		
		/// <summary>
		/// Takes no instance data and relies only on the GUIScreenMgr singleton to finish the
		/// current fade.
		/// </summary>
		public static void StartLoadingNewScene()
		{
			GUIScreenMgr.Instance.EndFade();
		}
		
		public static void OnLoadScene(IEvent_ListenerComponent self)
        {
            StartLoadingNewScene();
        }
		
		public static EventResponseDelegate LoadScene
        {
            get { return OnLoadScene; }
        }
		
		[TorqueXmlSchemaType(DefaultValue = "0")]
		public bool AllowSkipping
		{
			get { return _bAllowSkipping; }
			set { _bAllowSkipping = value; }
		}
		
		[TorqueXmlSchemaType(DefaultValue = "0.0")]
		public float Duration
		{
			get { return _duration; }
			set { _duration = value; }
		}

		[TorqueXmlSchemaType(DefaultValue = "1.0")]
		public float FadeInDuration
		{
			get { return _fadeInDuration; }
			set { _fadeInDuration = value; }
		}

		[TorqueXmlSchemaType(DefaultValue = "1.0")]
		public float FadeOutDuration
		{
			get { return _fadeOutDuration; }
			set { _fadeOutDuration = value; }
		}
		
		public List<stringList> NextScene
		{
			get{ return _nextSceneList; }
			set { _nextSceneList = value; }
		}
	
		public bool ExitGame
		{
			get { return _exitGame; }
			set { _exitGame = value; }
		}
		public RenderMaterial PauseScreenMaterial
		{
			get { return _pauseScreenMaterial; }
			set { _pauseScreenMaterial = value; }
		}
		
		/// <summary>
		/// Used to store strings and hopefully provide more flexible transitions in the future.
		/// </summary>
		public class stringList
		{
			protected string _nextScene;
			
			[TorqueXmlSchemaType(DefaultValue = "")]
			public string NextScene
			{
				get{ return _nextScene; }
				set { _nextScene = value; }
			}
		}
		 /// <summary>
		 /// The base handling runs first. The time-up path sets NextScene before calling EndFade.
		 /// </summary>
		 public override void RespondToEvents(Queue<string> raisedEvents)
        {
            base.RespondToEvents(raisedEvents);
            if (raisedEvents.Contains("#TimesUp") && !string.IsNullOrEmpty(TimeFailScreen))
            {
                GUIScreenMgr.Instance.NextScene = TimeFailScreen;
                GUIScreenMgr.Instance.EndFade();
            }
        }
		protected override bool _OnRegister(TorqueObject owner)
		{
			// Registration fails unless the base succeeds and the owner is a T2DSceneObject.
			if (!base._OnRegister(owner) || !(Owner is T2DSceneObject))
			{
				return false;
			}
			//if there are no elements, make one
			if (_nextSceneList.Count == 0)
			{
				_nextSceneList.Add(new stringList());
			}
			
			// An exit request is treated like a named scene, so BeginScene runs with the real
			// duration and exit flag even when the scene name is empty.
			if (!string.IsNullOrEmpty(NextScene[0].NextScene) || _exitGame)
			{
				GUIScreenMgr.Instance.BeginScene(NextScene[0].NextScene, _duration, _fadeInDuration, _fadeOutDuration, _exitGame);
										
				if (_bAllowSkipping)
				{
					GUIScreenMgr.Instance.SetInputMap("MGR");
				}
				
			}
			else
			{
				// Even with no scene configured, BeginScene still runs, with zero duration and
				// exit off, and a warning is logged.
				GUIScreenMgr.Instance.BeginScene(NextScene[0].NextScene, 0.0f, _fadeInDuration, _fadeOutDuration, false);
				DevConsole.Warning("No scene associated with this GUIScreenMgrComponent!");
			}
			
			OnTriggered = OnLoadScene;
			// Each registered instance overwrites the game's pause material, so the last one to
			// register wins.
			Game.Instance.PauseScreenMaterial = PauseScreenMaterial;
			
			return true;
		}
	}
}
