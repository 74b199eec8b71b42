/*
 * Response carrying StudentAchievement records in achievements, plus success and message.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetStudentAchievementsResponse : Response
    {
        public List<StudentAchievement> achievements;
    }
}
