/*
 * Request body carrying only a name_code string.
 */
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class UserLogin
    {
        public string name_code;
    }
}
