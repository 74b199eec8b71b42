/*
 * Response carrying one Phase, the same shape as GetPhaseResponse.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PhaseResponse : Response
    {
        public Model.Phase phase;
    }
}
