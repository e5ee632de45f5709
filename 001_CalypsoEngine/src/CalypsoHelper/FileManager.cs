using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;
using CalypsoEngine;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace CalypsoHelper
    {
    public class FileManager
        {
        #region Variables
        public delegate void StorageDeviceDelegate(StorageDevice storageDevice);
        static StorageDeviceDelegate retrievalDelegateCopy;
        public enum StorageDeviceType { HardDrive, USB, MemoryUnit, None };
        static StorageDeviceType storageDeviceType = StorageDeviceType.None;
        static StorageDevice storageDevice;
        static bool saveRequested = false;
        static bool setDeviceRequested = false;
        static bool forceExecuteLocal = false;
        static IEnumerable<string> contentFiles;
        static IEnumerable<string> dataFiles;

        #endregion

        
        public static StorageDeviceType DeviceType
            {
            get
                {
                return storageDeviceType;
                }
            }

        public static string DeviceTypeString
            {
            get
                {
                switch (storageDeviceType)
                    {
                    case (StorageDeviceType.HardDrive):
                    return "Hard Drive";
                    case (StorageDeviceType.MemoryUnit):
                    return "Memory Unit";
                    case (StorageDeviceType.USB):
                    return "USB Drive";
                    default:
                    return "No storage device selected";
                    }
                }
            }

        static public bool StorageDeviceSelected
            {
            get
                {
                return !(storageDevice == null);
                }
            }

        static public bool StorageDeviceConnected
            {
            get
                {
                return (storageDevice != null && storageDevice.IsConnected);
                }
            }

        public static IEnumerable<string> ContentFiles
            {
            get
                {
                return contentFiles;
                }
            }

        public static IEnumerable<string> DataFiles
            {
            get
                {
                return dataFiles;
                }
            }

        public static void Update()
            {
            if (saveRequested && !Guide.IsVisible)
                {
                // A selector request that was deferred because the Guide was open is retried here
                // each frame once the Guide closes; Update must be polled for deferred requests to
                // run.
                StorageDevice.BeginShowSelector(GameConstants.leadController, GetStorageDeviceResult, retrievalDelegateCopy);
                saveRequested = false;
                }

            if (setDeviceRequested && !Guide.IsVisible)
                {
                StorageDevice.BeginShowSelector(GameConstants.leadController, OnStorageDeviceSet, null);
                setDeviceRequested = false;
                }
            }

        
        
        /// <summary>
        /// Allows the user to set the default storage device.
        /// </summary>
        public static void SetStorageDevice()
            {
            if (!Guide.IsVisible)
                {
                
                StorageDevice.BeginShowSelector(
                    GameConstants.leadController,
                    OnStorageDeviceSet, null);
                }
            else
                {
                setDeviceRequested = true;
                }
            }
        
        
        #region OnStorageDeviceSet
        static void OnStorageDeviceSet(IAsyncResult result)
            {
            storageDevice = StorageDevice.EndShowSelector(result);
            
            if (storageDevice == null)
                {
                Text.DisplayMessage("Storage device not selected.");
                }
            else
                {
                try
                    {
                    // TotalSpace can throw if the device is pulled right after selection, which is
                    // why it is wrapped and reported as removal.
                    storageDeviceType = DetermineStorageDeviceType(storageDevice.TotalSpace);
                    Text.DisplayMessage(DeviceTypeString + " selected as storage device.");
                    }
                catch
                    {
                    Text.DisplayMessage("Error: Storage device removed.");
                    }
                
                }
            
            }
        #endregion

        #region CheckStorageDevice
        public static void CheckStorageDevice()
            {
            if (storageDevice != null)
                {
                // Integer division by 10^9 gives whole decimal gigabytes, rounded down; anything
                // under 1 GB shows as 0.
                Text.DisplayMessage("Free Space Available: " + (storageDevice.FreeSpace / 1000000000) + " GB");
                }
            else
                {
                Text.DisplayMessage("Storage device not yet selected.");
                }
            }
        #endregion

        #region NewSaveFile
        /// <summary>
        /// Clears the storage device and shows the selector again;
        /// the delegate is called with the chosen storage device.
        /// </summary>
        /// <returns>Whether the call could be completed at the moment.</returns>
        public static bool SetStorageDevice(StorageDeviceDelegate retrievalDelegate, bool abort, bool forceExecute)
            {
            // Any existing device is discarded, so the selector always opens. The return value is
            // always true, and abort is not used.
            if (retrievalDelegate == null)
                throw new ArgumentNullException("retrievalDelegate");

            // forceExecute is kept in a static field read by GetStorageDeviceResult; a later call
            // made before the selector returns replaces it.
            forceExecuteLocal = forceExecute;
            
            storageDevice = null;
            if (Guide.IsVisible == false)
                {
                // Pop up the storage device selector.
                StorageDevice.BeginShowSelector(GameConstants.leadController, GetStorageDeviceResult, retrievalDelegate);
                }
            else
                {
                saveRequested = true;
                // Only one deferred request is kept; a second call while the Guide is visible
                // replaces the earlier delegate.
                retrievalDelegateCopy = retrievalDelegate;
                }

            return true;
            }
        #endregion

        #region NewLoadFile
        public static bool GetStorageDevice(StorageDeviceDelegate retrievalDelegate, bool abort)
            {
            return GetStorageDevice(retrievalDelegate, abort, false);
            }

        public static bool GetStorageDevice(StorageDeviceDelegate retrievalDelegate, bool abort, bool forceExecute)
            {
            if (retrievalDelegate == null)
                throw new ArgumentNullException("retrievalDelegate");

            forceExecuteLocal = forceExecute;

            // See if the storageDevice has already been set, and 
            // restore memory of which storage device was in use
            // if so.
            if (storageDevice != null)
                {
                // A connected device is reused and the delegate runs at once, on the caller's
                // thread. Otherwise the selector runs and the delegate fires later from its
                // callback.
                if (storageDevice.IsConnected)
                    {
                    retrievalDelegate.Invoke(storageDevice);

                    return true;
                    }
                
                else
                    {
                    // If it's disconnected, abort
                    if (abort)
                        {
                        Text.DisplayMessage("Error: Storage device was removed.  Operation aborted.");
                        // When abort is false, a disconnected device falls through and the
                        // selector opens again.
                        return false;
                        }
                    }
                    
                }

            storageDevice = null;
            if (Guide.IsVisible == false)
                {
                // Pop up the storage device selector.
                StorageDevice.BeginShowSelector(GameConstants.leadController, GetStorageDeviceResult, retrievalDelegate);
                }
            else
                {
                saveRequested = true;
                retrievalDelegateCopy = retrievalDelegate;
                }

            return true;
            }

        public static bool GetStorageDevice(StorageDeviceDelegate retrievalDelegate)
            {
            return GetStorageDevice(retrievalDelegate, true);
            }
        #endregion


        static StorageDeviceType DetermineStorageDeviceType(long totalSpace)
            {
            // Device type is only guessed from capacity: under 0.75 GB means memory unit, under 18
            // GB means USB, anything else means hard drive. For example, 2 GB gives USB.
            if (totalSpace < 0.75E9)
                {
                return StorageDeviceType.MemoryUnit;
                }
            else if (totalSpace < 18E9)
                return StorageDeviceType.USB;

            return StorageDeviceType.HardDrive;
            }



        #region GetStorageDeviceResult
        static void GetStorageDeviceResult(IAsyncResult result)
            {
            
            // This method is called after the user has selected a storage device
            // (or after the dialog was cancelled).
            if (result == null || !result.IsCompleted)
                {
                return;
                }

            // Get the result.  This method can return null if the dialog was cancelled.
            storageDevice = StorageDevice.EndShowSelector(result);
            
            // But hopefully it will not
            if ((storageDevice != null && storageDevice.IsConnected) ||
                forceExecuteLocal)
                {
                try
                    {
                    // Get the delegate argument that we passed in.
                    StorageDeviceDelegate retrievalDelegate = result.AsyncState as StorageDeviceDelegate;
                    if (retrievalDelegate != null)
                        {
                        // Call the original delegate passed in with the storage device.
                        retrievalDelegate(storageDevice);
                        }

                    if (storageDevice != null)
                        {
                        storageDeviceType = DetermineStorageDeviceType(storageDevice.TotalSpace);
                        Text.DisplayMessage(DeviceTypeString + " selected.");
                        }
                    }
                catch
                    {
                    Text.DisplayMessage("Error: Storage device removed during operation.");
                    }
            
                }
            }
        #endregion

       


        #region SaveFile
        /// <summary>
        /// Must be run from game-thread.  
        /// Saves an object to an XML file in the active storage device.
        /// </summary>
        public static void SaveFile(string fileName, Object data, StorageContainer container)
            {

            // OpenFile with Create truncates any existing file. Serialize errors are caught here,
            // but an OpenFile failure reaches the caller.
            Stream stream = container.OpenFile(fileName, FileMode.Create);

            try
                {
                // XmlSerializer needs a public type with a parameterless constructor; the
                // serializer is built from the runtime type of data, so a null data throws.
                XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());
                xmlSerializer.Serialize(stream, data);
                }
            catch(Exception)
                {
                Text.DisplayMessage("Error: Storage device removed during save.");
                throw;
                }
            finally
                {
                stream.Close();
                }
            }

        /// <summary>
        /// Must be run from the game-thread.
        /// Saves an object to an XML file in the active storage device.
        /// </summary>
        public static bool SaveFile(string fileName, Object data)
            {
            if (storageDevice == null)
                throw new Exception("Attempted to save a file without the storage device set.");

            StorageContainer container = null;
            try
                {
                // The container is opened and disposed for each save, so no container stays open
                // between calls.
                container = Functions.OpenContainer(storageDevice);
                SaveFile(fileName, data, container);
                container.Dispose();
                return true;
                }
            catch
                {
                if(container != null)
                    container.Dispose();

                return false;
                }
                
            }

        #endregion

        #region File Exists
        /// <summary>
        /// Must be run from the game-thread.
        /// </summary>
        /// <returns>Returns false if the file isn't found.</returns>
        public static bool FileExists(string fileName)
            {
            if (storageDevice == null)
                throw new Exception("Attempted to load a file without the storage device set.");

            if (storageDevice.IsConnected == false)
                return false;

            StorageContainer container = null;

            // Open the data container.  Will fail if storage device
            // was removed during game play.
            try
                {
                container = Functions.OpenContainer(storageDevice);
                }
            catch
                {
                Text.DisplayMessage("Error: Storage device removed during operation.");
                }

            // Returns false both when the file is absent and when the container could not be
            // opened.
            if (container == null || !container.FileExists(fileName))
                {
                if (container != null)
                    container.Dispose();

                return false;
                }

            if (container != null)
                container.Dispose();

            return true;
            }
        #endregion


        #region LoadFile
        /// <summary>
        /// Must be run from the game-thread.
        /// Returns null if the storage device has been removed or the 
        /// file has been removed since last access.
        /// </summary>
        public static Object LoadFile(string fileName, Type dataType)
            {
            if (storageDevice == null)
                throw new Exception("Attempted to load a file without the storage device set.");

            if (storageDevice.IsConnected == false)
                return null;

            StorageContainer container = null;
            Object data = null;

            // Open the data container.  Will fail if storage device
            // was removed during game play.
            try
                {
                container = Functions.OpenContainer(storageDevice);

                // See if the sought file is contained therein.
                // If not, close the container and return null
                if (!container.FileExists(fileName))
                    {
                    container.Dispose();
                    return null;
                    }

                // Open the file
                Stream stream = container.OpenFile(fileName, FileMode.Open, FileAccess.Read);

                // If there is an error deserializing, return null
                XmlSerializer xmlSerializer = new XmlSerializer(dataType);
                try
                    {
                    // Any parse error or type mismatch yields null, so callers cannot tell a
                    // corrupt file from a missing one.
                    data = xmlSerializer.Deserialize(stream);
                    }
                catch
                    {
                    data = null;
                    }
                stream.Close();

                container.Dispose();
                }
            catch
                {
                if (container != null)
                    container.Dispose();
                }

            return data;
            }
        #endregion

       /// <summary>
        /// Writes an object to the title-location.
        /// </summary>
        public static void SaveToTitleLocation(string fileName, Object data)
            {
            // Open the file
            Stream stream = null;
            
            try
                {
                // TitleContainer streams are read-only, so a writable file stream is created in the
                // program's folder, where TitleContainer reads.
                stream = File.Create(Path.Combine(AppContext.BaseDirectory, fileName));
                }

            catch
                {
                //this exception occurs on the xbox 360 because you can't write to 
                //the titlelocation
                throw new Exception("You just tried to write to the Title Location.  You can't do that on an Xbox 360!");
                }

            Type generateSerializer = data.GetType();

            try
                {
                XmlSerializer xmlSerializer = new XmlSerializer(generateSerializer);
                xmlSerializer.Serialize(stream, data);
                }
            finally
                {
                stream.Close();
                }
            }

        static public void LoadManifest(ContentManager Content)
            {
            List<string> manifest = null;
            try
                {
                // A missing manifest is ignored and leaves both file lists null; callers must
                // handle null.
                manifest = Content.Load<List<string>>("manifest");
                }
            catch
                {
                }

            if (manifest != null)
                {
                // Names without an extension are treated as compiled content assets, and names
                // with one as raw data files. The queries are lazy, so they run against the
                // manifest list on each enumeration.
                contentFiles = manifest.Where(file => !Path.HasExtension(file));
                dataFiles = manifest.Where(file => Path.HasExtension(file));
                }
            }
        /// <summary>
        /// Loads an object from the title-location.
        /// </summary>
        public static object LoadFromTitleLocation(string fileName, Type dataType)
            {
            // Open the file
            Stream stream = TitleContainer.OpenStream(fileName);

            XmlSerializer xmlSerializer = new XmlSerializer(dataType);

            Object data = null;
            
            try
                {
                data = xmlSerializer.Deserialize(stream);
                }
            catch
                {
                data = null;
                }

            stream.Close();

            return data;
            }
        }
    
    }
