/*
 * Response carrying the created Story in its story field.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class PostStoryResponse : Response
    {
        public Model.Story story;
    }
}
