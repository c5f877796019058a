/*
 * Builds the navigation menu as a new array on each call, chosen by whether the authentication
 * service reports a logged-in user at that moment.
 */
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class MenuFactory: IMenuFactory
    {
        private IAuthenticationService authenticationService;

        public MenuFactory(IAuthenticationService authenticationService)
        {
            this.authenticationService = authenticationService;
        }

        public MenuItem[] GetMenu()
        {
            if (authenticationService.IsLoggedIn)
			{
				return GetLoggedInMenuItems();
			}
            else
			{
				return GetNotLoggedInMenuItems();
			}
        }

        private MenuItem[] GetNotLoggedInMenuItems()
        {
            // Array order is the menu index that MainViewModel.Navigate uses, so reordering items
            // changes which path each index opens.
            MenuItem[] menuItems = new MenuItem[]
            {
                new MenuItem("Sign Up", ApplicationPath.SignUp),
                new MenuItem("Forgot Password", ApplicationPath.ForgotPassword),
                new MenuItem("Login", ApplicationPath.Login)
            };

            return menuItems;
        }

        private MenuItem[] GetLoggedInMenuItems()
        {
            // Eight items, from Dashboard at index 0 to Log out at index 7. Selecting Logout makes
            // MainViewModel log the user out rather than look up a route.
            MenuItem[] menuItems = new MenuItem[]
            {
                new MenuItem("Dashboard", ApplicationPath.Dashboard),
                new MenuItem("My Patients", ApplicationPath.MyPatients),
                new MenuItem("My Devices", ApplicationPath.MyDevices),
                new MenuItem("Rewards", ApplicationPath.Rewards),
                new MenuItem("Reports", ApplicationPath.Reports),
                new MenuItem("Device Sync", ApplicationPath.DeviceSync),
                new MenuItem("Account Details", ApplicationPath.AccountDetails),
                new MenuItem("Log out", ApplicationPath.Logout)
            };

            return menuItems;
        }
    }
}
