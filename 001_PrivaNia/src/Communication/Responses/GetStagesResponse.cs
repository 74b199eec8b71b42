/*
 * Stage list response. ResponseItems builds a new list on every read, and OfType drops null
 * entries, so its count can be lower than stages.Count.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetStagesResponse : Response, IGetItemsResponse
    {
        public List<Stage> stages;

        public List<IDatabaseObject> ResponseItems
        {
            get => stages.OfType<IDatabaseObject>().ToList();
        }
    }
}
