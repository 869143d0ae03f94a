// Stands in for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks: the one storage device is the
// user's data folder, and a container is a folder in it.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string titleName)
        {
            // LocalApplicationData is $XDG_DATA_HOME (or ~/.local/share) on Linux.
            Path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames", titleName);
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// The folder that holds this container's files.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The game's install folder, without a trailing separator.
        /// </summary>
        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory.TrimEnd(System.IO.Path.DirectorySeparatorChar); }
        }

        public void Dispose()
        {
        }
    }
}
