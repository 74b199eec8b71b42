/*
 * Opens a given URL through the supplied implementation.
 */
namespace PrivaNia
{
    public interface IUrlOpener
    {
        void OpenUrl(string url);
    }
}
