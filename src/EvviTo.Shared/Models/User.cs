/*
 * Plain user record that carries credentials, an auth token and the last authentication time. Its
 * fluent Builder collects the same values and copies them into a new User when Build is called.
 * The Builder constructor requires the email address, and any value never set keeps its default:
 * null strings and DateTime.MinValue.
 */
using System;

namespace EvviTo.Shared
{
	public class User
	{
		public string AuthToken { get;set; }
		public string EmailAddress { get;set; }
		public string Password { get;set; }
		public DateTime LastAuthenticated{ get; set; }

		public User ()
		{
		}

		public class Builder
		{
			private string emailAddress;
			private string authToken;
			private string password;
			private DateTime lastAuthenticated;

			public Builder(string emailAddress){
				this.emailAddress = emailAddress;
			}

			public Builder AuthToken(string authToken){
				this.authToken = authToken;
				return this;
			}

			public Builder Password(string password){
				this.password = password;
				return this;
			}

			public Builder LastAuthenticated(DateTime lastAuthenticated){
				this.lastAuthenticated = lastAuthenticated;
				return this;
			}

			public User Build(){
				var user = new User {
					EmailAddress = emailAddress,
					AuthToken = authToken,
					Password = password,
					LastAuthenticated = lastAuthenticated
				};
				return user;
			}

			/// <summary>
			/// Describes the builder's pending values rather than a built User, and leaves out the
			/// password.
			/// </summary>
			public override string ToString ()
			{
				return string.Format ("User - Email Address: {0}, AuthToken: {1}, lastAuthenticated: {2}", emailAddress, authToken, lastAuthenticated);
			}
		}
	}
}
