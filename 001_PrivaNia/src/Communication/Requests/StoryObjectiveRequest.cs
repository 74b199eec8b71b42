/*
 * Serializable pair of story and objective ids sent as a request.
 */
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class StoryObjectiveRequest
    {
        public int story_id;
        public int objective_id;
    }
}
