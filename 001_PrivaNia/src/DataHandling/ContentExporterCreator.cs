/*
 * Builds a new offline content exporter, bound to the offline authenticator's logged-in credential
 * as it is read at call time.
 */
using PrivaNia.DataHandling.Offline;

namespace PrivaNia.DataHandling
{
    public static class ContentExporterCreator
    {
        public static IContentExporter GetContentExporter()
        {
            return new ContentExporterOffline(AuthenticatorOffline.LoggedUserCredential);
        }
    }
}
