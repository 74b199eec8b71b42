namespace PrivaNia.Communication
{
    /// <summary>
    /// The kinds of URL the URLs data holds: the server's endpoints and the sharing site.
    /// </summary>
    public enum UrlType
    {
        Endpoints,
        Sharing
    }
}
