/*
 * Response carrying a list of Story records in stories.
 */
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetStoriesResponse : Response
    {
        public List<Model.Story> stories;
    }
}
