/*
 * Keeps user settings as a replaceable singleton that is read from and written to a storage device
 * through FileManager. Load deserializes a file as the runtime type and swaps it in as the shared
 * instance, so references taken before Load keep the old object. Save asks FileManager for a
 * device, and the callback writes the shared instance, reporting the outcome on screen unless
 * silent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using CalypsoEngineGraphics;
using CalypsoEngine.GameStateManagement;
using Microsoft.Xna.Framework.Storage;

namespace CalypsoHelper
{
    public class Settings
    {
        protected static Settings instance;

        protected Settings()
        {
        }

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

        #region Settings Variables
        /// <summary>
        /// Null until RestoreDefaults or a loaded file fills it.
        /// </summary>
        public bool? widescreen = null;
        public bool autosave = true;

        #endregion

        public virtual void RestoreDefaults()
        {
            // Also resets the shared file name, so a name set through FileName is lost.
            fileName = "settings.xml";

            widescreen = Microsoft.Xna.Framework.Graphics.GraphicsAdapter.DefaultAdapter.IsWideScreen;

            autosave = true;
        }

        /// <summary>
        /// Filename must be set only AFTER GameConstants.Instance().Load has been called if 
        /// GameConstants.SaveGameContainerName dependent on GameConstants properties (which
        /// is the case with GameName typically)
        /// </summary>
        protected static string fileName = "settings.xml";

        public static string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
               
                fileName = value;
            }
        }

        public virtual bool Load()
        {
            // GetType() keeps subclass fields when a derived Settings loads itself.
            object obj = FileManager.LoadFile(fileName, GetType());
            if (obj != null)
            {
                instance = (Settings)obj;
                return true;
            }
            return false;
        }


        public static string saveString = "Save successful";

        private void OnSaveResultSilent(StorageDevice storageDevice)
        {
            // Ignores the device argument and saves the static instance, not necessarily this
            // object.
            FileManager.SaveFile(fileName, instance);
        }

        private void OnSaveResult(StorageDevice storageDevice)
        {
            bool success = FileManager.SaveFile(fileName, instance);
            if (success)
            {
                // saveString is public static so the success text can be replaced.
                Text.DisplayMessage(saveString);
            }
            else
            {
                Text.DisplayMessage("Save aborted.");
            }
        }

        public bool Save(bool silent)
        {
            if (silent)
            {
                // Returns GetStorageDevice's result; the write itself happens later in the
                // callback.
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

    }
}
