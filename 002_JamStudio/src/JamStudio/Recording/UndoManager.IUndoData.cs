namespace JamStudio.Recording
{
    internal partial class UndoManager
    {
        /// <summary>
        /// Marks the records of the undo and redo stacks: UndoDataDrum, UndoDataMic and
        /// UndoDataMove.
        /// </summary>
        internal interface IUndoData
        {
        }
    }
}
