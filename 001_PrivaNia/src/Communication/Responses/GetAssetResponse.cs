/*
 * Holds a single Asset returned by the asset-by-id request.
 */
using PrivaNia.Communication.Model;
using System;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetAssetResponse : Response
    {
        public Asset asset;
    }
}
