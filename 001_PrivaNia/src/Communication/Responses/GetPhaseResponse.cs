/*
 * Response carrying one Phase in its phase field, besides success and message.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetPhaseResponse : Response
    {
        public Model.Phase phase;
    }
}
