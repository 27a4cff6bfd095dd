using UnityEngine;

namespace NordeTix.Utils
{
    /// <summary>
    /// Gives the scene's one object of type T through Instance.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // Unity's null check is true for an object of an unloaded scene, so the next scene's
                // object is found again.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }
    }
}
