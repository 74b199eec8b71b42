using System.Collections.Generic;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    /// <summary>
    /// A response whose listed objects can be read as database objects.
    /// </summary>
    public interface IGetItemsResponse
    {
        List<IDatabaseObject> ResponseItems { get; }
    }
}
