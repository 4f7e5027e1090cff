// Stand-in for the Torque X engine's core (GarageGames.Torque.Core): objects, components,
// the object database, object types and the console. A plain host, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.Core
{
    /// <summary>Marks a type the scene files may name.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaTypeAttribute : Attribute
    {
        public string Name;
        public string DefaultValue;
    }

    /// <summary>Marks a field or property the scene files may set.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaFieldAttribute : Attribute
    {
        public string Name;
        public bool ExportField;

        public TorqueXmlSchemaFieldAttribute()
        {
        }

        public TorqueXmlSchemaFieldAttribute(string name, bool exportField)
        {
            Name = name;
            ExportField = exportField;
        }
    }

    /// <summary>Names a component type another one needs.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TorqueXmlSchemaDependencyAttribute : Attribute
    {
        public Type Type;
    }

    /// <summary>Marks a member that cloning leaves alone.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class TorqueCloneIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// A set of object type bits. Types are made by TorqueObjectDatabase.GetObjectType.
    /// </summary>
    public struct TorqueObjectType
    {
        private ulong _bits;

        public TorqueObjectType(ulong bits)
        {
            _bits = bits;
        }

        public static TorqueObjectType NoObjects { get { return new TorqueObjectType(0); } }

        public static TorqueObjectType AllObjects { get { return new TorqueObjectType(ulong.MaxValue); } }

        public bool Valid { get { return _bits != 0; } }

        public bool Test(TorqueObjectType type)
        {
            return (_bits & type._bits) != 0;
        }

        public static TorqueObjectType operator +(TorqueObjectType a, TorqueObjectType b)
        {
            return new TorqueObjectType(a._bits | b._bits);
        }

        public static TorqueObjectType operator -(TorqueObjectType a, TorqueObjectType b)
        {
            return new TorqueObjectType(a._bits & ~b._bits);
        }

        public static bool operator ==(TorqueObjectType a, TorqueObjectType b)
        {
            return a._bits == b._bits;
        }

        public static bool operator !=(TorqueObjectType a, TorqueObjectType b)
        {
            return a._bits != b._bits;
        }

        public override bool Equals(object obj)
        {
            return obj is TorqueObjectType && ((TorqueObjectType)obj)._bits == _bits;
        }

        public override int GetHashCode()
        {
            return _bits.GetHashCode();
        }
    }

    /// <summary>
    /// An object of the game world: a name, an id, a set of components and an object type.
    /// </summary>
    public class TorqueObject
    {
        private TorqueComponentContainer _components;
        internal bool _registered;

        public TorqueObject()
        {
            _components = new TorqueComponentContainer(this);
        }

        public string Name { get; set; }

        public uint ObjectId { get; internal set; }

        public bool IsRegistered { get { return _registered; } }

        public bool IsTemplate { get; set; }

        /// <summary>The object this one is grouped under: a folder, or a GUI control for GUI objects.</summary>
        public TorqueObject Folder { get; set; }

        public bool PoolWithComponents { get; set; }

        public TorqueObjectType ObjectType { get; set; }

        public TorqueComponentContainer Components { get { return _components; } }

        /// <summary>Set true, the object is unregistered at the end of the frame.</summary>
        public bool MarkForDelete
        {
            get { return _markForDelete; }
            set
            {
                _markForDelete = value;
                if (value && _registered)
                {
                    TorqueObjectDatabase.Instance._marked.Add(this);
                }
            }
        }
        private bool _markForDelete;

        public bool TestObjectType(TorqueObjectType type)
        {
            return ObjectType.Test(type);
        }

        public void SetObjectType(TorqueObjectType type, bool set)
        {
            ObjectType = set ? ObjectType + type : ObjectType - type;
        }

        /// <summary>A new object of the same type, with CopyTo run on it and on each component.</summary>
        public virtual TorqueObject Clone()
        {
            TorqueObject obj = (TorqueObject)Activator.CreateInstance(GetType());
            CopyTo(obj);
            foreach (TorqueComponent c in _components)
            {
                TorqueComponent copy = (TorqueComponent)Activator.CreateInstance(c.GetType());
                c.CopyTo(copy);
                obj.Components.AddComponent(copy);
            }
            return obj;
        }

        public virtual void CopyTo(TorqueObject obj)
        {
            obj.Name = null;
            obj.ObjectType = ObjectType;
            obj.IsTemplate = false;
        }

        internal virtual bool _OnRegister()
        {
            foreach (TorqueComponent c in _components.ToArray())
            {
                c.Owner = this;
                if (!c._OnRegisterInternal(this))
                {
                    return false;
                }
            }
            foreach (TorqueComponent c in _components.ToArray())
            {
                c._RegisterInterfacesInternal(this);
            }
            return true;
        }

        internal virtual void _OnUnregister()
        {
            foreach (TorqueComponent c in _components.ToArray())
            {
                c._OnUnregisterInternal();
            }
        }
    }

    /// <summary>The components of one object, in the order they were added.</summary>
    public class TorqueComponentContainer : IEnumerable<TorqueComponent>
    {
        private TorqueObject _owner;
        private List<TorqueComponent> _list = new List<TorqueComponent>();

        public TorqueComponentContainer(TorqueObject owner)
        {
            _owner = owner;
        }

        public void AddComponent(TorqueComponent component)
        {
            _list.Add(component);
            component.Owner = _owner;
            if (_owner._registered)
            {
                component._OnRegisterInternal(_owner);
                component._RegisterInterfacesInternal(_owner);
            }
        }

        public void Add(TorqueComponent component)
        {
            AddComponent(component);
        }

        public T FindComponent<T>() where T : class
        {
            foreach (TorqueComponent c in _list)
            {
                T t = c as T;
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        public TorqueComponent[] ToArray()
        {
            return _list.ToArray();
        }

        public IEnumerator<TorqueComponent> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    /// <summary>A part of an object's behaviour, registered with its owner.</summary>
    public class TorqueComponent
    {
        public TorqueObject Owner { get; internal set; }

        internal bool _OnRegisterInternal(TorqueObject owner)
        {
            return _OnRegister(owner);
        }

        internal void _RegisterInterfacesInternal(TorqueObject owner)
        {
            _RegisterInterfaces(owner);
        }

        internal void _OnUnregisterInternal()
        {
            _OnUnregister();
        }

        protected virtual bool _OnRegister(TorqueObject owner)
        {
            return true;
        }

        protected virtual void _OnUnregister()
        {
        }

        protected virtual void _RegisterInterfaces(TorqueObject owner)
        {
        }

        public virtual void CopyTo(TorqueComponent obj)
        {
        }
    }

    /// <summary>A group of objects; registered objects go into the current folder.</summary>
    public class TorqueFolder : TorqueObject, IEnumerable<TorqueObject>
    {
        internal List<TorqueObject> _objects = new List<TorqueObject>();

        public IEnumerator<TorqueObject> GetEnumerator()
        {
            return ((IEnumerable<TorqueObject>)_objects.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Registers objects: ids from 1 up, names to find them by, the current folder and the
    /// objects marked for delete.
    /// </summary>
    public class TorqueObjectDatabase
    {
        private static TorqueObjectDatabase _instance = new TorqueObjectDatabase();
        private uint _nextId = 1;
        private int _nextTypeBit;
        private Dictionary<uint, TorqueObject> _byId = new Dictionary<uint, TorqueObject>();
        private Dictionary<string, ulong> _types = new Dictionary<string, ulong>();
        private TorqueFolder _rootFolder = new TorqueFolder();
        private TorqueFolder _currentFolder;
        internal List<TorqueObject> _marked = new List<TorqueObject>();

        public static TorqueObjectDatabase Instance { get { return _instance; } }

        public TorqueObjectDatabase()
        {
            _rootFolder.Name = "RootFolder";
            _currentFolder = _rootFolder;
        }

        public TorqueFolder CurrentFolder
        {
            get { return _currentFolder; }
            set { _currentFolder = value ?? _rootFolder; }
        }

        /// <summary>The object type of that name, made with a new bit the first time.</summary>
        public TorqueObjectType GetObjectType(string name)
        {
            ulong bits;
            if (!_types.TryGetValue(name, out bits))
            {
                bits = 1UL << _nextTypeBit++;
                _types[name] = bits;
            }
            return new TorqueObjectType(bits);
        }

        public bool Register(TorqueObject obj)
        {
            if (obj == null || obj._registered)
            {
                return false;
            }
            obj.ObjectId = _nextId++;
            obj._registered = true;
            _byId[obj.ObjectId] = obj;
            obj.Folder = _currentFolder;
            _currentFolder._objects.Add(obj);
            if (!obj._OnRegister())
            {
                Unregister(obj);
                return false;
            }
            return true;
        }

        public void Unregister(TorqueObject obj)
        {
            if (obj == null || !obj._registered)
            {
                return;
            }
            obj._OnUnregister();
            obj._registered = false;
            _byId.Remove(obj.ObjectId);
            TorqueFolder folder = obj.Folder as TorqueFolder;
            if (folder != null)
            {
                folder._objects.Remove(obj);
            }
            ProcessList.Instance.RemoveObject(obj);
        }

        public TorqueObject FindObject(string name)
        {
            return FindObject<TorqueObject>(name);
        }

        public T FindObject<T>(string name) where T : class
        {
            if (name == null)
            {
                return null;
            }
            foreach (TorqueObject obj in _byId.Values)
            {
                if (obj.Name == name && obj is T)
                {
                    return obj as T;
                }
            }
            return null;
        }

        public TorqueObject FindObject(uint id)
        {
            TorqueObject obj;
            _byId.TryGetValue(id, out obj);
            return obj;
        }

        public void DeleteMarkedObjects()
        {
            TorqueObject[] marked = _marked.ToArray();
            _marked.Clear();
            foreach (TorqueObject obj in marked)
            {
                Unregister(obj);
            }
        }
    }

    /// <summary>Checks that stop the game when they fail.</summary>
    public static class Assert
    {
        public static void Fatal(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }
    }

    /// <summary>
    /// The game's log: lines go to the log file while logging is enabled and to standard output
    /// when echo is on. Commands are logged; the exec file's lines run as commands at start.
    /// </summary>
    public class DevConsole
    {
        private static DevConsole _instance;
        private string _logFile;
        private bool _echo;

        public DevConsole(string logFile, bool echo, string execFile)
        {
            _instance = this;
            _logFile = logFile;
            _echo = echo;
            IsLoggingEnabled = true;
            IsConsoleEnabled = true;
            if (!string.IsNullOrEmpty(execFile) && File.Exists(execFile.Replace('\\', '/')))
            {
                foreach (string line in File.ReadAllLines(execFile.Replace('\\', '/')))
                {
                    Command(line);
                }
            }
        }

        public static DevConsole Instance { get { return _instance; } }

        public static bool IsGodMode { get; set; }

        /// <summary>
        /// This stub always returns false because it has no console view to read keys, while Torque
        /// X's console reports true while its view is open and taking input.
        /// </summary>
        public static bool IsProcessingInput { get { return false; } }

        public static object DevModeComponentObject { get; set; }

        public bool IsLoggingEnabled { get; set; }

        public bool IsConsoleEnabled { get; set; }

        public static void Log(string text)
        {
            _Write(text);
        }

        /// <summary>
        /// This stub drops the color and writes only the text, while Torque X's console shows the
        /// line in that color in its on-screen log.
        /// </summary>
        public static void Log(string text, Microsoft.Xna.Framework.Color color)
        {
            _Write(text);
        }

        /// <summary>
        /// This stub ignores both color and showLog and writes the text as the one-argument Log
        /// does, while Torque X's console uses them for its on-screen view.
        /// </summary>
        public static void Log(string text, Microsoft.Xna.Framework.Color color, bool showLog)
        {
            _Write(text);
        }

        /// <summary>Opens the console's log view; the stand-in has no view.</summary>
        public void ShowLog()
        {
        }

        public static void Warning(string text)
        {
            _Write("Warning: " + text);
        }

        public static void Error(string text)
        {
            _Write("Error: " + text);
        }

        public static void Command(string text)
        {
            _Write("> " + text);
        }

        /// <summary>
        /// This stub has an empty body, while in Torque X this call updates the on-screen console
        /// each frame.
        /// </summary>
        public void Update(bool active)
        {
        }

        private static void _Write(string text)
        {
            DevConsole console = _instance;
            if (console == null)
            {
                return;
            }
            if (console.IsLoggingEnabled && !string.IsNullOrEmpty(console._logFile))
            {
                File.AppendAllText(console._logFile.Replace('\\', '/'), text + Environment.NewLine);
            }
            if (console._echo)
            {
                Console.WriteLine(text);
            }
        }
    }
}

namespace GarageGames.Torque.MathUtil
{
    /// <summary>A rectangle in floats: an animation frame's area of its image.</summary>
    public struct RectangleF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
