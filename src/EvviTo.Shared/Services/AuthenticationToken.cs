/*
 * Holds the token string that is read from the JSON body of a login response.
 */
namespace EvviTo.Shared
{
	public class AuthenticationToken
	{
		public string Token { get;set;}

		public AuthenticationToken ()
		{
		}
	}
}
