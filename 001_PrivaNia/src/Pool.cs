/*
 * Keeps a list of inactive instances of one prefab. Ten are created in Awake, each tagged with a
 * PoolObject that points back to this pool. Spawn activates and hands out the first stored entry,
 * or creates a new one when the list is empty or its first entry was destroyed. Recycle
 * deactivates an object and stores it again, ignoring null and objects already stored. Spawning
 * beyond the stored count creates new instances, which are then kept on recycle.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivaNia
{
    public class Pool : MonoBehaviour
    {
        #region Attributes
        #region Editor
        private int initialCount = 10;

        [SerializeField]
        private GameObject prefab;

        [SerializeField]
        private Transform poolParent;

        private List<PoolObject> objects = new List<PoolObject>();
        #endregion
        #endregion

        #region Unity Methods
        void Awake()
        {
            for (int i = 0; i < initialCount; ++i)
            {
                PoolObject po = Create();
                po.gameObject.SetActive(false);
                objects.Add(po);
            }
        }
        #endregion

        #region Methods
        public PoolObject Create()
        {
            GameObject go = null;
            // Without a poolParent, new instances are placed at the scene root.
            if (!poolParent)
            {
                go = Instantiate(prefab);
            }
            else
            {
                go = Instantiate(prefab, poolParent);
            }

            PoolObject po = go.AddComponent<PoolObject>();
            po.SetPool(this);
            return po;
        }

        public PoolObject Spawn()
        {
            PoolObject po = null;
            if (objects.Count > 0)
            {
                po = objects[0];

                // A destroyed Unity object compares equal to null, so a stored entry destroyed
                // elsewhere is dropped and replaced by a fresh instance.
                if (po != null)
                {
                    po.gameObject.SetActive(true);
                    objects.Remove(po);
                }
                else
                {
                    objects.RemoveAt(0);
                    po = Create();
                    po.gameObject.SetActive(true);
                }
            }
            else
            {
                po = Create();
                po.gameObject.SetActive(true);
            }

            return po;
        }

        public void Recycle(PoolObject po)
        {
            // The Contains check keeps a repeated Recycle from storing one object twice, which
            // would let Spawn hand it out twice.
            if (po != null && !objects.Contains(po))
            {
                po.gameObject.SetActive(false);
                objects.Add(po);
            }
        }

        public int GetCount()
        {
            return objects.Count;
        }
        #endregion
    }
}
