using System.Collections.Generic;
using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// Keeps inactive copies of a prefab under a parent and activates them on demand.
    /// </summary>
    public class UnityObjectPool<T> where T : Component
    {
        private readonly Transform parent;

        private readonly T prefab;

        private readonly List<T> inactiveObjects = new List<T>();

        private readonly List<T> activeObjects = new List<T>();

        public UnityObjectPool(Transform parent, T prefab, int size)
        {
            this.parent = parent;
            this.prefab = prefab;

            for (int i = 0; i < size; i++)
            {
                inactiveObjects.Add(CreateObject());
            }
        }

        /// <summary>
        /// The live list of the objects that are out; Put removes from it.
        /// </summary>
        public List<T> GetActiveObjects()
        {
            return activeObjects;
        }

        /// <summary>
        /// Hands out the last object put back, or a new copy when none is left.
        /// </summary>
        public T Pull()
        {
            T pooledObject;

            if (inactiveObjects.Count > 0)
            {
                pooledObject = inactiveObjects[inactiveObjects.Count - 1];
                inactiveObjects.RemoveAt(inactiveObjects.Count - 1);
            }
            else
            {
                pooledObject = CreateObject();
            }

            activeObjects.Add(pooledObject);
            pooledObject.gameObject.SetActive(true);

            return pooledObject;
        }

        /// <summary>
        /// An object that is not out is ignored, so putting one back twice is harmless.
        /// </summary>
        public void Put(T pooledObject)
        {
            if (!activeObjects.Remove(pooledObject))
            {
                return;
            }

            pooledObject.gameObject.SetActive(false);
            inactiveObjects.Add(pooledObject);
        }

        private T CreateObject()
        {
            T pooledObject = Object.Instantiate(prefab, parent);
            pooledObject.gameObject.SetActive(false);
            return pooledObject;
        }
    }
}
