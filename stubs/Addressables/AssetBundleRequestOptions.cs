// Stand-in for UnityEngine.ResourceManagement.ResourceProviders.AssetBundleRequestOptions (the Addressables
// package): only named by a using alias, never used.
namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public class AssetBundleRequestOptions { }
}
