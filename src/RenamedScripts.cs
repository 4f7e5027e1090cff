/*
 * Event listener components that react when their event fires: they play a looping or one-shot
 * sound cue, change the music, exit the game, kill or delete a scene object, spawn a clone, or
 * swap a sprite's material or animation. Each listener's _OnRegister assigns one of its static
 * response delegates to OnTriggered, and that delegate receives the listener itself as self.
 * Listeners that need work spread over frames (looping sound timing, delayed spawn, animation
 * swap) also add themselves as tick callbacks to ProcessList. The two swap components own lists of
 * nested unit listeners, and each unit's Init receives the owner, the shared SwapOnce flag and the
 * whole unit list, so a swap-once trigger can unregister every sibling. CopyTo overrides carry the
 * editable settings over to cloned components.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter
{
	#region Sound
	/// <summary>
	/// The four inherited trigger fields are marked as not exported, so they stay out of the XML
	/// schema and OnTriggered is assigned in code during registration instead.
	/// </summary>
	[TorqueXmlSchemaField(Name="TriggerWhenALLEventsRaised", ExportField=false)]
	[TorqueXmlSchemaField(Name="ReTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="UnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="OnTriggered", ExportField=false)]
	[TorqueXmlSchemaType]
	public class Event_LoopingSoundListener : Event_ListenerComponent, ITickObject
	{
		/// <summary>
		/// Counts the ticks during which a timed cue has been playing; ProcessTick resets it to 0
		/// when it stops the cue.
		/// </summary>
		protected float _currentTime;
		/// <summary>
		/// Playing-time limit for the looping cue; the value -1 turns the timer off entirely.
		/// </summary>
		protected float _loopTime;
		/// <summary>
		/// The one looping cue this listener holds, or null when nothing loops; one-shot sounds are
		/// never kept here.
		/// </summary>
		protected Cue _cueSound;
		/// <summary>
		/// Set in _OnRegister; its position is the source for the cue's distance.
		/// </summary>
		protected T2DSceneObject _sprite = null;
		/// <summary>
		/// Only the first entry is ever played.
		/// </summary>
		protected List<String> _sound = new List<String>();

		public List<String> SoundToPlay
		{
			get { return _sound; }
			set { _sound = value; }
		}

		[TorqueXmlSchemaType(DefaultValue = "-1.000")]
		public float LoopTime
		{
			get { return _loopTime; }
			set { _loopTime = value; }
		}

		public static EventResponseDelegate LoopSound
		{
			get { return OnLoopSound; }
		}

		/// <summary>
		/// Plays the first name in SoundToPlay as a looping cue; an empty name does nothing, and
		/// re-triggering with the cue already held is ignored by _playSound, so the sound is not
		/// restarted.
		/// </summary>
		public static void OnLoopSound(IEvent_ListenerComponent self)
		{
			Event_LoopingSoundListener listener = self as Event_LoopingSoundListener;
			String soundName = listener._sound[0];
			if (soundName != "")
			{

				listener._playSound(soundName, true);
			}
		}

		public virtual void ProcessTick(Move move, float elapsed)
		{
			// Runs only while a cue is held, the timer is on and the cue is still playing; with
			// the default LoopTime of -1 the whole block is skipped, so the Distance variable is
			// never updated after the cue starts.
			if (_cueSound != null && _loopTime != -1 && _cueSound.IsPlaying == true)
			{
				_currentTime++;
				// The tick count is compared with LoopTime * 30: with LoopTime 2 the cue is
				// stopped on the 60th counted tick.
				if (_currentTime >= LoopTime * 30)
				{
					// The stopped cue is released, so there is no distance to update.
					_stopSound();
					_currentTime = 0;
					return;
				}

				// Pushes the current distance into the cue's Distance variable every tick, so the
				// cue's authored response to that variable follows the moving object.
				_cueSound.SetVariable("Distance", _getDistanceToPlayer());
			}
		}

		public virtual void InterpolateTick(float k)
		{
		}

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			Event_LoopingSoundListener c = obj as Event_LoopingSoundListener;
			// Assigns the list reference, so the clone and this component share one SoundToPlay
			// list.
			c.SoundToPlay = this.SoundToPlay;
			c.LoopTime = this.LoopTime;
		}

		/// <summary>
		/// A looping request keeps its cue in _cueSound so it can be timed and stopped later; a
		/// one-shot request plays and is forgotten.
		/// </summary>
		protected virtual void _playSound(String sound, Boolean loop)
		{
			if (sound == "")
				return;
			DevConsole.Instance.ShowLog();

			if (loop)
			{
				// Asking for the name already held returns early; any other held cue is stopped
				// first, so at most one looping cue exists per listener.
				if (_cueSound != null)
				{
					if (sound == _cueSound.Name)
					{
						return;
					}
					_stopSound();
				}

				// Objects carrying an Actor_PlayerComponent play the cue without a distance; every
				// other owner passes its distance to the camera.
				if (base.Owner.Components.FindComponent<Actor_PlayerComponent>() != null)
					_cueSound = SoundManager.Instance.PlaySound("General", sound);
				else
					_cueSound = SoundManager.Instance.PlaySound("General", sound, _getDistanceToPlayer());
			}
			else
			{
				// The returned cue is discarded, so _stopSound and _OnUnregister cannot stop
				// one-shot sounds.
				if (base.Owner.Components.FindComponent<Actor_PlayerComponent>() != null)
					SoundManager.Instance.PlaySound("General", sound);
				else
					SoundManager.Instance.PlaySound("General", sound, _getDistanceToPlayer());
			}
		}

		protected virtual void _stopSound()
		{
			// Stops with AsAuthored rather than immediately, and clears the reference in every
			// case so a later _playSound starts a fresh cue.
			if (_cueSound != null)
			{
				_cueSound.Stop(AudioStopOptions.AsAuthored);
			}
			_cueSound = null;
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			_sprite = owner as T2DSceneObject;
			// The tick callback is added at registration, so ProcessTick runs for the listener's
			// whole life, not only after a trigger.
			ProcessList.Instance.AddTickCallback(base.Owner, this);
			OnTriggered = LoopSound;
			return base._OnRegister(owner);
		}

		protected override void _OnUnregister()
		{
			if (_cueSound != null)
			{
				_stopSound();
			}
			base._OnUnregister();
		}

		/// <summary>
		/// Measures from the owner to the object registered under the name "Camera", returning 0
		/// when none is found; owner at (0,0) and camera at (3,4) gives 5.
		/// </summary>
		protected virtual float _getDistanceToPlayer()
		{
			T2DSceneCamera camera = (T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("Camera");
			if (camera != null)
			{
				return Vector2.Distance(_sprite.Position, camera.Position);
			}
			return 0;
		}
	}

	[TorqueXmlSchemaField(Name="TriggerWhenALLEventsRaised", ExportField=false)]
	[TorqueXmlSchemaField(Name="OnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="UnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="ReTriggered", ExportField=false)]
	[TorqueXmlSchemaType]
	public class Event_MusicListener : Event_ListenerComponent
	{
		/// <summary>
		/// Only the first entry is used as the music name.
		/// </summary>
		protected List<String> _playMusic = new List<String>();

		public List<String> MusicToPlay
		{
			get { return _playMusic; }
			set { _playMusic = value; }
		}

		public static EventResponseDelegate PlayMusic
		{
			get { return OnMusicSound; }
		}

		/// <summary>
		/// Switches the game music to the first name in MusicToPlay; nothing happens when the owner
		/// is not a T2DSceneObject or the name is empty.
		/// </summary>
		public static void OnMusicSound(IEvent_ListenerComponent self)
		{
			T2DSceneObject obj = (self as Event_MusicListener).Owner as T2DSceneObject;

			if (obj == null)
				return;

			String musicName = (self as Event_MusicListener)._playMusic[0];

			if (musicName != "")
			{
				Game.Instance.ChangeMusic(musicName);
			}
		}

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			Event_MusicListener c = obj as Event_MusicListener;
			// The list reference is shared between original and clone.
			c.MusicToPlay = this.MusicToPlay;
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			OnTriggered = PlayMusic;
			return base._OnRegister(owner);
		}
	}

	[TorqueXmlSchemaField(Name="OnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="UnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="ReTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="TriggerWhenALLEventsRaised", ExportField=false)]
	[TorqueXmlSchemaType]
	public class Event_ExitGameListener : Event_ListenerComponent
	{
		public static EventResponseDelegate ExitGame
		{
			get { return OnExitGame; }
		}

		public static void OnExitGame(IEvent_ListenerComponent self)
		{
			// Any trigger of this listener ends the whole game.
			Game.Instance.Exit();
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			OnTriggered = ExitGame;
			return base._OnRegister(owner);
		}
	}


	#endregion

	#region Spawn/Kill/Destroy
	[TorqueXmlSchemaField(Name="UnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="OnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="TriggerWhenALLEventsRaised", ExportField=false)]
	[TorqueXmlSchemaField(Name="ReTriggered", ExportField=false)]
	[TorqueXmlSchemaType]
	public class Event_KillObjectListener : Event_ListenerComponent
	{
		/// <summary>
		/// Target assigned from data; it can be an object other than the listener's owner.
		/// </summary>
		protected T2DSceneObject _killObject;

		public T2DSceneObject SceneObjectToKill
		{
			get { return _killObject; }
			set { _killObject = value; }
		}

		public static EventResponseDelegate Kill
		{
			get { return OnKill; }
		}


		/// <summary>
		/// Objects with an ActorComponent are killed through that component; objects without one
		/// are only marked for deletion; a null target does nothing.
		/// </summary>
		public static void OnKill(IEvent_ListenerComponent self)
		{
			T2DSceneObject killObj = (self as Event_KillObjectListener)._killObject;

			if (killObj != null)
			{
				if (killObj.Components.FindComponent<ActorComponent>() != null)
				{
					killObj.Components.FindComponent<ActorComponent>().Kill(killObj);
				}
				else
				{
					killObj.MarkForDelete = true;
				}
			}
		}

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			Event_KillObjectListener c = obj as Event_KillObjectListener;
			// Copies the reference, so every clone targets the same scene object.
			c.SceneObjectToKill = this.SceneObjectToKill;
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			OnTriggered = Kill;
			return base._OnRegister(owner);
		}
	}

	[TorqueXmlSchemaField(Name="ReTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="UnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="OnTriggered", ExportField=false)]
	[TorqueXmlSchemaField(Name="TriggerWhenALLEventsRaised", ExportField=false)]
	[TorqueXmlSchemaType]
	public class Event_SpawnObjectListener : Event_ListenerComponent, ITickObject
	{
		/// <summary>
		/// The owner, whose position and rotation each spawned clone takes.
		/// </summary>
		protected T2DSceneObject _sceneObject;
		/// <summary>
		/// Template that is cloned on each spawn; the template itself is never placed.
		/// </summary>
		protected T2DSceneObject _spawnObject;
		protected Vector2 _spawnDirection;
		protected float _spawnForce;
		protected List<String> _spawnSound = new List<String>(1);

		public T2DSceneObject SceneObjectToSpawn
		{
			get { return _spawnObject; }
			set { _spawnObject = value; }
		}

		public Vector2 SpawnDirection
		{
			get { return _spawnDirection; }
			set { _spawnDirection = value; }
		}

		public float SpawnForce
		{
			get { return _spawnForce; }
			set { _spawnForce = value; }
		}

		[TorqueXmlSchemaType(DefaultValue = "")]
		public List<String> SpawnSound
		{
			get { return _spawnSound; }
			set { _spawnSound = value; }
		}

		public static EventResponseDelegate SpawnSceneObject
		{
			get { return OnSpawnSceneObject; }
		}

		/// <summary>
		/// Triggering does not spawn at once: it only adds a tick callback, and the spawn happens
		/// in the next ProcessTick.
		/// </summary>
		public static void OnSpawnSceneObject(IEvent_ListenerComponent self)
		{
			T2DSceneObject obj = (self as Event_SpawnObjectListener).Owner as T2DSceneObject;

			if (obj == null)
				return;

			(self as Event_SpawnObjectListener).StartSpawnObject();
		}

		public void StartSpawnObject()
		{
			ProcessList.Instance.AddTickCallback(base.Owner, this);
		}

		/// <summary>
		/// Clones the template at the owner's position and rotation, tags it with the
		/// spawned-object type, registers it, then applies velocity and sound.
		/// </summary>
		public void SpawnObject()
		{
			if (_spawnObject == null)
				return;

			T2DSceneObject newObj = _spawnObject.Clone() as T2DSceneObject;

			newObj.Position = _sceneObject.Position;
			newObj.Rotation = _sceneObject.Rotation;

			newObj.SetObjectType(PlatformerData.SpawnedObjectType, true);
			TorqueObjectDatabase.Instance.Register(newObj);

			// Velocity is set only when both the direction and the force are nonzero; direction
			// (0,1) with force 4 gives (0,4), and since the direction is not normalised, (0,2)
			// with force 4 gives (0,8).
			if (SpawnDirection != Vector2.Zero && SpawnForce != 0)
			{
				newObj.Physics.Velocity = SpawnDirection * SpawnForce;
			}

			// The Count check comes first so an empty list is never indexed.
			if (_spawnSound.Count != 0 && _spawnSound[0] != "")
			{
				SoundManager.Instance.PlaySound("General", _spawnSound[0]);
			}
		}

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			Event_SpawnObjectListener c = obj as Event_SpawnObjectListener;
			c.SceneObjectToSpawn = this.SceneObjectToSpawn;
			c.SpawnForce = this.SpawnForce;
			c.SpawnSound = this.SpawnSound;
			c.SpawnDirection = this.SpawnDirection;
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			_sceneObject = owner as T2DSceneObject;
			OnTriggered = SpawnSceneObject;
			return base._OnRegister(owner);
		}

		public void InterpolateTick(float k)
		{
		}

		/// <summary>
		/// Spawns once and then removes the owner from the process list, so each trigger yields a
		/// single spawn on the following tick.
		/// </summary>
		public void ProcessTick(Move move, float dt)
		{
			SpawnObject();
			ProcessList.Instance.RemoveObject(base.Owner);
		}
	}
	#endregion

	#region Swap
	[TorqueXmlSchemaType]
	public class Event_SwapMaterialListener : TorqueComponent
	{
		/// <summary>
		/// Defaults to true through the field's initialiser.
		/// </summary>
		public bool SwapOnce
		{
			get { return _bSwapOnce; }
			set { _bSwapOnce = value; }
		}

		public List<MaterialUnit> MaterialUnits
		{
			get { return _materialUnits; }
			set { _materialUnits = value; }
		}

		[TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
		[TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
		[TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
		[TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
		public class MaterialUnit : Event_ListenerComponent
		{
			protected RenderMaterial _materialToSwap;
			/// <summary>
			/// Captured in Init as the sprite's material at registration time; toggling swaps back
			/// to it.
			/// </summary>
			protected RenderMaterial _materialDefault;
			private T2DStaticSprite _sprite;
			private Boolean _bswaponce;
			/// <summary>
			/// The owning component's whole unit list, this unit included, used to unregister all
			/// of them on a swap-once trigger.
			/// </summary>
			private List<MaterialUnit> _parentMaterialUnits;

			public RenderMaterial MaterialToSwap
			{
				get { return _materialToSwap; }
				set { _materialToSwap = value; }
			}

			public static EventResponseDelegate SwapMaterialEvent
			{
				get { return OnSwapMaterial; }
			}

			/// <summary>
			/// Does nothing unless Init found a T2DStaticSprite owner and a swap material is set.
			/// </summary>
			public static void OnSwapMaterial(IEvent_ListenerComponent self)
			{
				MaterialUnit u = self as MaterialUnit;
				T2DStaticSprite sprite = u._sprite;
				RenderMaterial originalMat = u._materialDefault;
				RenderMaterial swapMat = u._materialToSwap;

				if (sprite == null || swapMat == null)
					return;

				RenderMaterial currMat = sprite.Material;

				// Swap-once sets the material and unregisters every unit in the parent list, this
				// one included, so no unit of the component fires again.
				if (u._bswaponce == true)
				{
					sprite.Material = swapMat;
					for (int i = 0; i < u._parentMaterialUnits.Count; ++i)
					{
						Game.Instance.EventManager.UnregisterListener(u._parentMaterialUnits[i]);
					}
				}
				else
				{
					// Toggle example with default A and swap B: the first trigger sets B, the
					// second restores A; if the sprite shows some other material C, the next
					// trigger sets B.
					if (swapMat != currMat)
					{
						sprite.Material = swapMat;
					}
					else
					{
						sprite.Material = originalMat;
					}
				}
			}

			/// <summary>
			/// Called for each unit by the owning component's _OnRegister; the unit registers
			/// itself with the event manager here, and the default material is null when the owner
			/// is not a T2DStaticSprite.
			/// </summary>
			public void Init(TorqueObject owner, Boolean swaponce,
				List<Event_SwapMaterialListener.MaterialUnit> matunits)
			{
				_sprite = owner as T2DStaticSprite;
				Game.Instance.EventManager.RegisterListener(this);
				OnTriggered = SwapMaterialEvent;
				_bswaponce = swaponce;
				_parentMaterialUnits = matunits;
				_materialDefault = _sprite == null ? null : _sprite.Material;
			}

			public override void CopyTo(TorqueComponent obj)
			{
				base.CopyTo(obj);
				MaterialUnit c = obj as Event_SwapMaterialListener.MaterialUnit;
				c._sprite = this._sprite;
				c._bswaponce = this._bswaponce;
				c.MaterialToSwap = this.MaterialToSwap;
				c._materialDefault = this._materialDefault;
				c._parentMaterialUnits = this._parentMaterialUnits;
			}
		}

		protected Boolean _bSwapOnce = true;
		protected List<MaterialUnit> _materialUnits = new List<MaterialUnit>();

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			Event_SwapMaterialListener c = obj as Event_SwapMaterialListener;
			c.SwapOnce = this.SwapOnce;
			// Builds a new list with a new unit per entry so the clone's units are registered
			// separately; their Init on registration replaces the copied sprite, default material
			// and parent list with the clone's own.
			c.MaterialUnits = new List<MaterialUnit>();
			foreach (MaterialUnit unit in this.MaterialUnits)
			{
				MaterialUnit copy = new MaterialUnit();
				unit.CopyTo(copy);
				c.MaterialUnits.Add(copy);
			}
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			// Every unit is initialised before the base registration runs.
			for (int i = 0; i < MaterialUnits.Count; ++i)
			{
				MaterialUnits[i].Init(owner, SwapOnce, MaterialUnits);
			}
			return base._OnRegister(owner);
		}

		protected override void _OnUnregister()
		{
			// Each unit registered itself in Init, so each one leaves the event manager here.
			foreach (MaterialUnit unit in MaterialUnits)
			{
				Game.Instance.EventManager.UnregisterListener(unit);
			}
			base._OnUnregister();
		}
	}

	[TorqueXmlSchemaType]
	public class Event_SwapAnimationListener : TorqueComponent
	{
		protected Boolean _bSwapOnce;
		protected List<AnimationUnit> _animationUnits = new List<AnimationUnit>();

		public Boolean SwapOnce
		{
			get { return _bSwapOnce; }
			set { _bSwapOnce = value; }
		}

		public List<AnimationUnit> AnimationUnits
		{
			get { return _animationUnits; }
			set { _animationUnits = value; }
		}

		public override void CopyTo(TorqueComponent obj)
		{
			base.CopyTo(obj);
			Event_SwapAnimationListener c = obj as Event_SwapAnimationListener;
			c.SwapOnce = this.SwapOnce;
			c.AnimationUnits = new List<AnimationUnit>();
			foreach (AnimationUnit unit in this.AnimationUnits)
			{
				AnimationUnit copy = new AnimationUnit();
				unit.CopyTo(copy);
				c.AnimationUnits.Add(copy);
			}
		}

		protected override bool _OnRegister(TorqueObject owner)
		{
			for (int i = 0; i < AnimationUnits.Count; ++i)
			{
				AnimationUnits[i].Init(owner, _bSwapOnce, AnimationUnits);
			}
			return base._OnRegister(owner);
		}

		protected override void _OnUnregister()
		{
			// Each unit registered itself in Init, so each one leaves the event manager here.
			foreach (AnimationUnit unit in AnimationUnits)
			{
				Game.Instance.EventManager.UnregisterListener(unit);
			}
			base._OnUnregister();
		}

		[TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
		[TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
		[TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
		[TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
		public class AnimationUnit : Event_ListenerComponent, ITickObject
		{
			protected T2DAnimationData _animationToSwap;
			/// <summary>
			/// Captured in Init as the sprite's animation at registration; toggling swaps back to
			/// it.
			/// </summary>
			protected T2DAnimationData _animationDefault;
			protected Boolean _bswaponce = true;
			/// <summary>
			/// When true, a triggered swap waits until the sprite reaches its final frame; the
			/// schema default is 1.
			/// </summary>
			protected Boolean _bFinishCurrentAnimationBeforeSwap;
			/// <summary>
			/// Pending-swap flag set by the event and consumed by ProcessTick.
			/// </summary>
			private Boolean _bPlaySwappedAnimation;

			private T2DAnimatedSprite _sprite;
			private List<AnimationUnit> _parentAnimationUnits;

			public T2DAnimationData AnimationToSwap
			{
				get { return _animationToSwap; }
				set { _animationToSwap = value; }
			}

			[TorqueXmlSchemaType(DefaultValue = "1")]
			public Boolean FinishCurrentAnimationBeforeSwap
			{
				get { return _bFinishCurrentAnimationBeforeSwap; }
				set { _bFinishCurrentAnimationBeforeSwap = value; }
			}

			public static EventResponseDelegate SwapAnimationEvent
			{
				get { return OnSwapAnimation; }
			}

			/// <summary>
			/// The event only marks a swap as pending; ProcessTick performs it when the frame
			/// condition allows.
			/// </summary>
			public static void OnSwapAnimation(IEvent_ListenerComponent self)
			{
				AnimationUnit u = self as AnimationUnit;

				if (u == null) return;

				u._bPlaySwappedAnimation = true;
			}

			public void Init(TorqueObject owner, Boolean bswaponce,
					List<Event_SwapAnimationListener.AnimationUnit> animunits)
			{
				// Each unit adds its own tick callback for the owner, besides registering as an
				// event listener.
				ProcessList.Instance.AddTickCallback(owner, this);
				Game.Instance.EventManager.RegisterListener(this);
				OnTriggered = SwapAnimationEvent;
				_sprite = owner as T2DAnimatedSprite;
				_animationDefault = _sprite == null ? null : _sprite.AnimationData;
				_bswaponce = bswaponce;
				_parentAnimationUnits = animunits;
			}

			public virtual void ProcessTick(Move move, float elapsed)
			{
				if (_sprite == null)
					return;

				if (_bPlaySwappedAnimation)
				{
					// With FinishCurrentAnimationBeforeSwap true and an 8-frame animation on frame
					// 3, the swap waits until CurrentFrame equals FinalFrame; with it false the
					// swap happens on the first tick after the trigger.
					if (_sprite.CurrentFrame == _sprite.FinalFrame || FinishCurrentAnimationBeforeSwap == false)
					{
						_bPlaySwappedAnimation = false;
						SwapAnimation(this);
					}
				}
			}

			public virtual void InterpolateTick(float k)
			{
			}

			public override void CopyTo(TorqueComponent obj)
			{
				base.CopyTo(obj);
				Event_SwapAnimationListener.AnimationUnit c = obj as Event_SwapAnimationListener.AnimationUnit;
				c._bswaponce = this._bswaponce;
				c.AnimationToSwap = this.AnimationToSwap;
				c.FinishCurrentAnimationBeforeSwap = this.FinishCurrentAnimationBeforeSwap;
				c._animationDefault = this._animationDefault;
				// A swap still pending on the original is also pending on the copy; sprite and
				// parent list are not copied because Init sets them.
				c._bPlaySwappedAnimation = this._bPlaySwappedAnimation;
			}

			/// <summary>
			/// Mirrors the material swap, then restarts playback; with no sprite or no
			/// AnimationToSwap it returns before PlayAnimation.
			/// </summary>
			private void SwapAnimation(IEvent_ListenerComponent self)
			{
				if (_sprite == null || AnimationToSwap == null)
					return;

				// Swap-once unregisters every sibling unit from events; their tick callbacks stay,
				// but the pending flag can no longer be set.
				if (_bswaponce == true)
				{
					_sprite.AnimationData = AnimationToSwap;
					for (int i = 0; i < _parentAnimationUnits.Count; ++i)
					{
						Game.Instance.EventManager.UnregisterListener(_parentAnimationUnits[i]);
					}
				}
				else
				{
					// Toggle: a sprite not showing AnimationToSwap gets it, and one already
					// showing it goes back to the animation captured in Init.
					if (AnimationToSwap != _sprite.AnimationData)
					{
						_sprite.AnimationData = AnimationToSwap;
					}
					else
					{
						_sprite.AnimationData = _animationDefault;
					}
				}
				_sprite.PlayAnimation();
			}
		}
	}
	#endregion
}
