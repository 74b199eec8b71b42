/*
 * Response carrying a PhaseImage under the field name asset.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PutPhaseImageResponse : Response
    {
        public Model.PhaseImage asset;
    }
}
