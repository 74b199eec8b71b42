/*
 * Keeps user accounts on the local device with a UserDatabaseController, and answers register and
 * login requests through the same callbacks as the server-backed authenticator. On success it
 * fills the response objects itself and records the user's name code in the static
 * LoggedUserCredential, so any code can read who is logged in. On failure the error callbacks
 * receive null, with no exception or error code.
 */
using System;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;

namespace PrivaNia.DataHandling.Offline
{
	public class AuthenticatorOffline : IAuthenticator
	{
		private UserDatabaseController userDatabaseController;

		/// <summary>
		/// Static, so it is shared by every instance and outlives any one authenticator; it is set
		/// only after a successful Register or Login, and nothing here clears it.
		/// </summary>
		public static string LoggedUserCredential { get; private set; }

		public AuthenticatorOffline()
		{
			userDatabaseController = new UserDatabaseController();
		}

		public void Register(string name, Action<UserRegisterResponse> output, Action<Exception> errorOutput)
		{
			// CreateUser reports the new user's numeric code and name code through out parameters;
			// the name code doubles as the credential that Login later accepts.
			if (userDatabaseController.CreateUser(name, out int code, out string nameCode))
			{
				// Offline accounts have no server id or token, so id is 0 and access_token is
				// null.
				UserRegisterResponse response = new UserRegisterResponse
				{
					success = true,
					message = null,
					register = new Register
					{
						name = name,
						code = code,
						name_code = nameCode,
						id = 0,
						access_token = null,
						credential = nameCode,
					}
				};
				LoggedUserCredential = response.register.credential;

				output?.Invoke(response);
			}
			else
			{
				// Failure passes null rather than an Exception, so handlers must accept a null
				// argument.
				errorOutput?.Invoke(null);
			}
		}

		public void Login(string nameCode, Action<UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
		{
			// UserExists looks the user up by name code and returns the stored name, which becomes
			// the login response's name.
			if (userDatabaseController.UserExists(nameCode, out string userName))
			{
				UserLoginResponse response = new UserLoginResponse
				{
					success = true,
					message = null,
					login = new Login
					{
						name = userName,
						token = null,
					}
				};
				LoggedUserCredential = nameCode;

				output?.Invoke(response);
			}
			else
			{
				// As of now, this means there is no user with this code.
				errorCodeOutput?.Invoke(null);
			}
		}
	}
}
