/*
 * Implements IAuthenticator by forwarding register and login straight to the
 * ServerCommunicationManager singleton. Callbacks pass through unchanged, so success and error
 * handling follow the server manager's behaviour.
 */
using UnityEngine;
using PrivaNia.Communication;
using PrivaNia.Communication.Requests;
using PrivaNia.Communication.Responses;
using PrivaNia.Common;
using System;
using PrivaNia.Communication.Model;

namespace PrivaNia.DataHandling.Online
{
    public class AuthenticatorOnline : IAuthenticator
    {
        public void Register(string name, Action<UserRegisterResponse> output, Action<Exception> errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.Register(name, output, errorOutput);
        }

        public void Login(string nameCode, Action<UserLoginResponse> output, Action<string> errorCodeOutput, Action<Exception> errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.Login(nameCode, output, errorCodeOutput, errorOutput);
        }
    }
}
