/*
 * Base for MonoBehaviours that should exist once. Instance returns the cached object, else a T
 * found by FindObjectOfType, else a copy of the first prefab with a T in the Resources folder
 * Singleton MonoBehaviours, and logs a warning if all of these fail. In Awake, an object destroys
 * its own GameObject when it is not the one Instance returns, and then calls OnAwake for
 * subclasses.
 */
using UnityEngine;

namespace PrivaNia.Common
{
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        [Header("Basic Singleton Properties")]
        [SerializeField] private bool dontDestroyOnLoad;

        protected static T instance;
        public static T Instance
        {
            get
            {
                // Once the application is quitting, no search or instantiation happens; the cached
                // field is returned as it is, possibly null.
                if (!isApplicationQuitting)
                {
                    if (!instance)
                    {
                        instance = FindObjectOfType<T>();
                    }
                    if (!instance)
                    {
                        instance = LoadFromResources();
                    }
                    if (!instance)
                    {
                        Debug.LogWarningFormat("There is no {0} in the scene, nor at the resources directory.",
                            typeof(T).Name);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Static in a generic class, so each T has its own flag, set by that type's
        /// OnApplicationQuit.
        /// </summary>
        protected static bool isApplicationQuitting = false;

        void Awake()
        {
            // OnAwake still runs on a duplicate, because Destroy only takes effect at the end of
            // the frame.
            SetUpSingleton();
            OnAwake();
        }

        void OnApplicationQuit()
        {
            isApplicationQuitting = true;
        }

        private static T LoadFromResources()
        {
            T obj = null;
            GameObject[] assets = Resources.LoadAll<GameObject>("Singleton MonoBehaviours");

            if (assets != null)
            {
                for (int i = 0; i < assets.Length; i++)
                {
                    // Stops at the first prefab carrying T; any other matches in the folder are
                    // ignored.
                    if (assets[i].GetComponent<T>())
                    {
                        GameObject prefab = Instantiate(assets[i]);
                        obj = prefab.GetComponent<T>();
                        break;
                    }
                }
            }
            return obj;
        }

        private void SetUpSingleton()
        {
            if (Instance == this)
            {
                // dontDestroyOnLoad applies only to the object that ends up as Instance.
                if (dontDestroyOnLoad)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }

        protected virtual void OnAwake() { }
    }
}
