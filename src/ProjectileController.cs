/*
 * Moves a pooled paintball projectile and handles its impact. The generator sets it up through
 * SetProjectileGenerator, SetParameters, SetSplashColor and SetSprite, then calls UpdateProjectile
 * on each fixed step. The projectile goes back to the generator's pool when it rises past maxY or
 * when its collision controller reports a hit through OnHit.
 */
using NordeTix.Audio;
using NordeTix.Logic;
using UnityEngine;

namespace NordeTix
{
    public class ProjectileController : MonoBehaviour
    {
        [SerializeField]
        private DamageSourceType damageSourceType;
        
        [SerializeField]
        private ProjectileCollisionController projectileCollisionController;
        
        [SerializeField]
        private VisualEffect projectileHitVFX;

        [SerializeField]
        private ParticleSystem[] trailParticleSystems;
        
        private Color splashColor = Color.white;
        
        private Vector3 direction = Vector3.zero;

        /// <summary>
        /// World height above which UpdateProjectile returns the projectile to the pool.
        /// </summary>
        private float maxY = 4.5f;
        
        private float speed;
        
        private float damage;

        private SpriteRenderer spriteRenderer;

        private ProjectileGenerator projectileGenerator;

        public DamageSourceType DamageSourceType
        {
            get { return damageSourceType; }
        }

        public float Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        public Color SplashColor
        {
            get { return splashColor; }
        }
        

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Links the collision child back to this controller once, because the same instance is
            // reused from the pool.
            projectileCollisionController.SetProjectileController(this);
        }

        /// <summary>
        /// Hands the projectile back to the generator's pool instead of destroying the object, so
        /// SetProjectileGenerator must have run first.
        /// </summary>
        private void Destroy()
        {
            projectileGenerator.DestroyProjectile(this);
        }
        
        public void SetProjectileGenerator(ProjectileGenerator projectileGenerator)
        {
            this.projectileGenerator = projectileGenerator;
        }
        
        public void SetParameters(Vector3 position, Vector3 direction, float speed, float damage)
        {
            this.direction = direction;
            this.speed = speed;
            this.damage = damage;
            
            transform.position = position;
            
            // Clears the collision controller's used flag so a recycled projectile can hit again.
            projectileCollisionController.OnReset();
        }
        
        public void SetSplashColor(Color splashColor)
        {
            this.splashColor = splashColor;

            for (int i = 0; i < trailParticleSystems.Length; i++)
            {
                var main = trailParticleSystems[i].main;
                main.startColor = splashColor;
            }
        }

        public void SetSprite(Sprite sprite)
        {
            spriteRenderer.sprite = sprite;
        }
       
        public void UpdateProjectile()
        {
            // Each call moves speed times the fixed timestep: direction (0,1,0), speed 10 and a
            // 0.02 timestep move it 0.2 up.
            transform.position += direction * speed * Time.fixedDeltaTime;
            
            if (transform.position.y > maxY)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Every hit returns the projectile to the pool and plays the splash sound, but only
        /// non-power-up items get the hit effect. That effect's particles take the splash colour
        /// only when the generator has colours defined.
        /// </summary>
        public void OnHit(ConveyorBeltItem conveyorBeltItem)
        {
            Destroy();
            
            JuicyManager<AudioManager>.Instance.AudioObjects.ToySplash.Play();

            bool isPowerUp = conveyorBeltItem.ConveyorBeltItemType == ConveyorBeltItemType.RainbowBomb ||
                             conveyorBeltItem.ConveyorBeltItemType == ConveyorBeltItemType.RainbowWeapon ||
                             conveyorBeltItem.ConveyorBeltItemType == ConveyorBeltItemType.Slowdown;

            if (isPowerUp)
            {
                return;
            }
            
            BasicVisualEffect vfx = projectileHitVFX.Play(transform.position) as BasicVisualEffect;

            ParticleSystem[] particleSystems = vfx.GetParticleSystems();

            if (projectileGenerator.SplashColorsDefined())
            {
                for (int i = 0; i < particleSystems.Length; i++)
                {
                    var main = particleSystems[i].main;
                    
                    main.startColor = splashColor;
                }
            }
        }
    }
}
