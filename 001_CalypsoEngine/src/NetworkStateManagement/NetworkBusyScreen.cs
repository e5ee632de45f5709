using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine.GameStateManagement;
using CalypsoHelper;

namespace NetworkStateManagement
{
    /// <summary>
    /// The busy screen is displayed while waiting for a time consuming network
    /// operation. It polls the completion status of the specified IAsyncResult,
    /// calling OnLoadComplete when the operation completes.
    /// </summary>
    public class NetworkBusyScreen : LoadingPopUpBase
    {
        IAsyncResult asyncResult;

        public NetworkBusyScreen(IAsyncResult asyncResult)
        {
            this.asyncResult = asyncResult;
 			message = Resources.NetworkBusy;
        }

        /// <summary>
        /// Checks whether the asynchronous operation has completed.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Clearing asyncResult makes OnLoadComplete fire only once. A null result passed in
            // never completes.
            if (asyncResult != null && asyncResult.IsCompleted)
            {
                OnLoadComplete(asyncResult);
                asyncResult = null;
            }
        }
    }
}
