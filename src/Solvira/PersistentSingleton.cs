using UnityEngine;

namespace Solvira
{
    /// <summary>
    /// The first instance is kept across scenes; a later one is marked duplicated and destroys its
    /// GameObject.
    /// </summary>
    public class PersistentSingleton<T> : MonoBehaviour where T : PersistentSingleton<T>
    {
        public static T Instance { get; private set; }

        protected bool DuplicatedSingleton { get; private set; }

        protected virtual void Awake()
        {
            if (Instance == null)
            {
                Instance = (T)this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                DuplicatedSingleton = true;
                Destroy(gameObject);
            }
        }
    }
}
