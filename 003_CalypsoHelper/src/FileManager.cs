using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace CalypsoHelper
{
    public class FileManager
    {
        public enum StorageDeviceType
        {
            HardDrive,
            USB,
            MemoryUnit,
            None
        }

        private static bool saveRequested = false;
        private static bool setDeviceRequested = false;
        private static bool forceExecuteLocal = false;
        private static StorageDevice storageDevice;
        private static StorageDeviceDelegate retrievalDelegateCopy;
        private static StorageDeviceType storageDeviceType = StorageDeviceType.None;
        /// <summary>
        /// Method that takes a StorageDevice as an argument.
        /// </summary>
        /// <param name="storageDevice">StorageDevice to use</param>
        public delegate void StorageDeviceDelegate(StorageDevice storageDevice);

        /// <summary>
        /// Gets the DeviceType confirmed by CheckStorageDevice.  
        /// Default value is StorageDeviceType.None
        /// </summary>
        public static StorageDeviceType DeviceType { get { return FileManager.storageDeviceType; } }
        /// <summary>
        /// Gets a string representation of the storage device
        /// confirmed by CheckStorageDevice.
        /// </summary>
        public static string DeviceTypeString
        {
            get
            {
                if (storageDeviceType == StorageDeviceType.HardDrive)
                {
                    return "Hard Drive";
                }
                else if (storageDeviceType == StorageDeviceType.MemoryUnit)
                {
                    return "Memory Unit";
                }
                else if (storageDeviceType == StorageDeviceType.USB)
                {
                    return "USB Drive";
                }
                else
                    return "No storage device selected";
            }
        }
        /// <summary>
        /// Gets whether a device has been selected
        /// </summary>
        public static bool StorageDeviceSelected { get { return FileManager.storageDevice != null; } }
        /// <summary>
        /// Gets whether this device is connected
        /// </summary>
        public static bool StorageDeviceConnected { get { return storageDevice != null && storageDevice.IsConnected; } }

        public static void Update()
        {
            // Selector requests that were deferred while the Guide was showing are issued here
            // once it closes, so this must be called every frame for deferred saves to happen.
            if (FileManager.saveRequested && !Guide.IsVisible)
            {
                // Uses the delegate stored when the request was deferred; a second deferred
                // request before this runs replaces the first delegate.
                Guide.BeginShowStorageDeviceSelector(GameConstants.leadController, GetStorageDeviceResult, retrievalDelegateCopy);
                saveRequested = false;
            }
            if (FileManager.setDeviceRequested && !Guide.IsVisible)
            {
                Guide.BeginShowStorageDeviceSelector(GameConstants.leadController, OnStorageDeviceSet, null);
                setDeviceRequested = false;
            }
        }

        /// <summary>
        /// Sets the storage device
        /// </summary>
        public static void SetStorageDevice()
        {
            if (!Guide.IsVisible)
            {
                Guide.BeginShowStorageDeviceSelector(GameConstants.leadController, OnStorageDeviceSet, null);
            }
            else
            {
                setDeviceRequested = true;
            }
        }

        /// <summary>
        /// Callback when storage device set from pause menu
        /// </summary>
        /// <param name="result"></param>
        private static void OnStorageDeviceSet(IAsyncResult result)
        {
            storageDevice = Guide.EndShowStorageDeviceSelector(result);
            if (storageDevice == null)
            {
                Text.DisplayMessage("Storage device not selected.");
                return;
            }
            try
            {
                CheckStorageDevice();
                // CheckStorageDevice runs first and can throw if the device is removed, in which
                // case the type is left unchanged.
                storageDeviceType = DetermineStorageDeviceType(storageDevice.TotalSpace);
                Text.DisplayMessage(DeviceTypeString + " selected as storage device.");
            }
            catch
            {
                Text.DisplayMessage("Error: Storage device removed.");
            }
        }
        
        /// <summary>
        /// Displays the free space on the current storage device,
        /// or a message if no storage device has been selected yet.
        /// </summary>
        public static void CheckStorageDevice()
        {
            if (storageDevice != null)
            {
                // Integer division in decimal gigabytes, so 1,999,999,999 free bytes shows as 1
                // GB.
                Text.DisplayMessage("Free Space Available: " + (storageDevice.FreeSpace / 1000000000).ToString() + " GB");
            }
            else
            {
                Text.DisplayMessage("Storage device not yet selected.");
            }
        }

        /// <summary>
        /// Set the current storage selector.
        /// </summary>
        /// <param name="retrievalDelegate">Delegate pointing to a method that takes a StorageDevice as an argument.</param>
        /// <param name="abort">If the selector must be shown, if it's cancelled should the retrievalDelegate be called?</param>
        /// <param name="forceExecute">If ture, function will execute whether or not the status of the storage device is actually valid.</param>
        public static bool SetStorageDevice(StorageDeviceDelegate retrievalDelegate, bool abort, bool forceExecute)
        {
            if (retrievalDelegate == null)
                throw new ArgumentNullException("retrievalDelegate");

            forceExecuteLocal = forceExecute;

            // Clearing the device first means StorageDeviceSelected reports false until the new
            // selection completes, and it stays false if the selection is cancelled.
            storageDevice = null;

            if (!Guide.IsVisible)
            {
                // No StorageDevice is currently selected, and none is selected. 
                // Start selection process.
                Guide.BeginShowStorageDeviceSelector(GameConstants.leadController, GetStorageDeviceResult, retrievalDelegate);
            }
            else
            {
                saveRequested = true;
                retrievalDelegateCopy = retrievalDelegate;
            }

            return true;
        }


        /// <summary>
        /// Get a valid storage device, if available
        /// </summary>
        /// <param name="retrievalDelegate">Delegate pointing to a method that takes a StorageDevice as an argument.</param>
        /// <param name="abort">If the selector must be shown, if it's cancelled should the retrievalDelegate be called?</param>
        public static bool GetStorageDevice(StorageDeviceDelegate retrievalDelegate, bool abort)
        {
            return FileManager.GetStorageDevice(retrievalDelegate, abort, false);
        }

        /// <summary>
        /// Get a valid storage device, if available
        /// </summary>
        /// <param name="retrievalDelegate">Delegate pointing to a method that takes a StorageDevice as an argument.</param>
        /// <param name="abort">If the selector must be shown, if it's cancelled should the retrievalDelegate be called?</param>
        /// <param name="forceExecute">If ture, function will execute whether or not the status of the storage device is actually valid.</param>
        public static bool GetStorageDevice(StorageDeviceDelegate retrievalDelegate, bool abort, bool forceExecute)
        {
            if (retrievalDelegate == null)
                throw new ArgumentNullException("retrievalDelegate");

            forceExecuteLocal = forceExecute;

            // A connected device is reused without showing the selector, and the delegate runs
            // synchronously within this call.
            if (storageDevice != null)
            {
                if (storageDevice.IsConnected )
                {
                    retrievalDelegate(storageDevice);
                    return true;
                }
                else
                {
                    // With abort false, a disconnected device falls through and the selector is
                    // shown again.
                    if (abort)
                    {
                        Text.DisplayMessage("Error: Storage device was removed.  Operation aborted.");
                        return false;
                    }
                }
            }

            // Reached with no device or a disconnected one; clearing it ensures the selector
            // result alone decides the device.
            storageDevice = null;

            if (!Guide.IsVisible)
            {
                // No StorageDevice is currently selected, and none is selected. 
                // Start selection process.
                Guide.BeginShowStorageDeviceSelector(GameConstants.leadController, GetStorageDeviceResult, retrievalDelegate);
            }
            else
            {
                saveRequested = true;
                retrievalDelegateCopy = retrievalDelegate;
            }

            // True only means the request was started or deferred, not that the delegate has run
            // or a save has succeeded.
            return true;
        }

        /// <summary>
        /// Get a valid storage device, if available
        /// </summary>
        /// <param name="retrievalDelegate">Delegate pointing to a method that takes a StorageDevice as an argument.</param>
        public static bool GetStorageDevice(StorageDeviceDelegate retrievalDelegate)
        {
            return FileManager.GetStorageDevice(retrievalDelegate, true);
        }

        /// <summary>
        /// Picks a device type from capacity alone, as no other device details are used. Under
        /// 750,000,000 bytes counts as a memory unit, under 18,000,000,000 as USB and anything
        /// larger as a hard drive; for example 16,000,000,000 bytes reports USB.
        /// </summary>
        static StorageDeviceType DetermineStorageDeviceType(long totalSpace)
        {
            if (totalSpace < 750000000)
            {
                // 750 MB or less
                return StorageDeviceType.MemoryUnit;
            }
            else if (totalSpace < 18000000000)
            {
                // Less than 18GB
                return StorageDeviceType.USB;
            }
            else 
            {
                // 18GB or greater
                return StorageDeviceType.HardDrive;
            }
        }

        /// <summary>
        /// Callback method given to IAsyncResult
        /// </summary>
        /// <param name="result"></param>
        static void GetStorageDeviceResult(IAsyncResult result)
        {
            // Store the selection in storageDevice.
            if (result == null)
            {
                return;
            }

            // Returning on an incomplete result leaves the delegate uncalled and the previous
            // storageDevice unchanged.
            if (!result.IsCompleted)
            {
                return;
            }

            // Ending the selector replaces any previously chosen device, so a cancelled selector
            // leaves storageDevice null.
            storageDevice = Guide.EndShowStorageDeviceSelector(result);

            // The && binds before the ||, so forceExecuteLocal runs the delegate even when the
            // selector was cancelled and storageDevice is null. The delegate must then cope with a
            // null device.
            if (storageDevice != null && storageDevice.IsConnected || forceExecuteLocal)
            {
                try
                {
                    // Now that we have a valid storage device, perform the action
                    StorageDeviceDelegate retrievalDelegate = result.AsyncState as StorageDeviceDelegate;
                    if (retrievalDelegate != null)
                    {
                        retrievalDelegate(storageDevice);
                    }

                    // The device type is only updated after the delegate has run, so a delegate
                    // that reads DeviceType sees the previous selection.
                    if (storageDevice != null)
                    {
                        // Set the storage device type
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

        /// <summary>
        /// Saves a specified file within the device.
        /// IMPORTANT NOTE:   You still have to wrap this function 
        /// to handle the cases where there is no hard drive, 
        /// as you won't be able to just call this function.
        /// Will save the specified file to the device with
        /// the passed in container, which allows for you to 
        /// pass the container around by reference.
        /// </summary>
        /// <param name="fileName">XML File name</param>
        /// <param name="data">Object to save</param>
        /// <param name="container">Storage container</param>
        public static void SaveFile(string fileName, object data,
            StorageContainer container)
        {
            string filePath = Path.Combine(container.Path, fileName);
            // FileMode.Create truncates any existing file before serialization, so a failed
            // serialize leaves a partial or empty file.
            FileStream saver = File.Open(filePath, FileMode.Create);
            XmlSerializer ser = new XmlSerializer(data.GetType());
            try
            {
                ser.Serialize(saver, data);
            }
            catch
            {
                // Serialize failures are reported here and rethrown, so the caller that
                // returns a bool gets false after a failed serialize.
                Text.DisplayMessage("Error: Storage device removed during save.");
                saver.Close();
                throw;
            }
            saver.Close();
        }

        /// <summary>
        /// Creates a file and returns true if succeeded.
        /// </summary>
        /// <param name="fileName">XML File name</param>
        /// <param name="data">Object to save</param>
        public static bool SaveFile(string fileName, object data)
        {
            // Calling save before any device has been selected throws instead of returning false.
            if (storageDevice == null)
                throw new Exception("Attempted to save a file without the storage device set.");

            StorageContainer container = null;
            try
            {
                // Every call opens and disposes its own container, so no container is held open
                // between saves.
                container = storageDevice.OpenContainer(GameConstants.Instance().SaveGameContainerName);
                FileManager.SaveFile(fileName, data, container);
                container.Dispose();
                return true;
            }
            catch
            {
                if (container != null)
                {
                    container.Dispose();
                }
                return false;
            }
        }

        /// <summary>
        /// Checks if a file exists on the device.
        /// </summary>
        /// <param name="fileName">File name to search for</param>
        /// <returns></returns>
        public static bool FileExists(string fileName)
        {
            if (storageDevice == null)
                throw new Exception("Attempted to load a file without the storage device set.");

            if (!storageDevice.IsConnected)
            {
                return false;
            }

            StorageContainer container = null;
            string filePath = "";
            try
            {
                container = storageDevice.OpenContainer(GameConstants.Instance().SaveGameContainerName);
                filePath = Path.Combine(container.Path, fileName);
            }
            catch
            {
                Text.DisplayMessage("Error: Storage device removed during operation.");
            }
            // If opening the container failed, filePath is still empty and File.Exists returns
            // false, so the method returns false rather than throwing.
            if (!File.Exists(filePath))
            {
                if (container != null)
                {
                    container.Dispose();
                }
                return false;
            }

            if (container != null)
            {
                container.Dispose();
            }

            return true;
        }
        /// <summary>
        /// Static function that will load a file
        /// 
        /// Returns null if anything goes wrong
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static object LoadFile(string fileName, Type dataType)
        {
            if (storageDevice == null)
                throw new Exception("Attempted to load a file without the storage device set.");

            if (!storageDevice.IsConnected)
            {
                return null;
            }

            StorageContainer container = null;
            object data = null;
            try
            {
                container = storageDevice.OpenContainer(GameConstants.Instance().SaveGameContainerName);

                string filePath = Path.Combine(container.Path, fileName);
                // A missing file returns null, the same as a failed read, so callers cannot tell
                // the two apart.
                if (!File.Exists(filePath))
                {
                    container.Dispose();
                    return null;
                }
                FileStream saver = File.Open(filePath, FileMode.Open, FileAccess.Read);
                XmlSerializer ser = new XmlSerializer(dataType);
                try
                {
                    data = ser.Deserialize(saver);
                }
                catch
                {
                    // Malformed or mismatched XML yields null rather than an exception.
                    data = null;
                }
                saver.Close();
                container.Dispose();
            }
            catch
            {
                if (container != null)
                {
                    container.Dispose();
                }
            }

            return data;
        }

        /// <summary>
        /// Attepts to save the data to the title location
        /// This should work in debug but not on a 360
        /// NOTE: Cannot save to a title storage device, the device is ready-only!
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        public static void SaveToTitleLocation(string fileName, object data)
        {
            string filePath = Path.Combine(StorageContainer.TitleLocation, fileName);
            FileStream saver;
            try
            {
                saver = File.Open(filePath, FileMode.Create);
            }
            catch
            {
                // The original exception is replaced by this message, so the underlying IO error
                // is lost.
                throw new Exception("You just tried to write to the Title Location.  You can't do that on an Xbox 360!");
            }

            Type type = data.GetType();
            XmlSerializer ser = new XmlSerializer(type);
            ser.Serialize(saver, data);
            saver.Close();
        }

        /// <summary>
        /// Loads a file from the title location
        /// Returns null if anything goes wrong
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static object LoadFromTitleLocation(string fileName, Type dataType)
        {
            string filePath = Path.Combine(StorageContainer.TitleLocation, fileName);
            // A missing file returns null before any stream is opened.
            if (!File.Exists(filePath))
            {
                return null;
            }
            FileStream saver = File.Open(filePath, FileMode.Open, FileAccess.Read);
            XmlSerializer ser = new XmlSerializer(dataType);
            object data;
            try
            {
                data = ser.Deserialize(saver);
            }
            catch
            {
                data = null;
            }
            saver.Close();

            return data;
        }
    }
}
