/*
 * Drives top-level navigation. It resolves menu indexes and path values to routes, updates the
 * title and the current path, then hands the path to the injected NavigateToView callback. Logout,
 * reached from the menu or from a failed token check, goes through the authentication service
 * before the view changes. GoBack follows each route's GoBackPath and, at the root, only flags
 * that the application should exit.
 */
using System;
using System.Linq;

namespace EvviTo.Shared
{
    public class MainViewModel : ViewModelBase
    {
        private bool isLookingAtMenu;
        private string title;
        private int currentMenuIndex;
        private MenuItem[] menu;
        private IViewModelConfiguration viewModelConfiguration;
        private Services.IAuthenticationService authenticationService;
        private IUserDialogService userDialogService;
        /// <summary>
        /// Holds the last path sent through NavigateToPath. GoBack and the unauthenticated-path
        /// check read it, and ProcessLogout does not change it.
        /// </summary>
        private ApplicationPath currentPath;

        public MainViewModel(
            IViewModelConfiguration viewModelConfiguration,
            IMenuFactory menuFactory,
            Services.IAuthenticationService authenticationService,
            IUserDialogService userDialogService)
        {
            this.userDialogService = userDialogService;
            this.authenticationService = authenticationService;
            this.viewModelConfiguration = viewModelConfiguration;
            // Runs before the menu and commands are built, so an incomplete configuration throws
            // ArgumentException before anything else happens.
            ConfigureViewModel();
            // The menu is fetched once here, so it reflects the login state at construction time.
            menu = menuFactory.GetMenu();
            BuildCommands();
        }

        private Action<ApplicationPath> NavigateToView { get; set; }
        public ActionCommand NavigateToSelectedPathIndexCommand { get; private set; }
        public ActionCommand NavigateToPathCommand { get; private set; }
        public ActionCommand AuthenticateUserCommand { get; private set; }
        public ActionCommand GoBackCommand { get; private set; }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        public int CurrentMenuIndex
        {
            get
            {
                return currentMenuIndex;
            }
            set
            {
                currentMenuIndex = value;
                RaisePropertyChanged("CurrentMenuIndex");
            }
        }

        public bool IsLookingAtMenu 
        {
            get
            {
                return isLookingAtMenu;
            }
            set
            {
                isLookingAtMenu = value;
                SetTitle();
                RaisePropertyChanged("IsLookingAtMenu");
            }
        }

        public bool ShouldExitApplication { get; private set; }

        public MenuItem[] GetMenu()
        {
            return menu;
        }

        private void ConfigureViewModel()
        {
            if (viewModelConfiguration.NavigateToView == null)
                throw new System.ArgumentException("The view model configuration is incomplete.", nameof(viewModelConfiguration.NavigateToView));

            NavigateToView = viewModelConfiguration.NavigateToView;
        }

        private void BuildCommands()
        {
            NavigateToSelectedPathIndexCommand = new ActionCommand(Navigate);
            NavigateToPathCommand = new ActionCommand(GoToPath);
            GoBackCommand = new ActionCommand(GoBack);
            AuthenticateUserCommand = new ActionCommand(AuthenticateUser);
        }

        private void AuthenticateUser(object obj)
        {
            // Login, sign-up and forgot-password views need no token, so the check is skipped
            // there.
            if(isOnUnauthenticatedPath())
            {
                return;
            }

            if (!authenticationService.IsAuthTokenValid())
            {
                ProcessLogout();
            }
        }

        private bool isOnUnauthenticatedPath()
        {
            return currentPath == ApplicationPath.ForgotPassword || currentPath == ApplicationPath.SignUp || currentPath == ApplicationPath.Login;
        }

        private void Navigate(object menuIndex)
        {
            // The parameter must be a boxed int within the menu's bounds. Anything else throws
            // InvalidCastException or IndexOutOfRangeException.
            var index = (int)menuIndex;
            CurrentMenuIndex = index;
            NavigateToPath(menu[index].Path);
        }

        private void GoToPath(object path)
        {
            var applicationPath = (ApplicationPath)path;
            NavigateToPath(applicationPath);
        }

        private void NavigateToPath(ApplicationPath path)
        {
            if (path == ApplicationPath.Logout) 
            {
                ProcessLogout();
                return; 
            }

            // First throws InvalidOperationException when ApplicationNavigation.Routes has no
            // entry for the path.
            Title = ApplicationNavigation.Routes.First(x => x.Path == path).DisplayText;
            // Setting this to false runs SetTitle, which only changes the title while the menu is
            // showing, so the route title set above stays.
            IsLookingAtMenu = false;
            currentPath = path;
            NavigateToView(path);
        }

        private void GoBack(object obj)
        {
            // Logged-out users always fall back to the Login route instead of using the route
            // table.
            if (!authenticationService.IsLoggedIn)
            {
                GoToPath(ApplicationPath.Login);
                return;
            }

            var goBackPath = ApplicationNavigation.Routes.First(x => x.Path == currentPath).GoBackPath;

            // Reset on every go-back, so it is true only after the latest attempt reached a route
            // whose GoBackPath is Exit. In that case no navigation happens, so a caller must read
            // this flag to act.
            ShouldExitApplication = goBackPath == ApplicationPath.Exit;

            if (!ShouldExitApplication)
            {
                NavigateToPath(goBackPath);
            }
        }

        private void SetTitle()
        {
            if (isLookingAtMenu)
            {
                Title = AppConstants.ApplicationName;
            }
        }

        private void ProcessLogout()
        {
            try
            {
                authenticationService.Logout();
                // Calls the callback directly, so the title and currentPath keep their previous
                // values. If Logout throws, the callback is not reached and only the error alert
                // is shown.
                NavigateToView(ApplicationPath.Logout);
            } 
            catch(Exception) 
            {
                userDialogService.ShowErrorAlert(ApplicationMessages.LogoutErrorMessage);
            }
        }
    }
}
