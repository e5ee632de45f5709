using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace SaveLoad
{

    /// <summary>
    /// Helper class for loading saved games.
    /// </summary>
    class SaveLoadManager
    {
        /// <summary>
        /// Designates what type of save game you're looking for from this file.  The
        /// real save game will be "typeSaveGame#" and the description "typeSaveGameDescription#"
        /// </summary>
        static string saveType = "";
        /// <summary>
        /// Designates what type of save game you're looking for from this file.  The
        /// real save game will be "typeSaveGame#" and the description "typeSaveGameDescription#"
        /// </summary>
        public static string SaveType
        {
            // Every save file name is built as saveType + "SaveGame" or "SaveGameDescription" +
            // index. Files written under one prefix are not listed, deleted or overwritten
            // correctly under another.
            get { return saveType; }
            set { saveType = value; }
        }

        /// <summary>
        /// True if we are called WaitForRefresh() or waitForFileOperation().
        /// </summary>
        public static bool WaitForActivity { get { return waitForRefresh || waitForFileOperation; } }
        /// <summary>
        /// True if we are called WaitForRefresh().
        /// </summary>
        static bool waitForRefresh = false;
        /// <summary>
        /// True if we are called waitForFileOperation().
        /// </summary>
        public static bool waitForFileOperation = false;

        /// <summary>
        /// True if the save data is stored in the title directory instead of on a storage device.
        /// </summary>
        static bool usingTitleLocation = false;
        /// <summary>
        /// True if the save data is stored in the title directory instead of on a storage device.
        /// </summary>
        public static bool UsingTitleLocation { get { return usingTitleLocation; } set { usingTitleLocation = value; } }

        /// <summary>
        /// Loads a session from the given SaveGameDescription.
        /// </summary>
        public static void LoadSession(SaveGameDescription saveGameDescription, ScreenManager screenManager, GameplayScreen gameplayScreen)
        {
            // Make sure we're given some stuff to load from/with!
            if (saveGameDescription == null)
            {
                throw new ArgumentNullException("saveGameDescription");
            }
            if (screenManager == null)
            {
                throw new ArgumentNullException("screenManager");
            }
            if (gameplayScreen == null)
            {
                throw new ArgumentNullException("gameplayScreen");
            }

            // Note that even if you're using the title directory and not an external storage device,
            // FileManager has to act like you are.
            FileManager.GetStorageDevice(storageDevice =>
            {
                LoadSessionResult(storageDevice, saveGameDescription);
            });
        }

        /// <summary>
        /// Result of loading a session.  Created since that is the general format of most of
        /// SaveLoadManager's calls.
        /// </summary>
        public static void LoadSessionResult(StorageDevice storageDevice, SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
            {
                throw new ArgumentNullException("saveGameDescription");
            }
            // Make sure our device is available.  Necessary if GetStorageDevice() returns true but the
            // callback was cancelled.
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                // A null or disconnected device returns without any message.
                return;
            }

            throw new Exception("LoadSession is not implemented!@");
        }

        /// <summary>
        /// Saves a game session to the given storage device.  Normally resyncs save game names
        /// so you don't have to save the same session twice as a fake-out to re-sync save
        /// game data.
        /// </summary>
        /// <param name="overwriteDescription">If this is not null, and an existing session is being
        /// overwritten, this is the SaveGameDescription that is being overwritten.  If it
        /// is not null, it will be overwritten, converting a new save game to an existing save game.</param>
        /// <param name="newDescription">If overwriteDescription is null, this is the new name for the save game.</param>
        /// <param name="description2">Primary description for the save game.</param>
        /// <param name="data">Data to save to the storage device.</param>
        /// <param name="dataSize">Byte size of the data to save.</param>
        /// <returns>The result of the GetStorageDevice() request.</returns>
        public static bool SaveSession(
            SaveGameDescription overwriteDescription, string newDescription,
            string description2, object data, int dataSize)
        {
            bool toReturn;

            toReturn = FileManager.GetStorageDevice(storageDevice =>
            {
                // Rejects data whose byte count equals or exceeds the free space. The size label
                // is in decimal megabytes to one place, e.g. 1,260,000 bytes gives "1.3 MB".
                if (dataSize < storageDevice.FreeSpace)
                {
                    // Get our file size.
                    string fileSize = (Math.Round(dataSize / 1000000.0, 1)).ToString() + " MB";
                    // Call the private version of this function with the new save game.
                    SaveSessionResult(storageDevice, overwriteDescription, newDescription, description2, fileSize, data);
                }
                else
                {
                    // The save game exceeds the amount of space left on the device.
                    ScreenManager.AddNotificationBoxS("Insufficient disk space.  Please free up additional space.");
                }
            });

            // This is the result of the device request only; it does not say whether the file was
            // written.
            return toReturn;
        }

        /// <summary>
        /// Private version of the SaveSession function.  Necessary since we call this lower function 
        /// as a delegate on this function.  Largely copied from the old SaveSession function.
        /// </summary>
        private static void SaveSessionResult(
            StorageDevice storageDevice, SaveGameDescription overwriteDescription,
            string newName, string newDescription, string fileSize, object data)
        {
            // Make sure our device is available.  Necessary if userRequestsDevice returns true but the
            // callback is cancelled.
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                // Returning here happens before waitForFileOperation is set, so WaitForActivity is
                // unaffected.
                return;
            }

            // Create a null storage container that we can close in our catch() statement.
            StorageContainer container = null;

            // Write our save file.
            try
            {
                // Flag that we're doing a file operation.
                waitForFileOperation = true;

                // Open a storage container.
                using (container = Functions.OpenContainer(storageDevice))
                {
                    // Create an overwrite value for the file and description name.
                    string overwriteString;
                    string overwriteDescriptionString;

                    // If we're not overwriting anything, create new text for this save file.
                    if (overwriteDescription == null)
                    {
                        // Create a new index.
                        int saveGameIndex = 0;
                        // Keep incrementing the index as we find existing saves until we get
                        // a free one for the new save game.
                        do
                        {
                            // Indexes start at 1 and the first free one is taken, so gaps are
                            // refilled. For example, with SaveGame1 and SaveGame3 present, a new
                            // save gets index 2.
                            saveGameIndex++;
                            // The free index is decided by the data file alone. A data file whose
                            // description is missing still keeps its index taken.
                            overwriteString = saveType + "SaveGame" + saveGameIndex.ToString() + ".xml";
                        }
                        while (container.FileExists(overwriteString));
                        // Set the overwrite strings from the new index.
                        overwriteDescriptionString = saveType + "SaveGameDescription" + saveGameIndex.ToString() + ".xml";
                    }
                    // If we are overwriting something, use that save game's name and create a
                    // matching indexed description.  We don't use the overwriteDescription object
                    // to test in case a save game description file is missing/corrupted.
                    else
                    {
                        // Reusing the existing file name replaces the old save in place.
                        overwriteString = overwriteDescription.FileName;
                        // Skips the prefix plus the 8 characters of "SaveGame" to reach the index.
                        // For example, "QuestSaveGame4.xml" with saveType "Quest" maps to
                        // "QuestSaveGameDescription4.xml". FileName must follow that pattern under
                        // the current saveType, or Substring throws.
                        overwriteDescriptionString = saveType + "SaveGameDescription" +
                            Path.GetFileNameWithoutExtension(overwriteDescription.FileName).Substring(saveType.Length + 8) +
                            ".xml";
                    }

                    // Save the save game contents to its file.
                    FileManager.SaveFile(overwriteString, data, container);

                    // Save the description.  Note that we don't need a new index - - 
                    // that's just for the XML file.
                    SaveGameDescription description = new SaveGameDescription();
                    // Set our name and description.
                    description.FileName = Path.GetFileName(overwriteString);
                    // SaveSession's newDescription arrives here as newName and becomes the chapter
                    // name; its description2 becomes Description.
                    description.ChapterName = newName;
                    description.Description = newDescription;
                    // Save our file size if this is a desktop game.
                    if (GameConstants.Instance().DisplayFileSize == true)
                    {
                        // FileSize is left unset when file sizes are not displayed.
                        description.FileSize = fileSize;
                    }
                    // The listing is sorted newest-first by this local timestamp.
                    description.Timestamp = DateTime.Now;
                    // Save the description XML.
                    Stream stream = container.CreateFile(overwriteDescriptionString);
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveGameDescription));
                    serializer.Serialize(stream, description);
                    // The description is written after the data file, so a failure in between
                    // leaves a data file with no listed description.
                    stream.Close();
                }

                // Refresh our list of save games.
                RefreshSaveGameDescriptions();
            }
            catch
            {
                // Happens if the storage device is removed while saving is underway.
                Text.DisplayMessage("Error: Storage device removed during save.");
                // Dispose of our container since an exception could be mucking with our thread
                // access.  Should be OK to do - - if you pass in a disposed container to a file,
                // you just get an exception.
                if (container != null) container.Dispose();
            }

            // Flag that we're done saving.
            waitForFileOperation = false;
        }

        /// <summary>
        /// Deletes a save game from the current storage device.
        /// </summary>
        /// <param name="saveGameDescription">The save game to delete.</param>
        public static void DeleteSaveGame(SaveGameDescription saveGameDescription)
        {
            // Make sure we're given a valid SaveGameDescription.
            if (saveGameDescription == null)
            {
                // Null is rejected before any device is requested.
                throw new ArgumentNullException("saveGameDescription");
            }

            // Note that even if you're using the title directory and not an external storage device,
            // FileManager has to act like you are.
            FileManager.GetStorageDevice(storageDevice =>
            {
                DeleteSaveGameResult(storageDevice, saveGameDescription);
            });
        }

        /// <summary>
        /// Deletes the given save game from the current storage device, with the given device.
        /// </summary>
        public static void DeleteSaveGameResult(StorageDevice storageDevice, SaveGameDescription saveGameDescription)
        {
            // Make sure we're given a valid SaveGameDescription.
            if (saveGameDescription == null)
            {
                // The description is checked before the device, so a null argument throws even
                // when no device is available.
                throw new ArgumentNullException("saveGameDescription");
            }

            // Make sure our device is available.  Necessary if GetStorageDevice() returns true but the
            // callback was cancelled.
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                // Returns before the busy flag is set, and without refreshing the list.
                return;
            }

            // Create a null storage container that we can close in our catch() statement.
            StorageContainer container = null;

            // Delete our save files.
            try
            {
                // Flag that we're doing a file operation.
                waitForFileOperation = true;
                // waitForFileOperation is set before the container opens, and the list is
                // refreshed whether or not the deletes succeed.
                using (container = Functions.OpenContainer(storageDevice))
                {
                    // Delete these two files.
                    container.DeleteFile(saveGameDescription.FileName);
                    // The description name is derived from the data file name as in
                    // SaveSessionResult, so the same naming precondition applies. The data file is
                    // deleted first, so if this step throws, that file is already gone.
                    container.DeleteFile(saveType + "SaveGameDescription" +
                        Path.GetFileNameWithoutExtension(saveGameDescription.FileName).Substring(saveType.Length + 8) +
                        ".xml");
                }
            }
            catch
            {
                // If the delete fails, dispose of the container.
                if (container != null)
                    container.Dispose();
            }

            // Refresh our saved data.
            RefreshSaveGameDescriptions();
            // Flag that we're done deleting.
            waitForFileOperation = false;
        }

        /// <summary>
        /// The serializer for save game descriptions.
        /// </summary>
        static XmlSerializer saveGameDescriptionSerializer = new XmlSerializer(typeof(SaveGameDescription));

        /// <summary>
        /// List of the SaveGameDescriptions.
        /// </summary>
        static List<SaveGameDescription> saveGameDescriptions = null;
        /// <summary>
        /// List of the SaveGameDescriptions.
        /// Cannot be null - - will return a non-populated list, instead.
        /// </summary>
        public static List<SaveGameDescription> SaveGameDescriptions
        {
            get
            {
                if (saveGameDescriptions != null)
                {
                    return saveGameDescriptions;
                }
                // While the list is null, each call returns a fresh empty list, so items added to
                // it are not kept.
                return new List<SaveGameDescription>();
            }
        }

        /// <summary>
        /// Called to refresh the SaveGameDescriptions from the current storage device.
        /// </summary>
        /// <returns>True if the storage device is available. ("Are you sure" confirmation has already happened.)</returns>
        public static bool RefreshSaveGameDescriptions()
        {
            // The device path clears the stored list and sets waitForRefresh, which only
            // RefreshSaveGameDescriptionsResult clears. The title-folder path is synchronous and
            // leaves both alone.
            if (!usingTitleLocation)
            {
                // Set our flag saying we're waiting for refreshes.
                waitForRefresh = true;
                // Null out our savde game list, in case we open the storage device up and something bad happens.
                saveGameDescriptions = null;
                // Request our device!
                bool toReturn = FileManager.GetStorageDevice(RefreshSaveGameDescriptionsResult, false, true);

                return toReturn;
            }
            else
            {
                RefreshSaveGameDescriptionsTitleLocation();
                // Title-folder reads always report success.
                return true;
            }
        }

        /// <summary>
        /// Gets our save game description list from the title directory.
        /// </summary>
        static void RefreshSaveGameDescriptionsTitleLocation()
        {
            // Create our new save game description list.
            saveGameDescriptions = new List<SaveGameDescription>();

            // This is a substring match on the full data file path, so any file containing this
            // text is read, whatever its extension.
            string comparisionString = GameConstants.Instance().TitleLocationSubfolder + saveType + "SaveGameDescription";
            var files = from fileName in FileManager.DataFiles
                        where fileName.Contains(comparisionString)
                        select fileName;
            foreach (string fileName in files)
            {
                // Open our stream to the file.
                using (Stream fileStream = TitleContainer.OpenStream(fileName))
                {
                    // Get the contents of the file.
                    SaveGameDescription saveGameDescription;
                    try
                    {
                        saveGameDescription = saveGameDescriptionSerializer.Deserialize(
                            fileStream) as SaveGameDescription;
                    }
                    // Corrupt file, never mind.
                    catch
                    {
                        // Unreadable files still appear in the list as "CORRUPTED DATA" entries
                        // with no FileName set.
                        saveGameDescription = new SaveGameDescription();
                        saveGameDescription.ChapterName = "CORRUPTED DATA";
                    }
                
                    // The "as" cast yields null when a file holds another type; such files are
                    // skipped instead of being marked corrupted.
                    if (saveGameDescription != null)
                    {
                        saveGameDescriptions.Add(saveGameDescription);
                    }
                }
            }
            // Sort and reverse our load game listing, so the newest game is first.
            saveGameDescriptions.Sort((sgd1, sgd2) => sgd1.Timestamp.CompareTo(sgd2.Timestamp));
            // Sorting ascending by Timestamp and then reversing puts the newest save first. The
            // sort is not stable, so saves with equal timestamps may come out in any order.
            saveGameDescriptions.Reverse();
        }

        /// <summary>
        /// The actual workhorse part of the RefreshSaveGameDescriptions() call, after confirmation
        /// that we have a storage device to call with.
        /// </summary>
        /// <param name="storageDevice">The storage device to read the descriptions from.</param>
        static void RefreshSaveGameDescriptionsResult(StorageDevice storageDevice)
        {
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                // waitForRefresh must be cleared on every exit, or WaitForActivity stays true.
                waitForRefresh = false;
                return;
            }

            // Create a null storage container that we can close in our catch() statement.
            StorageContainer container = null;

            // Open a storage container.
            try
            {
                // If reading fails partway through, the list keeps whatever was added before the
                // failure.
                using (container = Functions.OpenContainer(storageDevice))
                {
                    // Create our new save game description list.
                    saveGameDescriptions = new List<SaveGameDescription>();
                    // Get our filenames.
                    string[] filenames = container.GetFileNames(saveType + "SaveGameDescription*.xml");
                    // Process each file.
                    foreach (string filename in filenames)
                    {
                        // Open the file.
                        using (Stream fileStream = container.OpenFile(filename, FileMode.Open))
                        {
                            // Get the contents of the file.
                            SaveGameDescription saveGameDescription;
                            try
                            {
                                saveGameDescription = saveGameDescriptionSerializer.Deserialize(
                                    fileStream) as SaveGameDescription;
                            }
                            // Corrupt file, never mind.
                            catch
                            {
                                // Corrupt entries are handled the same way as in the title-folder
                                // listing.
                                saveGameDescription = new SaveGameDescription();
                                saveGameDescription.ChapterName = "CORRUPTED DATA";
                            }

                            if (saveGameDescription != null)
                            {
                                saveGameDescriptions.Add(saveGameDescription);
                            }
                        }
                    }
                    // Sort and reverse our load game listing, so the newest game is first.
                    saveGameDescriptions.Sort((sgd1, sgd2) => sgd1.Timestamp.CompareTo(sgd2.Timestamp));
                    saveGameDescriptions.Reverse();
                }
            }
            catch
            {
                // If the load fails and throws an error, just get out.
                if (container != null) container.Dispose();
            }

            // Flag that we're done waiting for refresh.
            waitForRefresh = false;
        }
    }
}
