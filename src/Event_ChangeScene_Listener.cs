/*
 * Listens for events and, when triggered, sets the GUI screen manager's next scene to the first
 * name in NextScene and ends its fade. It can also clear all persisted values. Registration
 * installs OnPlayNextScene as the OnTriggered response.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.GameUtil;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType(),
    TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false), TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false),
    TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false), TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    public class Event_ChangeScene_Listener : Event_ListenerComponent
    {
        /// <summary>
        /// Only element 0 is read, and any further entries are ignored.
        /// </summary>
        protected List<string> _nextScene = new List<string>();
        public List<string> NextScene
        {
            get { return _nextScene; }
            set { _nextScene = value; }
        }

        public static EventResponseDelegate PlayNextScene
        {
            get
            {
                return OnPlayNextScene;
            }
        }

        protected bool _resetPlayer = false;
        public bool ResetPlayer
        {
            get { return _resetPlayer; }
            set { _resetPlayer = value; }
        }

        /// <summary>
        /// Static so it can serve as the shared EventResponseDelegate. It gets the instance back by
        /// casting self.
        /// </summary>
        public static void OnPlayNextScene(IEvent_ListenerComponent self)
        {
            Event_ChangeScene_Listener tempSelf = self as Event_ChangeScene_Listener;


            // An empty list or a null first entry goes to the warning. An empty string still
            // passes this check and is handed to the manager.
            if(tempSelf._nextScene.Count > 0 && tempSelf._nextScene[0] != null)
            {
                GUIScreenMgr.Instance.NextScene = tempSelf._nextScene[0];
                GUIScreenMgr.Instance.EndFade();

            }
            else
            {
                DevConsole.Warning("No scene associated with this GUIScreenBtnComponent!");
            }



            // Runs whether or not a scene was found.
            if (tempSelf._resetPlayer== true)
            {
                Game.Instance.PersistenceManager.ClearAllValues();
            }
        }

        public override void CopyTo(GarageGames.Torque.Core.TorqueComponent obj)
        {

            base.CopyTo(obj);
            Event_ChangeScene_Listener scene = obj as Event_ChangeScene_Listener;

            // The list is assigned by reference, so the copy shares it with this component.
            scene.NextScene = this.NextScene;
            scene.ResetPlayer = this.ResetPlayer;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Set before base._OnRegister runs, and replaces whatever OnTriggered held before.
            OnTriggered = PlayNextScene;

            return base._OnRegister(owner);
        }
    }
}
