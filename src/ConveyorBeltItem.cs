using NordeTix.Logic;
using NordeTix.Utils;
using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// The base of every item that rides a lane: it moves down with the belt, escapes past the lane
    /// end and goes back to the level's pool when it leaves.
    /// </summary>
    public class ConveyorBeltItem : MonoBehaviour
    {
        [Header("ConveyorBeltItem")]
        [SerializeField]
        private ConveyorBeltItemType conveyorBeltItemType;

        [SerializeField]
        protected Collider2D itemCollider2D;

        [SerializeField]
        private bool ignoreCollisions;

        protected bool isAlive;

        protected ConveyorBeltController conveyorBeltController;

        public ConveyorBeltItemType ConveyorBeltItemType
        {
            get { return conveyorBeltItemType; }
        }

        public bool IgnoreCollisions
        {
            get { return ignoreCollisions; }
        }

        public bool IsAlive
        {
            get { return isAlive; }
        }

        public ConveyorBeltController ConveyorBeltController
        {
            get { return conveyorBeltController; }
            set { conveyorBeltController = value; }
        }

        public void SetIsAlive(bool isAlive)
        {
            this.isAlive = isAlive;
        }

        /// <summary>
        /// Called after the level has placed a pooled item on its lane. The collider is registered
        /// here, so projectiles can find the item it belongs to.
        /// </summary>
        public virtual void OnSpawn()
        {
            isAlive = true;
            itemCollider2D.enabled = true;
            JuicyManager<CollisionMapManager>.Instance.RegisterCollider(itemCollider2D, this);
        }

        /// <summary>
        /// Called when the item leaves its lane, before it goes back to the pool.
        /// </summary>
        public virtual void OnDespawn()
        {
        }

        /// <summary>
        /// Called by the lane once per fixed step. A dead item past the lane end leaves without
        /// escaping.
        /// </summary>
        public virtual void OnUpdate(float movementSpeed, float laneEndPositionY)
        {
            transform.position += new Vector3(0, -movementSpeed * Time.deltaTime, 0);

            if (transform.position.y < laneEndPositionY)
            {
                if (isAlive)
                {
                    SetIsAlive(false);
                    OnEscape();
                }

                Destroy();
            }
        }

        public virtual void OnHit(float damage, DamageSourceType damageSourceType)
        {
        }

        public virtual void SetSkinVariation(int level)
        {
        }

        /// <summary>
        /// Takes the item off its lane and back to the level's pool.
        /// </summary>
        public void Destroy()
        {
            conveyorBeltController.GetLevelController().DespawnConveyorBeltItem(this);
        }

        protected virtual void OnEscape()
        {
        }

        protected virtual void OnDestroyed(DamageSourceType damageSourceType)
        {
        }
    }
}
