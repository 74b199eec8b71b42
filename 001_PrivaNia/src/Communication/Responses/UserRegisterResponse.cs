/*
 * Holds the register result; Register reads its access_token for the Authorization header.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
	public class UserRegisterResponse : Response
	{
        public Register register;
	}
}
