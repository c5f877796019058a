/*
 * Logs users in from given or locally stored details, reports login and token state, and logs out.
 */
namespace EvviTo.Shared.Services {
	using System;

	public interface IAuthenticationService {
		IObservable<User> Authenticate(User user);
		bool IsThereALocallyStoredUser();
		IObservable<User> AuthenticateWithLocallyStoredUser();
		User AuthenticatedUser { get; }
		bool IsLoggedIn { get; }
		void Logout();
		bool IsAuthTokenValid();
	}
}
