// Stand-in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks: a device is the
// user's data directory, and a container is a real folder in it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        /// <summary>Opens (creating it) the folder of that name under the user's data directory.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        public StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public void Dispose()
        {
        }
    }
}
