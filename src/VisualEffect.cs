using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// An effect prefab that plays pooled copies of itself.
    /// </summary>
    public class VisualEffect : MonoBehaviour
    {
        [SerializeField]
        private int poolSize = 5;

        private UnityObjectPool<VisualEffect> pool;

        /// <summary>
        /// Called on the prefab; the pool is made on first use and shared with its copies.
        /// </summary>
        public VisualEffect Play(Vector3 position)
        {
            if (pool == null)
            {
                pool = new UnityObjectPool<VisualEffect>(null, this, poolSize);
            }

            VisualEffect visualEffect = pool.Pull();
            visualEffect.pool = pool;
            visualEffect.transform.position = position;
            visualEffect.OnPlay();

            return visualEffect;
        }

        protected virtual void OnPlay()
        {
        }

        protected void ReturnToPool()
        {
            pool.Put(this);
        }
    }
}
