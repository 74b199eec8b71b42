/*
 * Base request holding a _method string and a story name; ActivityLinkedStoryRequest extends it.
 */
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class StoryRequest
    {
        public string _method;
        public string name;
    }
}
