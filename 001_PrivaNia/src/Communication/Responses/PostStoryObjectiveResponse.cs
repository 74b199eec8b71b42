/*
 * Response carrying a StudentAchievement in archievement, not a StoryObjective.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostStoryObjectiveResponse : Response
    {
        public Model.StudentAchievement archievement;
    }
}
