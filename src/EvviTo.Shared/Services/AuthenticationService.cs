/*
 * Logs users in through the API and keeps the authenticated user both in memory and in the secure
 * datastore. A successful login stamps LastAuthenticated, saves the user under CurrentUser and
 * sets the in-memory user. A failed login clears the in-memory user and passes the original error
 * on. The stored user can be used to log in again, and token validity is judged by the time since
 * the last login.
 */
namespace EvviTo.Shared.Services {
	using System;
	using System.Reactive;
	using System.Reactive.Linq;

	public class AuthenticationService : IAuthenticationService {
		/// <summary>
		/// 23 hours times 60 minutes is 1380.
		/// </summary>
		private const int twentyThreeHoursInMinutes = 1380;
		private IEvviToApiClient apiClient;
		private IDatastore datastore;
		private User authenticatedUser;

		public AuthenticationService (IEvviToApiClient apiClient, IDatastore datastore) {
			this.datastore = datastore;
			this.apiClient = apiClient;
		}

		public IObservable<User> Authenticate(User user) {
			return apiClient.Login(user)
							.Catch<User, Exception>(HandleAuthenticationError)
							.Do(returnedUser => {
								// Local time, which IsAuthTokenValid later compares against
								// DateTime.Now.
								returnedUser.LastAuthenticated = DateTime.Now;
								datastore.WriteSecureObject(DatastoreKeys.CurrentUser, returnedUser);
								authenticatedUser = returnedUser;
							});
		}

		public bool IsThereALocallyStoredUser() {
			try {
			
				return datastore.GetSecureObject<User>(DatastoreKeys.CurrentUser) != null;
			
			} catch (Exception) {
				// Any read failure is reported as there being no stored user.
				return false;
			}
		}

		public IObservable<User> AuthenticateWithLocallyStoredUser() {
			var currentUser = datastore.GetSecureObject<User>(DatastoreKeys.CurrentUser);
			return Authenticate(currentUser);
		}

		public User AuthenticatedUser {
			get {
				return authenticatedUser;
			}
		}

		public bool IsLoggedIn {
			get {
				return authenticatedUser != null;
			}
		}

		public void Logout() {
			try {
				// The datastore is cleared first; if that throws, the in-memory user stays set and
				// the error is wrapped.
				datastore.ClearSecureObject(DatastoreKeys.CurrentUser);
				RemoveAuthenticatedUser();
			} catch (Exception ex) {
				throw new EvviTo.Shared.Exceptions.OperationsException("There was an error logging out. See inner exception.", ex);
			}
		}

		public bool IsAuthTokenValid() {
			if (authenticatedUser == null)
				return false;
			var now = DateTime.Now;
			// For example, a login 1379 minutes ago is still valid, while one exactly 1380 minutes
			// ago is not.
			return (now - authenticatedUser.LastAuthenticated).TotalMinutes < twentyThreeHoursInMinutes;
		}

		private IObservable<User> HandleAuthenticationError(Exception ex) {
			RemoveAuthenticatedUser();
			return RethrowOriginalError(ex);
		}

		private void RemoveAuthenticatedUser() {
			authenticatedUser = null;
		}

		private IObservable<User> RethrowOriginalError(Exception ex) {
			return Observable.Throw<User>(ex);
		}
	}
}
