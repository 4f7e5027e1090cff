/*
 * Loads a HUD level file into this scene-data object through the inherited XML deserializer and
 * default type map. Before deserializing it can create a folder with a per-instance name, register
 * it and make it the object database's current folder. After deserializing it drops the Materials
 * and SceneData references and rejects a file whose Version differs from RequiredVersion. LoadHUD
 * is meant to run once per instance.
 */
using System;
using GarageGames.Torque.Core;
using System.Collections.Generic;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.GUI;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
    /// <summary>
    /// Loads HUD scene data from a level file.
    /// </summary>
    public class HUDSceneData : TorqueSceneData
    {
        /// <summary>
        /// Set at the start of LoadHUD, before the file name and version checks, so a call that
        /// throws still leaves the instance marked loaded and a second call fails the assert.
        /// </summary>
        private bool _loaded;
        private bool _createLevelFolder = true;
        private TorqueFolder _levelFolder;

        #region HUDLoader

        public HUDSceneData LoadHUD(string filename)
        {
            Assert.Fatal(!_loaded, "Level already loaded, Unload it first");
            _loaded = true;
            if (filename == null || filename == ""){
                    throw new Exception("Invalid level file name: " + filename);}
            if (CreateLevelFolder)
            {
                _levelFolder = new TorqueFolder();
                // Appending GetHashCode gives each instance's folder its own name.
                _levelFolder.Name = "_autoname_TorqueSceneDataFolder" + GetHashCode();
                // Now register it
                TorqueObjectDatabase.Instance.Register(_levelFolder);
                TorqueObjectDatabase.Instance.CurrentFolder = _levelFolder;
            }

            TorqueXmlDeserializer deserializer = Deserializer;
            deserializer.DefaultTypeMap = DefaultTypeMap;

            deserializer.Process(filename, this);

            Materials = null;
            SceneData = null;

            // Version is only known once Process has read the file, so this check has to come
            // after deserialization.
            if (Version != RequiredVersion){
                throw new Exception("Cannot load this level version:" + Version);}
            return this;
        }

        private void _LoadObjects(List<object> list)
        {
            if (list == null)
            {
                return;
            }

            foreach (object obj in list)
            {
                TorqueObject rObj = obj as TorqueObject;
                if (rObj != null)
                {
                    if (rObj.GetType().FullName == typeof(T2DSceneObject).FullName)
                    {
                        rObj.GetType();
                    }
                }
            }
        }
        #endregion
    }
}
