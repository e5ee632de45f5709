using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using CalypsoEngine.GameStateManagement;


namespace NetworkStateManagement
{

    /// <summary>
    /// Standard popup style error window, with a configurable message.
    /// This is our standard default presentation of Session and Gamer Services
    /// errors.
    /// </summary>
    public class NetworkErrorScreen : NotificationBoxScreen
    {
        /// <summary>
        /// Constructs a new error message.
        /// </summary>
        public NetworkErrorScreen(Exception exception)
            : base(GetErrorMessage(exception))
        {
        }


        /// <summary>
        /// Helper converts our exception info into a human readable description.
        /// </summary>
        static string GetErrorMessage(Exception exception)
        {
            // GamerPrivilegeException messages depend on whether this is a trial.
            if (exception is GamerPrivilegeException)
            {
                // The same privilege exception gets a different message when the game runs as a
                // trial.
                if (Guide.IsTrialMode)
                    return Resources.ErrorTrialMode;
                else
                    return Resources.ErrorGamerPrivilege;
            }

            // Session join errors have an associated error code.
            NetworkSessionJoinException joinException = exception as NetworkSessionJoinException;

            // Join errors not listed below fall through to the general type checks.
            if (joinException != null)
            {
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;

                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;

                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }

            // Keep this ahead of the NetworkException test. The specific message must be picked
            // before the broader check matches the same exception.
            if (exception is NetworkNotAvailableException)
                return Resources.ErrorNetworkNotAvailable;

            if (exception is NetworkException)
                return Resources.ErrorNetwork;

            // If we don't know what type of error this is, use a generic message.
            return Resources.ErrorUnknown;
        }
    }
}
