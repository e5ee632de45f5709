using System;
using System.Xml.Serialization;


namespace SaveLoad
{
    //stores each savegame's file name, chapter name, description, file size and timestamp
    public class SaveGameDescription
    {
        #region Properties

        public string FileName;
        public string ChapterName;
        public string Description;

        /// <summary>
        /// Stored as text, so it holds whatever display form it was saved with.
        /// </summary>
        public string FileSize;

        public DateTime Timestamp;

        #endregion
    }
}
