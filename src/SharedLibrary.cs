/*
 * Holds process-wide static state (a pass-code flag, an account, a server list and a host URL)
 * that other code reads and writes directly, without locking.
 */
using System.Collections.Generic;

namespace CynoRen
{
    class SharedLibrary
    {
        public SharedLibrary() { }
        public static bool passCodeChecking = false;
        public static string Account = "";
        public static LinkedList<string[]> ServerList = new LinkedList<string[]>();
        /// <summary>
        /// The environment variable is read once, when the class is first used. The built-in URL is
        /// used only when SELECTED_HOST_URL is unset; an empty value is kept as it is.
        /// </summary>
        public static string SelectedHostUrl = System.Environment.GetEnvironmentVariable("SELECTED_HOST_URL") ?? "https://mt5-unlocker.broker.example/mt5NotificationSystem/verification/";
        internal static bool ScannerHardware = false;
    }
}
