/*
 * Holds the app's static navigation table, where each entry ties an ApplicationPath to the text
 * shown for it and to the path used when going back. The 18 routes name each path once. Top-level
 * pages go back to Exit, and sub-pages chain back to a parent (FindDevices to HowToPair to
 * MyDevices to Exit). Default and Exit go back to None.
 */
using System.Collections.Generic;

namespace EvviTo.Shared
{
    /// <summary>
    /// Immutable route entry: all three values are fixed in the constructor and exposed read-only.
    /// </summary>
    public class ApplicationNavigationItem
    {
        public ApplicationNavigationItem (ApplicationPath path, string displayText, ApplicationPath goBackPath)
        {
            Path = path;
            DisplayText = displayText;
            GoBackPath = goBackPath;
        }
        
        public string DisplayText {get;}
        public ApplicationPath Path {get;}

        /// <summary>
        /// Where back navigation leads from Path; None is used only by Default and Exit, the two
        /// entries with nowhere further back.
        /// </summary>
        public ApplicationPath GoBackPath {get;}
    }

    public class ApplicationNavigation
    {
        /// <summary>
        /// Public static mutable field shared by every caller; entries are not keyed, so finding a
        /// route by path means scanning the list.
        /// </summary>
        public static List<ApplicationNavigationItem> Routes = new List<ApplicationNavigationItem> {
            new ApplicationNavigationItem (ApplicationPath.Dashboard, "Dashboard", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.MyPatients, "My Patients", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.DeviceSync, "Device Sync", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.DeviceDetails, "Device Details", ApplicationPath.MyDevices),
            new ApplicationNavigationItem (ApplicationPath.FindDevices, "Find Devices", ApplicationPath.HowToPair),
            new ApplicationNavigationItem (ApplicationPath.ForgotPassword, "Forgot Password", ApplicationPath.Login),
            new ApplicationNavigationItem (ApplicationPath.HowToPair, "How To Pair", ApplicationPath.MyDevices),
            new ApplicationNavigationItem (ApplicationPath.Login, "Login", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.Logout, "Logout", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.MyDevices, "My Devices", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.Reports, "Reports", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.Rewards, "Rewards", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.Settings, "Settings", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.AccountDetails, "Account Details", ApplicationPath.Exit),
            new ApplicationNavigationItem (ApplicationPath.SignUp, "Sign Up", ApplicationPath.Login),
            new ApplicationNavigationItem (ApplicationPath.SuccessfullyPaired, "Successfully Paired", ApplicationPath.MyDevices),
            new ApplicationNavigationItem (ApplicationPath.Default, "Pelralor", ApplicationPath.None),
            new ApplicationNavigationItem (ApplicationPath.Exit, "Exit", ApplicationPath.None)
        };

    }

}
