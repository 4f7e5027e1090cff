// Stand-in for the Torque X engine's game host: TorqueGame on MonoGame's Game, the engine
// component (GarageGames.Torque.Core), the scene loader and sound manager
// (GarageGames.Torque.GameUtil), and the scene file reader (GarageGames.Torque.Core.Xml), which
// builds the objects a .txscene file names by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace GarageGames.Torque.Core
{
    /// <summary>The engine's settings.</summary>
    public class TorqueEngineSettings
    {
        public bool EnableAudio { get; set; }
    }

    /// <summary>
    /// Engine time (TorqueTime in ms, GameTime), the assemblies scene files may name types from,
    /// and the sound device, which the stand-in does not have (null).
    /// </summary>
    public class TorqueEngineComponent
    {
        private static TorqueEngineComponent _instance;
        private List<Assembly> _assemblies = new List<Assembly>();
        private TorqueEngineSettings _settings = new TorqueEngineSettings();

        public TorqueEngineComponent()
        {
            _instance = this;
            GameTime = new GameTime();
            RegisterAssembly(typeof(TorqueEngineComponent).Assembly);
        }

        public static TorqueEngineComponent Instance { get { return _instance; } }

        public float TorqueTime { get; private set; }

        public GameTime GameTime { get; private set; }

        public TorqueEngineSettings Settings { get { return _settings; } }

        public AudioEngine SFXDevice { get { return null; } }

        public IList<Assembly> Assemblies { get { return _assemblies; } }

        public void Initialize()
        {
        }

        public void RegisterAssembly(Assembly assembly)
        {
            if (!_assemblies.Contains(assembly))
            {
                _assemblies.Add(assembly);
            }
        }

        internal void Advance(GameTime gameTime)
        {
            GameTime = gameTime;
            TorqueTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        }
    }
}

namespace GarageGames.Torque.Core.Xml
{
    public delegate void OnLoadedDelegate();

    /// <summary>What a scene file holds: its materials, scene data and objects.</summary>
    public class TorqueSceneData
    {
        public const int CurrentVersion = 1;

        public TorqueSceneData()
        {
            Deserializer = new TorqueXmlDeserializer();
            CreateLevelFolder = true;
            Version = CurrentVersion;
            RequiredVersion = CurrentVersion;
            Objects = new List<object>();
        }

        public TorqueXmlDeserializer Deserializer { get; set; }
        public Dictionary<string, Type> DefaultTypeMap { get; set; }
        public List<object> Materials { get; set; }
        public List<object> SceneData { get; set; }
        public List<object> Objects { get; set; }
        public int Version { get; set; }
        public int RequiredVersion { get; set; }
        public bool PreloadMaterials { get; set; }
        public bool CreateLevelFolder { get; set; }
        public OnLoadedDelegate OnLoaded { get; set; }
    }

    /// <summary>
    /// Reads Torque X scene XML: &lt;TorqueSceneData&gt; holding &lt;SceneData&gt;,
    /// &lt;Materials&gt; and &lt;Objects&gt;. An element name is a type's short name; a child
    /// element sets the property (or field) of that name; nameRef="X" stands for the object named
    /// X, wherever in the file it is; &lt;Components&gt; adds components. It registers nothing:
    /// the scene loader registers the objects.
    /// </summary>
    public class TorqueXmlDeserializer
    {
        private Dictionary<string, object> _named = new Dictionary<string, object>();
        private Dictionary<XElement, object> _made = new Dictionary<XElement, object>();

        public Dictionary<string, Type> DefaultTypeMap { get; set; }

        /// <summary>Reads the file into sceneData. A missing or broken file is reported and loads nothing.</summary>
        public bool Process(string path, TorqueSceneData sceneData)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Load(path.Replace('\\', '/'));
            }
            catch (Exception e)
            {
                DevConsole.Error("Could not read scene file " + path + ": " + e.Message);
                return false;
            }
            List<object> materials = new List<object>();
            List<object> sceneObjects = new List<object>();
            List<object> objects = new List<object>();
            try
            {
                XElement root = doc.Root;
                XElement version = root.Element("Version");
                if (version != null)
                {
                    sceneData.Version = int.Parse(version.Value, CultureInfo.InvariantCulture);
                }
                _ReadList(root.Element("SceneData"), sceneObjects);
                _ReadList(root.Element("Materials"), materials);
                _ReadList(root.Element("Objects"), objects);
            }
            catch (Exception e)
            {
                DevConsole.Error("Could not load scene file " + path + ": " + (e.InnerException ?? e).Message);
                return false;
            }
            sceneData.Materials = materials;
            sceneData.SceneData = sceneObjects;
            sceneData.Objects = objects;
            return true;
        }

        internal static void _Register(object obj)
        {
            TorqueObject tobj = obj as TorqueObject;
            if (tobj != null && !tobj.IsTemplate)
            {
                TorqueObjectDatabase.Instance.Register(tobj);
            }
        }

        private void _ReadList(XElement parent, List<object> list)
        {
            if (parent == null)
            {
                return;
            }
            foreach (XElement e in parent.Elements())
            {
                list.Add(_Create(e, null));
            }
        }

        /// <summary>Makes the object an element stands for: a named reference (made now if further down the file), or a new object of its type, once.</summary>
        private object _Create(XElement e, Type expected)
        {
            XAttribute nameRef = e.Attribute("nameRef");
            if (nameRef != null)
            {
                object named;
                if (!_named.TryGetValue(nameRef.Value, out named))
                {
                    XElement target = e.Document.Descendants().FirstOrDefault(d => (string)d.Attribute("name") == nameRef.Value);
                    named = target != null ? _Create(target, expected) : TorqueObjectDatabase.Instance.FindObject(nameRef.Value);
                }
                return named;
            }
            object made;
            if (_made.TryGetValue(e, out made))
            {
                return made;
            }
            // Nested types may share a short name (two components' stringList): one that does not
            // fit the expected type gives way to it.
            Type type = FindType(e.Name.LocalName);
            type = type == null || (expected != null && !expected.IsAssignableFrom(type)) ? expected : type;
            if (type == null)
            {
                throw new InvalidDataException("Unknown type " + e.Name.LocalName);
            }
            object obj = Activator.CreateInstance(type, true);
            _made[e] = obj;
            _Defaults(obj);
            _Configure(obj, e);
            XAttribute name = e.Attribute("name");
            string objName = name != null ? name.Value : null;
            PropertyInfo nameProperty = type.GetProperty("Name");
            if (objName == null && nameProperty != null && nameProperty.PropertyType == typeof(string))
            {
                objName = nameProperty.GetValue(obj, null) as string;
            }
            else if (objName != null && nameProperty != null && nameProperty.CanWrite)
            {
                nameProperty.SetValue(obj, objName, null);
            }
            if (!string.IsNullOrEmpty(objName))
            {
                _named[objName] = obj;
            }
            return obj;
        }

        private void _Configure(object obj, XElement e)
        {
            foreach (XElement child in e.Elements())
            {
                string member = child.Name.LocalName;
                if (member == "Components" && obj is TorqueObject)
                {
                    foreach (XElement c in child.Elements())
                    {
                        ((TorqueObject)obj).Components.AddComponent((TorqueComponent)_Create(c, null));
                    }
                    continue;
                }
                Type type = obj.GetType();
                PropertyInfo property = type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
                FieldInfo field = property == null ? type.GetField(member, BindingFlags.Public | BindingFlags.Instance) : null;
                if (property == null && field == null)
                {
                    continue;
                }
                Type memberType = property != null ? property.PropertyType : field.FieldType;
                object current = property != null ? (property.CanRead ? property.GetValue(obj, null) : null) : field.GetValue(obj);
                object value = _Value(child, memberType, current);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(obj, value, null);
                }
                else if (field != null)
                {
                    field.SetValue(obj, value);
                }
            }
        }

        private object _Value(XElement e, Type type, object current)
        {
            if (e.Attribute("nameRef") != null)
            {
                return _Create(e, type);
            }
            if (type == typeof(string))
            {
                return e.Value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, e.Value.Trim().Replace(' ', ','), true);
            }
            if (type == typeof(Vector2))
            {
                string[] parts = e.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
            }
            if (type == typeof(TorqueObjectType))
            {
                TorqueObjectType objectType = TorqueObjectType.NoObjects;
                foreach (string part in e.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    objectType += TorqueObjectDatabase.Instance.GetObjectType(part);
                }
                return objectType;
            }
            if (type == typeof(bool) && (e.Value.Trim() == "0" || e.Value.Trim() == "1"))
            {
                return e.Value.Trim() == "1";
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return Convert.ChangeType(e.Value.Trim(), type, CultureInfo.InvariantCulture);
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                IList list = (IList)(current ?? Activator.CreateInstance(type));
                Type itemType = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object));
                foreach (XElement item in e.Elements())
                {
                    list.Add(item.HasElements || item.Attribute("nameRef") != null || !_IsSimple(itemType) ? _Create(item, itemType) : _Value(item, itemType, null));
                }
                return list;
            }
            XElement only = null;
            foreach (XElement c in e.Elements())
            {
                only = only == null ? c : null;
                if (only == null)
                {
                    break;
                }
            }
            if (only != null && FindType(only.Name.LocalName) != null)
            {
                return _Create(only, type);
            }
            object obj = current;
            if (obj == null)
            {
                obj = Activator.CreateInstance(type, true);
                _Defaults(obj);
            }
            _Configure(obj, e);
            return obj;
        }

        /// <summary>Gives each property its schema default, read as the file's own text for it would be.</summary>
        private void _Defaults(object obj)
        {
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                foreach (TorqueXmlSchemaTypeAttribute schema in property.GetCustomAttributes(typeof(TorqueXmlSchemaTypeAttribute), true))
                {
                    if (!string.IsNullOrEmpty(schema.DefaultValue) && property.CanWrite)
                    {
                        property.SetValue(obj, _Value(new XElement(property.Name, schema.DefaultValue), property.PropertyType, null), null);
                    }
                }
            }
        }

        private static bool _IsSimple(Type type)
        {
            return type == typeof(string) || type.IsEnum || type.IsPrimitive || type == typeof(Vector2);
        }

        /// <summary>The type of that short name, from the stand-ins and the registered assemblies.</summary>
        public Type FindType(string name)
        {
            Type type;
            if (DefaultTypeMap != null && DefaultTypeMap.TryGetValue(name, out type))
            {
                return type;
            }
            Type nested = null;
            foreach (Assembly assembly in TorqueEngineComponent.Instance.Assemblies)
            {
                foreach (Type t in assembly.GetTypes())
                {
                    if (t.Name == name && !t.IsAbstract && !t.IsGenericTypeDefinition)
                    {
                        if (!t.IsNested)
                        {
                            return t;
                        }
                        nested = nested ?? t;
                    }
                }
            }
            return nested;
        }
    }
}

namespace GarageGames.Torque.GameUtil
{
    /// <summary>
    /// Loads scene files (registering their objects in file order, except templates) and unloads
    /// the last one, telling the game through OnSceneLoaded and OnSceneUnloaded.
    /// </summary>
    public class SceneLoader
    {
        public delegate void OnSceneLoadedDelegate(string sceneFile, TorqueSceneData scene);
        public delegate void OnSceneUnloadedDelegate(string sceneFile, TorqueSceneData scene);

        private List<KeyValuePair<string, TorqueSceneData>> _loaded = new List<KeyValuePair<string, TorqueSceneData>>();

        public OnSceneLoadedDelegate OnSceneLoaded { get; set; }
        public OnSceneUnloadedDelegate OnSceneUnloaded { get; set; }

        public TorqueSceneData Load(string sceneFile)
        {
            TorqueSceneData data = new TorqueSceneData();
            if (!data.Deserializer.Process(sceneFile, data))
            {
                return null;
            }
            foreach (object obj in data.SceneData)
            {
                TorqueXmlDeserializer._Register(obj);
            }
            foreach (object obj in data.Objects)
            {
                TorqueXmlDeserializer._Register(obj);
            }
            _loaded.Add(new KeyValuePair<string, TorqueSceneData>(sceneFile, data));
            if (OnSceneLoaded != null)
            {
                OnSceneLoaded(sceneFile, data);
            }
            return data;
        }

        public void UnloadLastScene()
        {
            if (_loaded.Count == 0)
            {
                return;
            }
            KeyValuePair<string, TorqueSceneData> last = _loaded[_loaded.Count - 1];
            _loaded.RemoveAt(_loaded.Count - 1);
            List<object> all = new List<object>(last.Value.SceneData ?? new List<object>());
            all.AddRange(last.Value.Objects);
            foreach (object obj in all)
            {
                TorqueObjectDatabase.Instance.Unregister(obj as TorqueObject);
            }
            if (OnSceneUnloaded != null)
            {
                OnSceneUnloaded(last.Key, last.Value);
            }
        }
    }

    /// <summary>Sound groups by name; there is no sound device, so nothing plays.</summary>
    public class SoundManager
    {
        private static SoundManager _instance = new SoundManager();
        private Dictionary<string, string[]> _groups = new Dictionary<string, string[]>();

        public static SoundManager Instance { get { return _instance; } }

        public void RegisterSoundGroup(string name, string waveBank, string soundBank)
        {
            _groups[name] = new string[] { waveBank, soundBank };
        }

        /// <summary>
        /// This stub always returns null, unlike Torque X, whose sound manager plays the cue
        /// through XACT and hands back its Cue. Callers here get no Cue to stop or adjust, and the
        /// group and cue names are never checked.
        /// </summary>
        public Cue PlaySound(string group, string cue)
        {
            return null;
        }

        /// <summary>
        /// The distance is ignored as well, and the result is always null.
        /// </summary>
        public Cue PlaySound(string group, string cue, float distance)
        {
            return null;
        }
    }

    /// <summary>
    /// The game on MonoGame: the graphics device manager (1280x720), the engine component and the scene
    /// loader. Each Update pumps input, ticks the process list and the scene, and deletes marked
    /// objects; Draw clears the screen.
    /// </summary>
    public class TorqueGame : Microsoft.Xna.Framework.Game
    {
        private static TorqueGame _instance;
        protected TorqueEngineComponent _engineComponent;
        private GraphicsDeviceManager _graphics;
        private SceneLoader _sceneLoader = new SceneLoader();

        public TorqueGame()
        {
            _instance = this;
            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = 1280;
            _graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "";
            SetupEngineComponent();
        }

        public static TorqueGame Instance { get { return _instance; } }

        public GraphicsDeviceManager GraphicsDeviceManager { get { return _graphics; } }

        public TorqueEngineComponent Engine { get { return _engineComponent; } }

        public SceneLoader SceneLoader { get { return _sceneLoader; } }

        protected virtual void SetupEngineComponent()
        {
            _engineComponent = new TorqueEngineComponent();
            _engineComponent.RegisterAssembly(GetType().Assembly);
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _engineComponent.Advance(gameTime);
            InputManager.Instance.Pump();
            ProcessList.Instance.Tick(dt);
            T2DSceneGraph.Instance.Update(dt);
            TorqueObjectDatabase.Instance.DeleteMarkedObjects();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
