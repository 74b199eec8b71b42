/*
 * Creates the story saver and loader; each call returns a new offline instance bound to the
 * offline authenticator's current credential.
 */
using PrivaNia.DataHandling.Offline;

namespace PrivaNia.DataHandling
{
    public static class DataSavingUtility
    {
        public static IStorySaver CreateStorySaverForPlatform()
        {
            return new StorySaverOffline(AuthenticatorOffline.LoggedUserCredential);
        }

        public static IStoryLoader CreateStoryLoaderForPlatform()
        {
            return new StoryLoaderOffline(AuthenticatorOffline.LoggedUserCredential);
        }
    }
}
