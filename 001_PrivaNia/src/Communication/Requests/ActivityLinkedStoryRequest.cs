/*
 * Story request that adds activity_id to the inherited _method and name.
 */
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class ActivityLinkedStoryRequest : StoryRequest
    {
        public int activity_id;
    }
}
