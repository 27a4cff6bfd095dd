/*
 * Runs a toy that spawns hidden with its collider off, then flips between revealed and hidden on a
 * countdown while it is alive. OnSpawn resets both animator triggers and marks the toy hidden
 * without animation. OnUpdate lowers the countdown by the fixed timestep; once it reaches zero,
 * SetVisibility flips the state, plays the Open or Close trigger and adds one cooldown. Only the
 * reveal turns the collider on.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace NordeTix
{
    public class HidingToyController : ToyController
    {
        /// <summary>
        /// Odin's MinValue keeps this at least 1 in the inspector, so each flip is followed by at
        /// least one second before the next.
        /// </summary>
        [Header("HidingToyController")]
        [SerializeField]
        [MinValue(1)]
        private float revealAnimationCooldown;
        
        [SerializeField]
        protected Renderer hiddenToyRendererBox;
        
        [SerializeField]
        protected Renderer revealedToyRendererBox;

        private bool isHidden = true;

        private float timeToSwitch = float.MaxValue;
        
        public override void OnSpawn()
        {
            base.OnSpawn();
            
            animator.ResetTrigger("Open");
            animator.ResetTrigger("Close");
            
            DisableCollider();
            
            SetVisibility(true, true);

            timeToSwitch = revealAnimationCooldown;
        }
        
        public override void OnUpdate(float movementSpeed, float laneEndPositionY)
        {
            base.OnUpdate(movementSpeed, laneEndPositionY);
            if (!IsAlive)
            {
                return;
            }

            if (timeToSwitch <= 0)
            {
                SetVisibility(!isHidden);
            }

            timeToSwitch -= Time.fixedDeltaTime;
            
        }

        public void EnableCollider()
        {
            itemCollider2D.enabled = true;
        }

        public void DisableCollider()
        {
            itemCollider2D.enabled = false;
        }
        
        protected override void OnDestroyed(DamageSourceType damageSourceType)
        {
            base.OnDestroyed(damageSourceType);
            SetVisibility(false, true);
        }
        
        private void SetVisibility(bool hide, bool skipAnimation = false)
        {
            if (!hide && !skipAnimation)
            {
                animator.SetTrigger("Open");
                EnableCollider();

                // Adding instead of assigning keeps leftover time: with cooldown 2 and the
                // countdown at -0.02, the next flip is due at 1.98.
                timeToSwitch += revealAnimationCooldown;
            }
            
            if (hide && !skipAnimation)
            {
                animator.SetTrigger("Close");

                timeToSwitch += revealAnimationCooldown;
            }
            
            isHidden = hide;

        }
    }
}
