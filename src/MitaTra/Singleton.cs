/*
 * Base for components that expose the most recently awakened instance of T through a static
 * Instance; a later Awake replaces it, and destroying the registered instance clears it to null.
 */
using UnityEngine;

    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        static private T s_instance;

        //-----------------------------------------------------------------------------

        static public T Instance { get { return s_instance; } }

        //-----------------------------------------------------------------------------

        protected virtual void Awake()
        {
            s_instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            // Destroying an older, replaced instance leaves the newer registration in place.
            if (s_instance == (T)this)
            {
                s_instance = null;
            }
        }
    }
