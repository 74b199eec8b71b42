/*
 * Tracks four load flags for a stage. The stage counts as ready only when all four flags are true.
 */
namespace PrivaNia
{
    public struct StageLoadProgress
    {
        public bool thumbnailLoaded;
        public bool scenarioLoaded;
        public bool elementsLoaded;
        public bool musicLoaded;

        public bool IsStageReady()
        {
            return thumbnailLoaded && scenarioLoaded && elementsLoaded && musicLoaded;
        }
    }
}
