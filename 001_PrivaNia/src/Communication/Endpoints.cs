/*
 * Holds the server route paths used by the communication layer. GetBasePath reads the base URL at
 * run time from the UrlsManager singleton, and nested static classes group relative paths by
 * resource. Paths ending in "{0}" are templates for string.Format with one argument, usually an
 * id; for example, string.Format(Stages.stageUrl, 7) gives "/api/stages/7". These are const
 * fields, so their values are copied into the code that uses them, and a change only takes effect
 * after that code is rebuilt.
 */
using PrivaNia.Common;

namespace PrivaNia.Communication
{
    public static class Endpoints
    {
        #region General

        public static string GetBasePath()
        {
            // Reads the URL on every call instead of caching it, so the result follows whatever
            // UrlsManager returns for UrlType.Endpoints at that moment; the constants below hold
            // no scheme or host.
            return SingletonMonoBehaviour<UrlsManager>.Instance.GetUrl(UrlType.Endpoints);
        }

        #endregion

        #region Activities

        public static class Activities
        {
            public const string activitiesUrl = "/api/activities";
            /// <summary>
            /// The single placeholder means exactly one argument is expected, so an activity id of
            /// 12 becomes "/api/activities/12".
            /// </summary>
            public const string activityUrl = "/api/activities/{0}";
            /// <summary>
            /// Search is a separate top-level route, not a sub-path of activitiesUrl, so it cannot
            /// be built by appending to that constant.
            /// </summary>
            public const string activitiesSearchUrl = "/api/activities_search";
        }
        #endregion

        #region ActivityTasks

        public static class ActivityTasks
        {
            /// <summary>
            /// Only a collection path is defined here, with no "{0}" item template;
            /// DefaultCharacters, StoryObjectives and StudentAchievements follow the same pattern.
            /// </summary>
            public const string activityTasksUrl = "/api/activity_tasks";
        }

        #endregion

        #region Assets

        public static class Assets
        {
            public const string assetsUrl = "/api/assets";
            public const string assetUrl = "/api/assets/{0}";
        }

        #endregion

        #region Auth

        public static class Auth
        {
            /// <summary>
            /// Neither auth route takes a placeholder, so both can be used directly without
            /// formatting.
            /// </summary>
            public const string registerUrl = "/api/register";
            public const string loginUrl = "/api/login";
        }

        #endregion

        #region CharacterBodies

        public static class CharacterBodies
        {
            public const string characterBodiesUrl = "/api/character_bodies";
            public const string characterBodyUrl = "/api/character_bodies/{0}";
        }

        #endregion

        #region CharacterExpressions

        public static class CharacterExpressions
        {
            public const string characterExpressionsUrl = "/api/character_expressions";
            public const string characterExpressionUrl = "/api/character_expressions/{0}";
        }

        #endregion

        #region CharacterFaces

        public static class CharacterFaces
        {
            public const string characterFacesUrl = "/api/character_faces";
            public const string characterFaceUrl = "/api/character_faces/{0}";
        }

        #endregion

        #region CharacterHeads

        public static class CharacterHeads
        {
            public const string characterHeadsUrl = "/api/character_heads";
            public const string characterHeadUrl = "/api/character_heads/{0}";
        }

        #endregion

        #region DefaultCharacters

        public static class DefaultCharacters
        {
            public const string defaultCharactersUrl = "/api/default_characters";
        }

        #endregion

        #region Exports

        public static class Exports
        {
            /// <summary>
            /// These two paths are the only ones in this class without the "/api" prefix, so they
            /// should not be assumed to share the API routes' prefix.
            /// </summary>
            public const string zipUrl = "/zip";
            public const string pdfUrl = "/pdf";
        }

        #endregion

        #region Phases

        public static class Phases
        {
            public const string phasesUrl = "/api/phases";
            public const string phaseUrl = "/api/phases/{0}";
        }

        #endregion

        #region PhasesImages

        public static class PhasesImages
        {
            public const string phasesImagesUrl = "/api/phase_images";
            public const string phaseImageUrl = "/api/phase_images/{0}";
        }

        #endregion

        #region Stages

        public static class Stages
        {
            public const string stagesUrl = "/api/stages";
            public const string stageUrl = "/api/stages/{0}";
        }

        #endregion

        #region Stories

        public static class Stories
        {
            public const string storiesUrl = "/api/stories";
            public const string storyUrl = "/api/stories/{0}";
        }

        #endregion

        #region StoryCharacters

        public static class StoryCharacters
        {
            public const string storyCharactersUrl = "/api/story_characters";
            public const string storyCharacterUrl = "/api/story_characters/{0}";
        }

        #endregion

        #region StoryObjectives

        public static class StoryObjectives
        {
            public const string storyObjectivesUrl = "/api/story_objectives";
        }

        #endregion

        #region StudentAchievements

        public static class StudentAchievements
        {
            public const string studentAchievementsUrl = "/api/student_archievements";
        }

        #endregion
    }
}
