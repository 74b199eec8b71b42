/*
 * Request body carrying a single archievement_id integer.
 */
using System;

namespace PrivaNia.Communication.Requests
{
    [Serializable]
    public class StudentAchievementRequest
    {
        public int archievement_id;
    }
}
