/*
 * Maps between two integer id spaces using an editor-filled list of pairs, searched linearly in
 * either direction. Each lookup returns the other id of the first matching pair, or -1 when no
 * pair matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivaNia
{
    [CreateAssetMenu(fileName = "Database ID Proxy", menuName = "ScriptableObjects/Database ID Proxy")]
    public class DatabaseIdProxy : ScriptableObject
    {
        public List<IdRelation> Ids;

        public int GetAppIdFromDatabaseId(int databaseId)
        {
            // If two pairs share a database id, List.Find returns the earlier entry, so the later
            // pair is never reached.
            var idPair = Ids.Find(id => databaseId == id.DatabaseId);

            if (idPair != null)
                return idPair.AppId;

            return -1;
        }

        public int GetDatabaseIdFromAppId(int appId)
        {
            var idPair = Ids.Find(id => appId == id.AppId);

            if (idPair != null)
                return idPair.DatabaseId;

            return -1;
        }
    }

    [System.Serializable]
    public class IdRelation
    {
        public int DatabaseId;
        public int AppId;
    }
}
