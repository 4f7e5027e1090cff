/*
 * Loads inertiaGameSettings.xml once at construction into a map from each direct child of the root
 * element to its inner text, and serves lookups from that map.
 */
using System.Xml;
using System.Collections.Generic;

namespace PlatformerStarter
{
    public class GameSettingsManager
    {
        XmlDocument _xmlDocument = new XmlDocument();
        Dictionary<string, string> _mapSettingsValues = new Dictionary<string, string>();

        public GameSettingsManager()
        {
            _xmlDocument.XmlResolver = null;
            _xmlDocument.Load("inertiaGameSettings.xml");

            XmlElement root = _xmlDocument.DocumentElement;
            XmlNode currChild = root.FirstChild;

            while (currChild != null)
            {
                // A repeated element name overwrites the earlier value, so the last one wins.
                _mapSettingsValues[currChild.Name] = currChild.InnerText;

                currChild = currChild.NextSibling;
            }
        }

        public string GetStringValue(string variableName)
        {
            if (_mapSettingsValues.ContainsKey(variableName))
                return _mapSettingsValues[variableName];

            // Missing names yield an empty string.
            return "";
        }
    }

}
