using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CalypsoEngine;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace CalypsoEngine
{
    /// <summary>
    /// Basic Save Game for a typical game - - accumulates score, if that matters, and some basic game data.
    /// </summary>
    [XmlType(TypeName = "CalypsoEngine.SaveGame")]
    public class SaveGame
    {
        /// <summary>
        /// Default constructor, for serialization.
        /// </summary>
        public SaveGame()
        {
        }
    }
}
