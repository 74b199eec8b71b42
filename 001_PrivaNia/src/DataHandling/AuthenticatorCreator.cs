/*
 * Returns a new offline authenticator as the app's IAuthenticator on each call.
 */
using PrivaNia.DataHandling.Offline;

namespace PrivaNia.DataHandling
{
    public static class AuthenticatorCreator
    {
        public static IAuthenticator GetAuthenticator()
        {
            return new AuthenticatorOffline();
        }
    }
}
