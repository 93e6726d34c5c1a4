using UnityEngine;

namespace ElmeNex.Core.Utils
{
    /// <summary>
    /// One instance of T per scene. Instance finds the object in the scene; else instantiates the prefab
    /// Resources/Singleton/&lt;TypeName&gt;; else adds T to a new GameObject. It does not rely on T's own Awake.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;
        protected static bool applicationIsQuitting = false;

        /// <summary>
        /// True when an instance exists (in the scene or created before); never creates one. False once the
        /// application is quitting, when Instance answers null.
        /// </summary>
        public static bool IsInstanceValid
        {
            get
            {
                if (_instance == null && !applicationIsQuitting)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    Found();
                }
                return !applicationIsQuitting && _instance != null;
            }
        }

        public static T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    UnityEngine.Debug.LogWarning(string.Format("[Singleton] Instance '{0}' already destroyed on application quit. Won't create again - returning null.", typeof(T)));
                    return null;
                }
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    if (_instance == null)
                    {
                        GameObject temp;
                        GameObject singletonPrefab = Resources.Load(string.Format("Singleton/{0}", typeof(T).Name)) as GameObject;
                        if (singletonPrefab != null)
                        {
                            temp = Instantiate(singletonPrefab);
                            if (_instance == null)
                            {
                                _instance = temp.GetComponent<T>();
                            }
                        }
                        else
                        {
                            temp = new GameObject();
                            T added = temp.AddComponent<T>();
                            if (_instance == null)
                            {
                                _instance = added;
                            }
                        }
                        temp.name = typeof(T).Name;
                    }
                    Found();
                }
                return _instance;
            }
        }

        static void Found()
        {
            var singleton = _instance as Singleton<T>;
            if (singleton != null)
            {
                singleton.OnInstanceFound();
            }
        }

        /// <summary>
        /// Called when Instance first finds or creates the object.
        /// </summary>
        protected virtual void OnInstanceFound()
        {
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
