/*
 * Plays a named sound when the listener's events fire. Registration sets OnTriggered to the static
 * response. That response takes the first name in SoundToPlay from the listener that heard the
 * event and hands it to _playSound, which plays it through the sound manager under the "General"
 * category. Null and empty names are skipped.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
	[TorqueXmlSchemaType]
	[TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
	[TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
	public class Event_SoundListener : Event_ListenerComponent
	{
		/// <summary>
		/// Only element 0 is played. Any further names in the list are ignored.
		/// </summary>
		protected List<string> _sound = new List<string>();
		
		public List<string> SoundToPlay
		{
			get{return _sound;}
			set{ _sound = value;}
		}
		
		public static EventResponseDelegate PlaySound
        {
            get { return OnPlaySound; }
        }
		
		/// <summary>
        /// Event response on the specific event listener.
        /// </summary>
		protected virtual void _playSound(string sound)
        {
			// Returns early on null or empty names, so OnPlaySound's check only needs to filter
			// the empty string.
			if(sound == null || sound == "")
			   return;
            else 
            GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound("General", sound);
        }
		
		/// <summary>
		/// The sound comes from the Event_SoundListener that heard the event. An empty SoundToPlay
		/// list throws on the index.
		/// </summary>
		public static void OnPlaySound(IEvent_ListenerComponent self)
        {
            Event_SoundListener listener = self as Event_SoundListener;
			// A null name gets past the empty-string test below and is stopped inside _playSound.
			string sound = listener._sound[0];
            if (sound != "")
			{
				listener._playSound(sound);
			}
		}
		
		/// <summary>
		/// Assigns the same list instance to the copy, so edits through either component show in
		/// both.
		/// </summary>
		public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Event_SoundListener soundEventListener = obj as Event_SoundListener;
			
			soundEventListener.SoundToPlay = SoundToPlay;
        }

        /// <summary>
        /// The handler is assigned before base registration runs, and the base result is returned
        /// as is. A failed base registration therefore still leaves OnTriggered set.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
		{ 
			OnTriggered = PlaySound;
			return base._OnRegister(owner);
		}
		
	}
}
