/*
 * Exports stories by opening server URLs rather than writing files. Each export joins the base
 * path from Endpoints with a story-specific action and passes it to an IUrlOpener, whose
 * implementation UrlOpenerCreator chooses when the exporter is built.
 */
using PrivaNia.Communication;

namespace PrivaNia.DataHandling.Online
{
    public class ContentExporterOnline : IContentExporter
    {
        private IUrlOpener urlOpener;

        public ContentExporterOnline()
        {
            urlOpener = UrlOpenerCreator.Create();
        }

        public void ExportStoryContent(int storyId)
        {
            string hostUrl = Endpoints.GetBasePath();
            // For example, story 7 gives "/api/stories/7/zip" appended to the host URL; the text
            // export below uses "/pdf" instead.
            string action = string.Format("/api/stories/{0}", storyId.ToString()) + "/zip";

            urlOpener.OpenUrl(hostUrl + action);
        }

        public void ExportStoryText(int storyId)
        {
            string hostUrl = Endpoints.GetBasePath();
            string action = string.Format("/api/stories/{0}", storyId.ToString()) + "/pdf";

            urlOpener.OpenUrl(hostUrl + action);
        }

        public void ExportCharacterSheets(int storyId)
        {
            string hostUrl = Endpoints.GetBasePath();
            // This route is under story_characters but is given the story id.
            string action = string.Format("/api/story_characters/{0}", storyId.ToString()) + "/pdf";

            urlOpener.OpenUrl(hostUrl + action);
        }

        public bool ExportCharacterImage(byte[] encodedPng, string fileName)
        {
            return true;
        }
    }
}
