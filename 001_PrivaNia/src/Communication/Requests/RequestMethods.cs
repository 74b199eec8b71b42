namespace PrivaNia.Communication.Requests
{
    /// <summary>
    /// HTTP verbs sent in a request's "_method" field.
    /// </summary>
    public static class RequestMethods
    {
        public const string POST = "POST";
        public const string PUT = "PUT";
    }
}
