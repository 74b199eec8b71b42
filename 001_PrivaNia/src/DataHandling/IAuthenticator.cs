/*
 * Authentication: registering by name and logging in by a name code, with results and failures
 * passed to callbacks.
 */
using System;
using PrivaNia.Communication.Responses;

namespace PrivaNia.DataHandling
{
    public interface IAuthenticator
    {
        void Register(string name, Action<UserRegisterResponse> output, Action<Exception> errorOutput);
        void Login(string nameCode, Action<UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput);
    }
}
