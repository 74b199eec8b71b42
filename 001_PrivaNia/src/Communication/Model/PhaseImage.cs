/*
 * Serializable id and file URL of an image attached to a phase.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class PhaseImage
    {
        public int id;
        public string file_url;
    }
}
