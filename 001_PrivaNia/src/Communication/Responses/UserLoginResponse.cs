/*
 * Holds the login result; Login reads its token for the Authorization header.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class UserLoginResponse : Response
    {
        public Login login;
    }
}
