/*
 * Response carrying a StudentAchievement in the archievement field.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostStudentAchievementResponse : Response
    {
        public Model.StudentAchievement archievement;
    }
}
