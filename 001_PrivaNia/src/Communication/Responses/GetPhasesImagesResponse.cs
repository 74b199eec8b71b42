/*
 * Holds a list of phase images under the phases_images key.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetPhasesImagesResponse
    {
        public List<PhaseImage> phases_images;
    }
}
