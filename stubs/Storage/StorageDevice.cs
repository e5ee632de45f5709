// Stand-in for XNA's Microsoft.Xna.Framework.Storage.StorageDevice (the Xbox storage device
// selector): a working replacement over a folder on this machine. The root folder comes from
// the environment variable XNA_STORAGE_ROOT and defaults to a folder named after the program
// under the user's local application data. The selector completes at once with that device.
using System;
using System.IO;
using System.Reflection;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// IsConnected and the space figures create the root folder first and read the drive that holds
    /// it. Opening a container creates a subfolder named by the display name. Both Begin calls
    /// finish through CompletedAsyncResult before they return.
    /// </summary>
    public sealed class StorageDevice
    {
        public const string RootVariable = "XNA_STORAGE_ROOT";

        readonly string rootPath;

        StorageDevice(string rootPath)
        {
            this.rootPath = rootPath;
        }

        static string RootPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(RootVariable);
                if (string.IsNullOrEmpty(root))
                {
                    Assembly entry = Assembly.GetEntryAssembly();
                    string title = entry != null ? entry.GetName().Name : "XnaStorage";
                    root = Path.Combine(Environment.GetFolderPath(
                        Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
                        title, "Storage");
                }
                return Path.GetFullPath(root);
            }
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new StorageDevice(RootPath), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return CompletedAsyncResult.ResultOf<StorageDevice>(result);
        }

        public bool IsConnected
        {
            get
            {
                try
                {
                    Directory.CreateDirectory(rootPath);
                    return true;
                }
                catch (IOException) { return false; }
                catch (UnauthorizedAccessException) { return false; }
            }
        }

        DriveInfo Drive
        {
            get
            {
                Directory.CreateDirectory(rootPath);
                return new DriveInfo(Path.GetPathRoot(rootPath));
            }
        }

        public long FreeSpace { get { return Drive.AvailableFreeSpace; } }

        public long TotalSpace { get { return Drive.TotalSize; } }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            if (string.IsNullOrEmpty(displayName))
                throw new ArgumentNullException("displayName");
            string path = Path.Combine(rootPath, displayName);
            Directory.CreateDirectory(path);
            return CompletedAsyncResult.Complete(new StorageContainer(path), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return CompletedAsyncResult.ResultOf<StorageContainer>(result);
        }
    }
}
