/*
 * Login screen. OnCreate builds a LoginViewModel from services resolved through Bootstrapper.
 * OnCreateView then inflates the layout, fills the control fields, wires them to the view model's
 * properties and commands, and only then calls Initialise. OnCreate must come before OnCreateView,
 * because the bindings read viewModel. OnDestroy undoes the listener subscription and disposes the
 * view model.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using EvviTo.Android.Controls.Buttons;
using EvviTo.Shared;
using EvviTo.Shared.Services;

namespace EvviTo.Android
{
    public class LoginFragment : EvviToFragment
    {
        /// <summary>
        /// Created in OnCreate, disposed in OnDestroy; every binding and command goes through it.
        /// </summary>
        LoginViewModel viewModel;

        View loginForm;
        EditText emailAddressEditText;
        EditText passwordEditText;
        LoadingButton loginButton;
        ProgressBar loginProgressBar;
        Button forgotPasswordButton;
        Button registerForAccountButton;

        /// <summary>
        /// Kept only so that OnDestroy can end the subscription made in BindUIControlsToViewModel.
        /// </summary>
        PropertyListener<bool> isInitialisingListener;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            BuildViewModel();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // This relies on OnCreateView having run, because that is where the listener is
            // assigned.
            isInitialisingListener.Unsubscribe();
            viewModel.Dispose();
        }

        private void BuildViewModel()
        {
            // Navigation requests from the view model go to the hosting MainActivity's
            // NavigateToPath. The cast throws if any other activity hosts this fragment.
            var viewModelConfiguration = new ViewModelConfiguration
            {
                NavigateToView = ((MainActivity)Activity).NavigateToPath
            };

            var authenticationService = Bootstrapper.Resolve<IAuthenticationService>();
            var userDialogService = new AndroidUserDialogService(Activity);
            var internetConnectionStatusMonitor = Bootstrapper.Resolve<IInternetConnectionStatusMonitor>();
            viewModel = new LoginViewModel(viewModelConfiguration, authenticationService, userDialogService, internetConnectionStatusMonitor);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.LoginView, container, false);

            BindUIControls(view);
            BindUIControlsToViewModel();
            // Called after binding, so any change Initialise makes to IsInitialising already has a
            // listener to update the form.
            viewModel.Initialise();

            return view;
        }

        private void BindUIControls(View view)
        {
            loginForm = view.FindViewById(Resource.Id.LoginForm);
            emailAddressEditText = (EditText)view.FindViewById(Resource.Id.EmailAddressEditText);
            passwordEditText = (EditText)view.FindViewById(Resource.Id.PasswordEditText);
            loginButton = (LoadingButton)view.FindViewById(Resource.Id.LoginButton);
            forgotPasswordButton = (Button)view.FindViewById(Resource.Id.ForgotPasswordButton);
            registerForAccountButton = (Button)view.FindViewById(Resource.Id.RegisterForAccountButton);

            loginProgressBar = (ProgressBar)view.FindViewById(Resource.Id.LoginProgressBar);
            // SrcIn keeps the spinner drawable's shape but paints it in the app's blue.
            loginProgressBar.IndeterminateDrawable.SetColorFilter(Resources.GetColor(Resource.Color.evvito_blue), global::Android.Graphics.PorterDuff.Mode.SrcIn);
        }

        private void BindUIControlsToViewModel()
        {
            ViewBinder.BindTextFieldToProperty(emailAddressEditText, emailAddress => viewModel.EmailAddress = emailAddress, AccessibilityDescription.EmailAddressTextField);
            ViewBinder.BindTextFieldToProperty(passwordEditText, password => viewModel.Password = password, AccessibilityDescription.PasswordTextField);
            // Unlike the plain buttons, the login button also gets the progress bar and the view
            // model.
            ViewBinder.BindLoadingButtonToCommand(loginButton, loginProgressBar, viewModel.LoginCommand, viewModel, AccessibilityDescription.LoginButton);
            ViewBinder.BindButtonToCommand(forgotPasswordButton, viewModel.ForgotPasswordCommand, AccessibilityDescription.ForgotPasswordButton);
            ViewBinder.BindButtonToCommand(registerForAccountButton, viewModel.RegisterForAccountCommand, AccessibilityDescription.RegisterForAccountButton);

            isInitialisingListener = viewModel.AddPropertyListener(() => viewModel.IsInitialising, isInitialising =>
            {
                // Gone rather than Invisible, so the hidden form takes no layout space while
                // initialising.
                loginForm.Visibility = isInitialising ? ViewStates.Gone : ViewStates.Visible;
            });
        }
    }
}
