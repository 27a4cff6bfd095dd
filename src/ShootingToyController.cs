/*
 * Runs a toy that spits projectiles on a repeating timer while it rides its lane. OnSpawn sets the
 * first delay. OnUpdate counts down by the fixed timestep; at zero, with the toy at or below y 5,
 * it plays the spit sound, fires the Shoot trigger and restarts the cooldown.
 */
using NordeTix.Audio;
using NordeTix.Logic;
using UnityEngine;

namespace NordeTix
{
    public class ShootingToyController : ToyController
    {
        [Header("ShootingToyController")]
        [SerializeField]
        private Transform boneSpawnPosition;
        
        [SerializeField]
        private float shootingCooldown;
        
        [SerializeField]
        private float StartShootingOffset;
        
        [SerializeField]
        private float projectileSpeed;
        
        public float ProjectileSpeed
        {
            get { return projectileSpeed; }
        }
        
        [SerializeField]
        private float freezeTime;
        
        public float FreezeTime
        {
            get { return freezeTime; }
        }
        
        private float timeToShoot;

        public override void OnSpawn()
        {
            base.OnSpawn();

            timeToShoot = StartShootingOffset;
        }

        public override void OnUpdate(float movementSpeed, float laneEndPositionY)
        {
            base.OnUpdate(movementSpeed, laneEndPositionY);

            if (timeToShoot <= 0)
            {
                // Returning before the decrement holds the countdown at or below zero, so the shot
                // fires on the first update after the toy reaches y 5 or lower.
                if (transform.position.y > 5)
                {
                    return;
                }
                
                timeToShoot = shootingCooldown;
                
                JuicyManager<AudioManager>.Instance.AudioObjects.DynoSpit.Play();
                
                animator.SetTrigger("Shoot");
            }

            timeToShoot -= Time.fixedDeltaTime;
        }

        /// <summary>
        /// Spawns the projectile at the bone's current position through the lane controller;
        /// nothing in this class calls it.
        /// </summary>
        public void SpawnProjectileFromAnimation()
        {
            conveyorBeltController.SpawnTankProjectile(boneSpawnPosition.position);
        }
    }
}
