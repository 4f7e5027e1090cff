/*
 * Keeps settings as name-to-string pairs in one dictionary. Values are written as strings and
 * converted on each read. Reading a missing name returns an empty string, 0 or 0.0f instead of
 * failing.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;

namespace PlatformerStarter
{
    public class PersistenceManager
    {
        private Dictionary<string, string> _mapSettingsValues = new Dictionary<string,string>();

        public PersistenceManager()
        {
        }

        public void ClearAllValues()
        {
            _mapSettingsValues.Clear();
        }

        public bool IsValueDefined(string variableName)
        {
            return _mapSettingsValues.ContainsKey(variableName);
        }

        public bool IsManagerEmpty()
        {
            return (_mapSettingsValues.Count == 0);
        }

        public string GetStringValue(string variableName)
        {
            if (_mapSettingsValues.ContainsKey(variableName))
                return _mapSettingsValues[variableName];
            else
                return "";
        }

        /// <summary>
        /// Convert.ToSingle and Convert.ToInt32 parse using the current culture. They throw
        /// FormatException for stored text that is not a number, and OverflowException for a value
        /// too large for the type.
        /// </summary>
        public float GetFloatValue(string variableName)
        {
            if (_mapSettingsValues.ContainsKey(variableName))
                return Convert.ToSingle(_mapSettingsValues[variableName]);
            else
                return 0.0f;
        }

        public int GetIntValue(string variableName)
        {
            if (_mapSettingsValues.ContainsKey(variableName))
                return  Convert.ToInt32(_mapSettingsValues[variableName]);
            else
                return 0;
        }

        /// <summary>
        /// Setting a name that already exists replaces its value. ClearAllValues is the only way to
        /// remove entries, and it removes all of them.
        /// </summary>
        public void SetStringValue(string variableName, string value)
        {
            _mapSettingsValues[variableName] = value;
        }
    }
}
