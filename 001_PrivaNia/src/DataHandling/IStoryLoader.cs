using System;
using System.Collections.Generic;
using PrivaNia.Communication.Model;

namespace PrivaNia.DataHandling
{
    /// <summary>
    /// Loads a user's stories, phases and linked activities, reporting through callbacks.
    /// </summary>
    public interface IStoryLoader
    {
        void GetStories(Action<List<Story>> output, Action errorOutput);
        void GetPhase(int phaseId, Action<Phase> output, Action errorOutput);
        void GetActivity(int activityId, Action<Activity> output, Action errorOutput);
    }
}
