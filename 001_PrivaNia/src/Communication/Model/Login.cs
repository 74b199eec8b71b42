/*
 * Serializable pair of a token string and a name.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Login
    {
        public string token;
        public string name;
    }
}
