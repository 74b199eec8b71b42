/*
 * Resolves a database id to a ScriptableObject held in an in-memory list by converting the id to
 * an app id through DatabaseIdProxy and matching it against each element's Id.
 */
using System.Collections.Generic;
using PrivaNia.Communication.Model;
using UnityEngine;

namespace PrivaNia.DataHandling
{
    public class ContentFetcher<T> where T:ScriptableObject, IDatabaseObject
    {
        private readonly List<T> contentList;
        private readonly DatabaseIdProxy databaseIdProxy;

        public ContentFetcher(List<T> contentList, DatabaseIdProxy databaseIdProxy)
        {
            this.contentList = contentList;
            this.databaseIdProxy = databaseIdProxy;
        }
        
        public T FetchContent(int databaseId)
        {
            T element = default;

            // A null list returns the default (null), and so does a list with no match.
            if (contentList != null)
            {
                element = contentList.Find(c => c.Id == databaseIdProxy.GetAppIdFromDatabaseId(databaseId));
            }

            return element;
        }
    }
}
