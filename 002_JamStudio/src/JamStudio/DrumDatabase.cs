/*
 * Holds one shared list of drum sound categories, each a name plus its sounds, and fills it from
 * or writes it to a file through FileManager's title-location calls. Load swaps in the whole list
 * from the loaded object. When the load returns null, it returns false and leaves the current list
 * as it was.
 */
using System;
using System.Collections.Generic;
using CalypsoHelper;

namespace JamStudio
{
    public class DrumDatabase
    {
        #region Embedded classes and structs

        public struct Sound
        {
            public string Name;
            public int Animation;  // animation number

            public Sound(string name, int drumNumber)
            {
                Name = name;
                // The drum number passed in is stored as the sound's animation number.
                Animation = drumNumber;
            }
        }

        public struct Category
        {
            public string Name;
            public List<Sound> Sounds;
        }

        #endregion

        #region Fields

        private static DrumDatabase instance = new DrumDatabase();

        private List<Category> soundsList = new List<Category>();

        #endregion

        public static DrumDatabase Instance { get { return instance; } }

        public List<Category> SoundsList { get { return soundsList; } }

        /// <summary>
        /// load the drum sound database
        /// </summary>
        /// <param name="fileName">filename to load from</param>
        public bool Load(string fileName, Type derivedType)
        {
            // load from title managed
            object loadedDrumPadDatabase = FileManager.LoadFromTitleLocation(fileName, derivedType);

            // The loaded object is cast to DrumDatabase, so derivedType must be DrumDatabase or a
            // type derived from it, or the cast throws.
            if (loadedDrumPadDatabase != null)
            {
                // copy loaded sounds list
                soundsList = ((DrumDatabase)loadedDrumPadDatabase).SoundsList;
                return true;
            }

            return false;
        }

        public bool Load()
        {
            return Load(@"drumdatabase.xml", typeof(DrumDatabase));
        }

        public void Save(string fileName)
        {
            FileManager.SaveToTitleLocation(fileName, this);
        }
    }
}
