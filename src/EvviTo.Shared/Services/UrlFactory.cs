/*
 * Builds web app URLs for app screens by mapping each ApplicationPath to a route segment and
 * appending query parameters. isMobileApp=true is always added, and while the user is logged in
 * the auth token is added as a token parameter.
 */
using System.Collections.Generic;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
	public class UrlFactory : IUrlFactory
	{
		private IAuthenticationService authenticationService;
		/// <summary>
		/// Filled once in the constructor; a path with no entry makes the indexer throw
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<ApplicationPath, string> pathMapping = new Dictionary <ApplicationPath, string>() ;

		public UrlFactory (IAuthenticationService authenticationService)
		{
			this.authenticationService = authenticationService;
			BuildPathMapping ();
		}

		public string GetUrl(ApplicationPath path) 
		{
			// Login state is read on each call, so a URL built before login has no token.
			if (authenticationService.IsLoggedIn) {
				return string.Format ("{0}{1}?token={2}&isMobileApp=true", "https://app.pelralor.example/#/", pathMapping [path], authenticationService.AuthenticatedUser.AuthToken);
			} else {
				return string.Format ("{0}{1}?isMobileApp=true", "https://app.pelralor.example/#/", pathMapping [path]);
			}
		}

		private void BuildPathMapping() 
		{
			pathMapping.Add (ApplicationPath.Dashboard, "dashboard");
			pathMapping.Add (ApplicationPath.MyPatients, "patients");
			pathMapping.Add (ApplicationPath.SignUp, "register");
			pathMapping.Add (ApplicationPath.ForgotPassword, "requestPasswordReset");
			pathMapping.Add (ApplicationPath.Reports, "reportsDashboard");
			pathMapping.Add (ApplicationPath.Rewards, "rewards");
			pathMapping.Add (ApplicationPath.AccountDetails, "userProfile");
		}
	}
}
