/*
 * Holds the fixed texts that the network screens show as titles, entries and messages.
 * CreateOrFindSessionScreen picks SystemLink or PlayerMatch as its title by session type, uses
 * CreateSession and FindSessions as its default entries and shows NoSessionsFound when a search
 * comes back empty. JoinSessionScreen uses JoinSession as its title.
 */
namespace NetworkStateManagement
{
    /// <summary>
    /// The texts of the network screens.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Being const, each text is copied into the code that uses it when that code is compiled,
        /// so a change here reaches other assemblies only once they are rebuilt.
        /// </summary>
        public const string MainMenu = "Main Menu";
        public const string PlayerMatch = "Player Match";
        public const string SystemLink = "System Link";
        public const string Exit = "Exit";
        public const string CreateSession = "Create Session";
        public const string FindSessions = "Find Sessions";
        public const string JoinSession = "Join Session";
        public const string NetworkBusy = "Network busy...";
        public const string NoSessionsFound = "No sessions found.";
        /// <summary>
        /// Starts with a space so it can follow a gamertag directly.
        /// </summary>
        public const string HostSuffix = " (host)";
        public const string ConfirmEndSession = "Are you sure you want to end this session?";
        public const string ConfirmLeaveSession = "Are you sure you want to leave this session?";
        public const string ErrorNetwork = "Networking error.";
        public const string ErrorDisconnected = "Disconnected from the session.";
        public const string ErrorHostEndedSession = "The host has ended the session.";
        public const string ErrorRemovedByHost = "You were removed from the session by the host.";
        public const string ErrorTrialMode = "This functionality is not available in trial mode.";
        /// <summary>
        /// The \n breaks split long messages over several lines when drawn.
        /// </summary>
        public const string ErrorGamerPrivilege = "You must sign in to a profile with\nthe privilege to play online.";
        public const string ErrorSessionFull = "This session is already full.";
        public const string ErrorSessionNotFound = "Session not found. It may have ended,\nor there may be no network connectivity\nbetween the local machine and session host.";
        public const string ErrorSessionNotJoinable = "You must wait for the host to return to\nthe lobby before you can join this session.";
        public const string ErrorNetworkNotAvailable = "Networking is not available.\nPlease check your network connection.";
        public const string ErrorUnknown = "An unknown error occurred.";
    }
}
