using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CalypsoHelper
{
    public class Settings
    {
        // The default Settings instance
        protected static Settings instance = null;

        // Members
        public static string FileName
        {
            get { return Settings.fileName; }
            set { Settings.fileName = value; }
        }
        /// <summary>
        /// The file name is static, so every Settings instance and subclass reads and writes the
        /// same file unless it is changed.
        /// </summary>
        protected static string fileName = "settings.xml";
        public static string saveString = "Save successful";

        public bool? widescreen = null;
        public bool autosave = true;

        // Has the game been run?  
        // If so, there's no need to show the tutorial.
        public bool firstBoot = true;
        
        #region Initialization
        // No need for multiple instances of the settings object!
        protected Settings() { }   

        /// <summary>
        /// Gets an instance of this configuration object
        /// </summary>
        public static Settings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Settings();
                }
                return instance;
            }
        }

        /// <summary>
        /// Loads the Settings from a saved XML file.
        /// </summary>
        public virtual bool Load()
        {
            // GetType() means a derived settings class is deserialized as its own type, keeping
            // its extra fields.
            object returnedSettings = FileManager.LoadFile(fileName, GetType());
            if (returnedSettings != null)
            {
                // Load replaces the shared instance; references to the old object taken before the
                // load no longer see the current settings.
                instance = (Settings)returnedSettings;
                return true;
            }
            return false;
        }        

        /// <summary>
        /// Saves the settings once the storage device is available
        /// </summary>
        /// <param name="storageDevice"></param>
        private void OnSaveResultSilent(StorageDevice storageDevice)
        {
            // Saves the shared instance rather than this object, which after a Load may be a
            // different object.
            FileManager.SaveFile(fileName, instance);
        }

        /// <summary>
        /// Saves the settings once the storage device is available
        /// and shows whether the save succeeded
        /// </summary>
        /// <param name="storageDevice"></param>
        private void OnSaveResult(StorageDevice storageDevice)
        {
            bool success = FileManager.SaveFile(fileName, instance);
            if (success)
            {
                Text.DisplayMessage(saveString);
            }
            else
            {
                Text.DisplayMessage("Save aborted.");
            }
        }

        /// <summary>
        /// Saves the settings file, as it currently is.
        /// </summary>
        /// <param name="silent">Is the operation silent?  If not, shows a "File Saved" message if it succeeds.</param>
        public bool Save(bool silent)
        {
            if (silent)
            {
                // Passing false for abort means a removed device brings up the selector again
                // instead of failing.
                return FileManager.GetStorageDevice(OnSaveResultSilent, false);
            }
            else
            {
                return FileManager.GetStorageDevice(OnSaveResult, false);
            }
        }
        public bool Save()
        {
            return Save(false);
        }


        #endregion
    }
}
