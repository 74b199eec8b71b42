/*
 * Deserializes the asset list; ResponseItems copies it into a new IDatabaseObject list on each
 * read, skipping null entries.
 */
using PrivaNia.Communication.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetAssetsResponse : Response, IGetItemsResponse
    {
        public List<Asset> assets;

        #region Callback
        public List<IDatabaseObject> ResponseItems => assets.OfType<IDatabaseObject>().ToList();
        #endregion
    }
}
