/*
 * Response carrying the posted PhaseImage in phase_image.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostPhaseImageResponse : Response
    {
        public Model.PhaseImage phase_image;
    }
}
