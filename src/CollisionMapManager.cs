using System.Collections.Generic;
using UnityEngine;

namespace NordeTix.Utils
{
    /// <summary>
    /// Maps colliders to the objects they belong to, so a trigger can find what it met.
    /// </summary>
    public class CollisionMapManager : MonoSingleton<CollisionMapManager>
    {
        private Dictionary<Collider2D, Object> collisionMap = new Dictionary<Collider2D, Object>();

        public void RegisterCollider(Collider2D collider, Object owner)
        {
            collisionMap[collider] = owner;
        }

        /// <summary>
        /// The object registered to collider as T, or null when there is none.
        /// </summary>
        public T GetObjectByCollider<T>(Collider2D collider) where T : Object
        {
            Object owner;
            collisionMap.TryGetValue(collider, out owner);
            return owner as T;
        }
    }
}
