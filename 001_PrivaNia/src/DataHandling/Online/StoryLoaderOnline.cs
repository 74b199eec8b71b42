/*
 * Loads stories, phases and activities from the server through the ServerCommunicationManager
 * singleton. Each method turns the server's two failure paths into one: a response whose success
 * flag is false and a thrown exception both end in the parameterless errorOutput, and the
 * exception itself is dropped. On success only the payload of the response reaches the caller.
 */
using System.Collections.Generic;
using PrivaNia.Communication;
using PrivaNia.Communication.Model;
using PrivaNia.Communication.Responses;
using PrivaNia.Common;
using System;

namespace PrivaNia.DataHandling.Online
{
    public class StoryLoaderOnline : IStoryLoader
    {
        /// <summary>
        /// Passes the stories list from the response through as it is.
        /// </summary>
        public void GetStories(Action<List<Story>> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.GetStories(
                (GetStoriesResponse response) =>
                {
                    // The request completed, but the server marked it as failed; this is reported
                    // the same way as a transport exception.
                    if (response.success)
                    {
                        output?.Invoke(response.stories);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke());
        }

        /// <summary>
        /// Requests one phase by id and hands back response.phase.
        /// </summary>
        public void GetPhase(int phaseId, Action<Phase> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.GetPhase(
                phaseId,
                (GetPhaseResponse response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.phase);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke());
        }

        /// <summary>
        /// Requests one activity by id and hands back response.activity.
        /// </summary>
        public void GetActivity(int activityId, Action<Activity> output, Action errorOutput)
        {
            Singleton<ServerCommunicationManager>.Instance.GetActivity(
                activityId,
                (response) =>
                {
                    if (response.success)
                    {
                        output?.Invoke(response.activity);
                    }
                    else
                    {
                        errorOutput?.Invoke();
                    }
                },
                (exception) => errorOutput?.Invoke());
        }
    }
}
