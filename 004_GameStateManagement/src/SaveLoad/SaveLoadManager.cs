using System;
using System.Collections.Generic;
#if !WINDOWS_PHONE && !WINDOWS
using System.Linq;
#endif
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using CalypsoHelper;
using GameStateManagement;

namespace SaveLoad
{
    /// <summary>
    /// Very simple class for defining basics of a save game, including a
    /// filename, the name of the chapter, a description, and a timestamp for
    /// comparison with other save games.
    /// </summary>
    [Serializable]
    public class SaveGameDescription
    {
        public string FileName;
        public string ChapterName;
        public string Description;
        public DateTime Timestamp;
    }

    class SaveLoadManager
    {
        #region Fields

        private static string saveType = "";
        private static bool waitForRefresh = false;
        private static bool usingTitleLocation = false;
        private static List<SaveGameDescription> saveGameDescriptions = null;
        private static XmlSerializer saveGameDescriptionSerializer = new XmlSerializer(typeof(SaveGameDescription));

        #endregion

        /// <summary>
        /// Whether or not it's still waiting for the player to select a storage device.
        /// </summary>
        public static bool WaitForRefresh
        {
            get { return waitForRefresh; }
        }


        /// <summary>
        /// Sets the save type.
        /// </summary>
        public static string SaveType
        {
            get { return saveType; }
            set { saveType = value; }
        }


        /// <summary>
        /// Sets whether or not to read SaveGameDescriptions from TitleLocation
        /// This cuts down on the time needed to look up save games, but
        /// means they won't come from the storage device.
        /// </summary>
        public static bool UsingTitleLocation
        {
            get { return usingTitleLocation; }
            set { usingTitleLocation = value; }
        }


        #region Load Session

        /// <summary>
        /// Restore the game by loading the specified session.
        /// </summary>
        public static void LoadSession(
            SaveGameDescription saveGameDescription,
            ScreenManager screenManager,
            GameplayScreen gameplayScreen)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");

            if (screenManager == null)
                throw new ArgumentNullException("screenManager");

            if (gameplayScreen == null)
                throw new ArgumentNullException("gameplayScreen");


            FileManager.GetStorageDevice(delegate(StorageDevice storageDevice)
            {
                LoadSessionResult(storageDevice, saveGameDescription);
            });
        }


        /// <summary>
        /// The result of the storage device selection.
        /// </summary>
        public static void LoadSessionResult(
            StorageDevice storageDevice,
            SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");

            if (storageDevice == null || !storageDevice.IsConnected)
                return;

            throw new Exception("LoadSession is not implemented!@");
        }

        #endregion Load Session

        #region Save Session

        /// <summary>
        /// Save the current game data together with a description of it.
        /// </summary>
        public static bool SaveSession(SaveGameDescription overwriteDescription, string newDescription, string description2, object data)
        {
            bool result = FileManager.GetStorageDevice(delegate(StorageDevice storageDevice)
            {
                SaveSessionResult(storageDevice, overwriteDescription, newDescription, description2, data);
            });

            return result;
        }


        /// <summary>
        /// The result of the storage device selection.
        /// </summary>
        private static void SaveSessionResult(StorageDevice storageDevice,
                                              SaveGameDescription overwriteDescription,
                                              string newName,
                                              string newDescription,
                                              object data)
        {
            if (storageDevice == null || !storageDevice.IsConnected)
                return;

            StorageContainer container = null;

            try
            {
                string gameFile;
                string descFile;
                
                // Open a storage container.
                using (container = storageDevice.OpenContainer(GameConstants.Instance().SaveGameContainerName))
                {
                    // We are creating a new save game rather than overwriting.
                    if (overwriteDescription == null)
                    {
                        // Find the first free save game number.
                        int i = 0;
                        string testFile;
                        do
                        {
                            i++;
                            testFile = Path.Combine(container.Path, saveType + "SaveGame" + i.ToString() + ".xml");
                        }
                        while (File.Exists(testFile));

                        gameFile = testFile;
                        descFile = saveType + "SaveGameDescription" + i.ToString() + ".xml";
                    }
                    else
                    {
                        gameFile = overwriteDescription.FileName;
                        descFile = saveType + "SaveGameDescription" + Path.GetFileNameWithoutExtension(overwriteDescription.FileName).Substring(saveType.Length + 8) + ".xml";
                    }
                    

                    // Write the data to the file.
                    FileManager.SaveFile(gameFile, data, container);

                    // Write the description to the file.
                    SaveGameDescription description = new SaveGameDescription();
                    description.FileName = Path.GetFileName(gameFile);
                    description.ChapterName = newName;
                    description.Description = newDescription;
                    description.Timestamp = DateTime.Now;

                    using (FileStream stream = new FileStream(Path.Combine(container.Path, descFile), FileMode.Create))
                    {
                        saveGameDescriptionSerializer.Serialize(stream, description);
                    }
                }

                RefreshSaveGameDescriptions();
            }
            catch
            {
                Text.DisplayMessage("Error: Storage device removed during save.");
                if (container != null)
                    container.Dispose();
            }
        }
        #endregion Save Session

        #region Delete File

        /// <summary>
        /// Deletes a save game.
        /// </summary>
        public static void DeleteSaveGame(SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");


            FileManager.GetStorageDevice(delegate(StorageDevice storageDevice)
            {
                DeleteSaveGameResult(storageDevice, saveGameDescription);
            });
        }


        /// <summary>
        /// The result of the storage device selection.
        /// </summary>
        public static void DeleteSaveGameResult(
            StorageDevice storageDevice,
            SaveGameDescription saveGameDescription)
        {
            if (saveGameDescription == null)
                throw new ArgumentNullException("saveGameDescription");


            if (storageDevice == null || !storageDevice.IsConnected)
                return;

            StorageContainer container = null;

            try
            {
                using (container = storageDevice.OpenContainer(GameConstants.Instance().SaveGameContainerName))
                {
                    File.Delete(Path.Combine(container.Path, saveGameDescription.FileName));
                    File.Delete(Path.Combine(container.Path,saveType + "SaveGameDescription" + Path.GetFileNameWithoutExtension(saveGameDescription.FileName).Substring(saveType.Length + 8) + ".xml"));
                }
            }
            catch
            {
                if (container != null)
                    container.Dispose();
            }

            RefreshSaveGameDescriptions();
        }


        #endregion Delete Save Game File


        #region List Save Game

        /// <summary>
        /// Immediately returns a list of available SaveGameDescriptions.
        /// The list might well be empty, indicating no choices.
        /// This can occur if reading has not finished, or if reading failed.
        /// If the list is empty it is not an error condition.
        /// </summary>
        public static List<SaveGameDescription> SaveGameDescriptions
        {
            get
            {
                if (saveGameDescriptions != null)
                    return saveGameDescriptions;
                else
                    return new List<SaveGameDescription>();
            }
        }


        /// <summary>
        /// Refreshes the list of save game descriptions.
        /// </summary>
        public static bool RefreshSaveGameDescriptions()
        {
            if (!usingTitleLocation)
            {
                waitForRefresh = true;
                saveGameDescriptions = null;
                bool done = FileManager.GetStorageDevice(new FileManager.StorageDeviceDelegate(RefreshSaveGameDescriptionsResult), false, true);
                return done;
            }
            else
            {
                // else use the debug way (very fast)
                RefreshSaveGameDescriptionsTitleLocation();
                return true;
            }
        }


        /// <summary>
        /// A faster version of refresh that reads from the title location instead of
        /// the storage device. Useful for testing.
        /// </summary>
        private static void RefreshSaveGameDescriptionsTitleLocation()
        {
            saveGameDescriptions = new List<SaveGameDescription>();

            // find all SaveGameDescriptions
            string[] filePaths = Directory.GetFiles(
                Path.Combine(
                    StorageContainer.TitleLocation,
                    GameConstants.Instance().TitleLocationSubfolder), 
                    saveType + "SaveGameDescription*.xml");

            foreach (string filePath in filePaths)
            {
                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    SaveGameDescription description;

                    try
                    {
                        description = saveGameDescriptionSerializer.Deserialize(stream) as SaveGameDescription;
                    }
                    catch
                    {
                        description = new SaveGameDescription();
                        description.ChapterName = "CORRUPTED DATA";
                    }

                    if (description != null)
                        saveGameDescriptions.Add(description);
                }
            }

            saveGameDescriptions.Sort(delegate(SaveGameDescription sgd1, SaveGameDescription sgd2)
            {
                return sgd1.Timestamp.CompareTo(sgd2.Timestamp);
            });
            saveGameDescriptions.Reverse();
        }


        /// <summary>
        /// Reads the save game descriptions from the selected storage device.
        /// </summary>
        private static void RefreshSaveGameDescriptionsResult(StorageDevice storageDevice)
        {
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                waitForRefresh = false;
                return;
            }

            StorageContainer container = null;

            try
            {
                using (container = storageDevice.OpenContainer(GameConstants.Instance().SaveGameContainerName))
                {
                    saveGameDescriptions = new List<SaveGameDescription>();

                    // find all SaveGameDescriptions
                    string[] filePaths = Directory.GetFiles(container.Path, saveType + "SaveGameDescription*.xml");

                    foreach (string filePath in filePaths)
                    {
                        using (FileStream stream = File.Open(filePath, FileMode.Open))
                        {
                            SaveGameDescription description;

                            try
                            {
                                description = saveGameDescriptionSerializer.Deserialize(stream) as SaveGameDescription;
                            }
                            catch
                            {
                                description = new SaveGameDescription();
                                description.ChapterName = "CORRUPTED DATA";
                            }

                            if (description != null)
                                saveGameDescriptions.Add(description);
                        }
                    }

                    saveGameDescriptions.Sort(delegate(SaveGameDescription sgd1, SaveGameDescription sgd2)
                    {
                        return sgd1.Timestamp.CompareTo(sgd2.Timestamp);
                    });
                    saveGameDescriptions.Reverse();
                }
            }
            catch
            {
                if (container != null)
                    container.Dispose();
            }

            waitForRefresh = false;

        }
        #endregion List Save Game


    }
}
