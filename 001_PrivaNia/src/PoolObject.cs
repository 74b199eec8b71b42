/*
 * Links a pooled instance to the Pool that created it, so it can return itself.
 */
using UnityEngine;

namespace PrivaNia
{
    public class PoolObject : MonoBehaviour
    {
        private Pool pool;

        public void SetPool(Pool po)
        {
            pool = po;
        }

        public void Recycle()
        {
            pool.Recycle(this);
        }
    }
}
