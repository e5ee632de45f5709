#region Using Statements
#endregion

namespace JamStudio
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Dispose runs when Run returns, releasing the graphics device and content.
            using (JamStudioGame game = new JamStudioGame())
            {
                game.Run();
            }
        }
    }
}
