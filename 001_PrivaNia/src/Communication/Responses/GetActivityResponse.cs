/*
 * Holds a single Activity returned by the activity-by-id request.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetActivityResponse : Response
    {
        public Activity activity;
    }
}
