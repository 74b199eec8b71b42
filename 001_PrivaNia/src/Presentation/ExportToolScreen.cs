/*
 * The export tool view's screens between NONE (-1) and COUNT, and its end message.
 */
namespace PrivaNia.Presentation
{
	public enum ExportToolScreen
	{
		NONE = -1,

		ExportTool,

		COUNT
	}

	public enum ExportToolEndMessage
	{
		Returned
	}
}
