/*
 * Owns a pool of projectiles and the colour and sprite variants they cycle through. Awake builds
 * the pool, SpawnProjectile pulls and configures an instance, and OnFixedUpdate advances every
 * active projectile. Reset and DestroyProjectile put instances back; projectiles also call
 * DestroyProjectile themselves on a hit or when they pass their height limit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NordeTix
{
    public class ProjectileGenerator : MonoBehaviour
    {
        [SerializeField]
        private int poolSize = 20;
        
        [SerializeField]
        private ProjectileController projectileControllerPrefab;
        
        [SerializeField]
        private Color[] projectileSplashColors;
        
        [SerializeField]
        private Sprite[] projectileSprites;
        
        private UnityObjectPool<ProjectileController> projectilePool;

        /// <summary>
        /// Shared index into projectileSplashColors and projectileSprites. It advances before use,
        /// so with three colours the first spawn takes index 1, then 2, then 0.
        /// </summary>
        private int projectileVariantIndex = 0;
        
        public void OnFixedUpdate()
        {
            List<ProjectileController> activeProjectileControllers = projectilePool.GetActiveObjects();

            // Iterate from the end to avoid problems if the element inside is being removed
            for (int i = activeProjectileControllers.Count - 1; i >= 0; i--)
            {
                activeProjectileControllers[i].UpdateProjectile();
            }
        }

        public bool SplashColorsDefined()
        {
            return projectileSplashColors != null && projectileSplashColors.Length > 0;
        }

        public void Reset()
        {
            List<ProjectileController> activeProjectileControllers = projectilePool.GetActiveObjects();
            
            // Iterate from the end to avoid problems if the element inside is being removed
            for (int i = activeProjectileControllers.Count - 1; i >= 0; i--)
            {
                DestroyProjectile(activeProjectileControllers[i]);
            }
        }

        public ProjectileController SpawnProjectile(Vector3 position, Vector3 direction, float speed, float damage, bool increaseVariantIndex = true)
        {
            ProjectileController projectileController = projectilePool.Pull();
            
            projectileController.SetProjectileGenerator(this);
            projectileController.SetParameters(position, direction, speed, damage);

            // A spawn with increaseVariantIndex false reuses the previous variant. The sprite
            // array is read at the same index, so it needs at least as many entries as the colour
            // array.
            if (projectileSplashColors != null && projectileSplashColors.Length > 0)
            {
                if (increaseVariantIndex)
                {
                    projectileVariantIndex++;
                    projectileVariantIndex %= projectileSplashColors.Length;    
                }
                
                projectileController.SetSplashColor(projectileSplashColors[projectileVariantIndex]);
                projectileController.SetSprite(projectileSprites[projectileVariantIndex]);
            }
            
            return projectileController;
        }

        public void DestroyProjectile(ProjectileController projectileController)
        {
            projectilePool.Put(projectileController);
        }
        
        /// <summary>
        /// The pool exists only after Awake, so no other method here works before Awake has run.
        /// </summary>
        private void Awake()
        {
            projectilePool = new UnityObjectPool<ProjectileController>(this.transform, projectileControllerPrefab, poolSize);
        }
    }
}
