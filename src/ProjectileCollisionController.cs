/*
 * Turns a projectile's trigger contact into a hit on a conveyor belt item. The collider is
 * resolved to its item through the collision map. Contacts with unmapped colliders, and with items
 * that ignore collisions, are dropped. The first accepted contact notifies both the projectile and
 * the item, marks the projectile used and raises the paintball collision event if it has
 * subscribers.
 */
using NordeTix.Logic;
using NordeTix.Utils;
using UnityEngine;

namespace NordeTix
{
    public class ProjectileCollisionController : MonoBehaviour
    {
        private ProjectileController projectileController;
        
        /// <summary>
        /// Stops one projectile from hitting twice; OnReset clears it when the projectile is
        /// reused.
        /// </summary>
        private bool used;
        
        public void SetProjectileController(ProjectileController projectileController)
        {
            this.projectileController = projectileController;
        }
        
        public void OnReset()
        {
            used = false;
        }
        
        private void OnTriggerEnter2D(Collider2D collider)
        {
            ConveyorBeltItem conveyorBeltItem = JuicyManager<CollisionMapManager>.Instance.GetObjectByCollider<ConveyorBeltItem>(collider);
            
            if (used || conveyorBeltItem == null)
            {
                return;
            }
            
            if (conveyorBeltItem.IgnoreCollisions)
            {
                return;
            }
            
            projectileController.OnHit(conveyorBeltItem);

            conveyorBeltItem.OnHit(projectileController.Damage, projectileController.DamageSourceType);
                
            used = true;

            if (JuicyManager<GameLogicEventManager>.Instance.OnPaintballProjectileToyCollision != null)
            {
                JuicyManager<GameLogicEventManager>.Instance.OnPaintballProjectileToyCollision(projectileController, conveyorBeltItem);
            }
        }
    }
}
