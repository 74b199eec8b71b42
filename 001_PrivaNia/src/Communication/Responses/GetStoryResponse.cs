/*
 * Response carrying a single Story in its story field.
 */
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetStoryResponse : Response
    {
        public Model.Story story;
    }
}
