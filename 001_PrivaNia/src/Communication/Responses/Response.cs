/*
 * Abstract base shared by the response types, holding a success flag and a message string.
 */
namespace PrivaNia.Communication.Responses
{
    public abstract class Response
    {
        public bool success;
        public string message;
    }
}
