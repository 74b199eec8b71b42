/*
 * A step's stage: none, in progress or completed.
 */
namespace PrivaNia.UI
{
    public enum StepStage
    {
        NONE,
        INPROGRESS,
        COMPLETED
    }
}
