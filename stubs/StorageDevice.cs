// Stand-in for the Xbox 360 storage device: the one device is the folder SavedGames under the
// user's local application data folder (XDG_DATA_HOME on Linux). It is connected while that folder
// exists.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly string Folder;

        StorageDevice(string folder)
        {
            Folder = folder;
        }

        internal static StorageDevice Select()
        {
            string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames");
            Directory.CreateDirectory(folder);
            return new StorageDevice(folder);
        }

        public bool IsConnected { get { return Directory.Exists(Folder); } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(Directory.CreateDirectory(System.IO.Path.Combine(Folder, titleName)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path { get; private set; }

        internal StorageContainer(string path)
        {
            Path = path;
        }

        public void Dispose() { }
    }
}
