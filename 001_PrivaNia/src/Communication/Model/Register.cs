/*
 * Serializable record holding an access token, name, id, name code, numeric code and credential
 * string.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Register
    {
        public string access_token;
        public string name;
        public int id;
        public string name_code;
        public int code;
        public string credential;
    }
}
