using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using CalypsoHelper;

namespace CalypsoEngine.GameStateManagement
{
    /// <summary>
    /// The pop-up component of the LoadingScreen.
    /// </summary>
    public class LoadingPopUpScreen : LoadingPopUpBase
    {
        /// <summary>
        /// Defines a common delegate for LoadingPopUpScreen to execute synchronous tasks.
        /// </summary>
        /// <param name="parameters">The parameters associated with the delegate.</param>
        public delegate bool LoadOperation(object parameters);
        /*************************************************************/

        private LoadOperation loadOperation;
        private object parameters;
        /// <summary>
        /// Written by the worker thread and polled by Update on the game thread.
        /// </summary>
        private volatile bool loadCompleted;

        /// <summary>
        /// Constructs a LoadingPopUpScreen and begins the progress of the LoadOperation.
        /// </summary>
        /// <param name="loadOperation">The task, defined by a delegate, to process.</param>
        /// <param name="parameters">The parameters to pass to the task.</param>
        public LoadingPopUpScreen(LoadOperation loadOperation, object parameters)
        {
            this.loadOperation = loadOperation;
            this.parameters = parameters;

            // The operation starts as soon as the screen is constructed, before the screen is
            // added or drawn, and runs alongside the game loop.
            Thread thread = new Thread(OperationThread);
            thread.Start();
        }

        /// <summary>
        /// Separate thread in which to perform the Load Operation.
        /// </summary>
        private void OperationThread()
        {
            loadOperation(parameters);
            loadCompleted = true;
        }

        /// <summary>
        /// Tells the screen to go away when the loading is complete.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Need to render at least 1 more frame after the load is complete.
            Thread.Sleep(1000 / 120);

            if (loadCompleted)
            {
                // Raised whether or not the operation succeeded, so the caller always moves on.
                OnLoadComplete(null);

                //called once after the load finished.
                ExitScreen();
            }
        }
        /*************************************************************/

    }
}
