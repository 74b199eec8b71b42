/*
 * Holds the activity list read by GetActivities and SearchActivity.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Responses
 {
    [Serializable]
    public class GetActivitiesResponse : Response
    {
        public List<Activity> activities; 
    }
}
