/*
 * Response carrying the phases list alongside the inherited success flag and message.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetPhasesResponse : Response
    {
        public List<Phase> phases;
    }
}
