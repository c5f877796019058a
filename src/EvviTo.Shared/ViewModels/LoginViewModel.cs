/*
 * Drives the login screen: Initialise tries a silent login with a stored user, and LoginCommand
 * logs in with the typed email and password. On success, both paths navigate to the dashboard
 * through the action taken from configuration, and results are observed on the UI scheduler before
 * properties change. IsCallingServer gates all three commands, so they are disabled while a login
 * runs and come back on only after an error. The latest authentication subscription is kept so
 * that Dispose can cancel it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using EvviTo.Shared.Exceptions;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
	public class LoginViewModel : ViewModelBase
	{
		private IAuthenticationService authenticationService;
		private IUserDialogService dialogService;
		private IDisposable authenticationListener;
		private bool isInitialising;
		private IInternetConnectionStatusMonitor internetMonitor;
		private bool disposed;

		public LoginViewModel (
			IViewModelConfiguration viewModelConfiguration, 
			IAuthenticationService authenticationService,
			IUserDialogService dialogService,
			IInternetConnectionStatusMonitor internetMonitor)
		{
			this.internetMonitor = internetMonitor;
			this.dialogService = dialogService;
			this.authenticationService = authenticationService;

			ConfigureViewModel (viewModelConfiguration);

			BuildCommands ();
		}

		public void Initialise()
		{
			// The flag is raised first so the view can show progress. It is cleared only when
			// there is no stored user or the stored login fails; on success the view navigates
			// away with the flag still true.
			IsInitialising = true;

			if (authenticationService.IsThereALocallyStoredUser ()) {
				// Uses the same field as Login, so Dispose cancels whichever subscription was
				// started last.
				authenticationListener = authenticationService.AuthenticateWithLocallyStoredUser ()
					.ObserveOn (Schedulers.UIThread)
					.Subscribe (
						loggedInUser => {
							OnSuccessfulLoginWithStoredUser (loggedInUser);
						}, 
						error => {
							OnErrorLoginWithStoredUser (error);
						}
					);
			} else {
				IsInitialising = false;
			}
		}

		private void OnSuccessfulLoginWithStoredUser (User loggedInUser)
		{
			Navigate(ApplicationPath.Dashboard);
		}

		private void OnErrorLoginWithStoredUser (Exception error)
		{
			// The error itself is dropped: no dialog is shown, and the login form simply becomes
			// available.
			IsInitialising = false;
		}

		private Action<ApplicationPath> NavigateToView { get; set; }

		public ActionCommand RegisterForAccountCommand { get; private set; }
		public ActionCommand ForgotPasswordCommand { get; private set; }
		public ActionCommand LoginCommand { get; private set; }

		public string EmailAddress { get; set; }
		public string Password { get; set; }

		public bool IsInitialising { 
			get { 
				return isInitialising;
			}
			set {
				isInitialising = value;
				RaisePropertyChanged ("IsInitialising");
			} 
		}

		private void ConfigureViewModel (IViewModelConfiguration viewModelConfiguration)
		{
			// A missing navigation action makes construction fail at once rather than at the first
			// navigation.
			if (viewModelConfiguration.NavigateToView == null) {
				throw new ArgumentNullException ("NavigateToView");
			} 
			NavigateToView = viewModelConfiguration.NavigateToView;
		}

		private void BuildCommands ()
		{
			RegisterForAccountCommand = new ActionCommand (x => {
				Navigate(ApplicationPath.SignUp);
			}, p => !IsCallingServer);

			ForgotPasswordCommand = new ActionCommand (x => {
				Navigate(ApplicationPath.ForgotPassword);
			}, p => !IsCallingServer);

			// The CanExecute predicates read IsCallingServer on each query; the view learns of
			// changes only through RaiseCanExecuteChanged.
			LoginCommand = new ActionCommand (Login, p => !IsCallingServer);
		}

		private void RaiseCanExecuteChanged(){
			ForgotPasswordCommand.RaiseCanExecuteChanged (new EventArgs ());
			LoginCommand.RaiseCanExecuteChanged (new EventArgs ());
			RegisterForAccountCommand.RaiseCanExecuteChanged (new EventArgs ());
		}

		private void Navigate(ApplicationPath path) 
		{
			NavigateToView.Invoke (path);
		}

		private void Login (object parameter)
		{
			// Disables the commands before the request is sent, so a second tap cannot start a
			// parallel login.
			NotifyListenersWhenCallingServer (true);

			authenticationListener = this.authenticationService.Authenticate (GetUserForLogin ())
				.ObserveOn (Schedulers.UIThread)
				.Subscribe (
					loggedInUser => {
						OnSuccessfulLogin (loggedInUser);
					}, 
					exception => {
						OnErrorInLogin (exception);
					}
				);
		}

		private User GetUserForLogin ()
		{
			// Only email and password are set here; the token and time keep their defaults.
			return new User.Builder (EmailAddress)
				.Password (Password)
				.Build ();
		}

		private void OnSuccessfulLogin (User loggedInUser)
		{
			// IsCallingServer stays true on success, so the commands remain disabled while the
			// view navigates away.
			Navigate(ApplicationPath.Dashboard);
		}

		private void OnErrorInLogin (Exception exception)
		{
			NotifyListenersWhenCallingServer (false);
			ShowErrorMessage (exception);
		}

		private void NotifyListenersWhenCallingServer(bool isCurrentlyCallingServer) 
		{
			// The flag must be set before raising, so the CanExecute predicates see the new value.
			IsCallingServer = isCurrentlyCallingServer;
			RaiseCanExecuteChanged();
		}

		private void ShowErrorMessage (Exception exception)
		{
			// Connectivity is checked first, so when offline the no-connection message wins over
			// any server text. Otherwise, API errors show the server's message and all other
			// errors show a generic one.
			if (this.internetMonitor.InternetConnectionStatus == InternetConnectionStatus.Disconnected) {
				dialogService.ShowErrorAlert (ApplicationMessages.NoInternetConnectionErrorMessage);
			} else if (exception is ApiErrorResponseException) {
				dialogService.ShowErrorAlert (exception.Message);
			} else {
				dialogService.ShowErrorAlert (ApplicationMessages.UnknownErrorMessage);
			}
		}

		protected override void Dispose (bool disposing)
		{
			// The disposed flag makes repeated Dispose calls no-ops, so base.Dispose runs once.
			if (!disposed) {
				if (disposing) {
					if (authenticationListener != null) {
						authenticationListener.Dispose ();
					}
				}
				disposed = true;
				base.Dispose (disposing);
			}
		}
	}
}
