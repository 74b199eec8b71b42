/*
 * A story's progress: not started, three editing stages, then finished.
 */
namespace PrivaNia
{
    public enum StoryProgressState
    {
        NotStarted,
        EditingFirstStage,
        EditingSecondStage,
        EditingThirdStage,
        Finished
    }
}
