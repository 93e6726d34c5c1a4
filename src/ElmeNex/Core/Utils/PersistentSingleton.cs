using System;
using UnityEngine;

namespace ElmeNex.Core.Utils
{
    /// <summary>
    /// A Singleton kept across scene loads (DontDestroyOnLoad). After the application quits, Instance is
    /// not created again.
    /// </summary>
    public class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
        /// <summary>
        /// Raised when the application quits, before the instance is released.
        /// </summary>
        public event Action OnBeforeApplicationQuit;

        protected override void OnInstanceFound()
        {
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                DontDestroyOnLoad(transform.root.gameObject);
            }
        }

        protected virtual void OnApplicationQuit()
        {
            if (OnBeforeApplicationQuit != null)
            {
                OnBeforeApplicationQuit();
            }
            applicationIsQuitting = true;
        }
    }
}
