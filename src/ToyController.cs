/*
 * Base behaviour for damageable toys on the belt. OnSpawn restores hit points and clears the
 * colouring. OnHit subtracts damage and plays the hit or death animation; on death it pays a coin,
 * marks the toy dead and calls OnDestroyed, which subclasses extend. The fraction of hit points
 * lost drives colorProgress, and Update turns it each frame into a world height written to _Edge
 * on every variation renderer's material.
 */
using System.Collections.Generic;
using NordeTix.Logic;
using NordeTix.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace NordeTix
{
    public class ToyController : ConveyorBeltItem
    {
        [Header("ToyController")]
        [SerializeField]
        private RendererBounds rendererBounds;

        [SerializeField]
        protected Animator animator;
        
        [SerializeField]
        protected float hp;
        
        public float Hp
        {
            get { return hp; }
        }
        
        [SerializeField]
        protected int scoreReward;
        
        public int ScoreReward
        {
            get { return scoreReward; }
        }
        
        [SerializeField]
        protected int coinsReward;
        
        public int CoinsReward
        {
            get { return coinsReward; }
        }
        
        [SerializeField]
        protected Sprite coinRewardSprite;
        
        protected float currentHp;
        
        public float CurrentHp
        {
            get { return currentHp; }
        }
        
        [Header("Toy Variations")]
        [SerializeField]
        private ToyVariation toyVariations;

        [System.Serializable]
        private class ToyVariationItem
        {
            [SerializeField]
            public SpriteRenderer spriteRenderer;
            
            [SerializeField]
            public List<Sprite> sprites;
        }
                            
        /// <summary>
        /// toyColorVariations is indexed by the same level as each item's sprites list, so it needs
        /// an entry for every such level whose material has _ColorTex.
        /// </summary>
        [System.Serializable]
        private class ToyVariation
        {
            [SerializeField]
            public List<Texture2D> toyColorVariations;

            [SerializeField]
            public List<ToyVariationItem> toyWhiteVariations;
        }

        /// <summary>
        /// Fraction of hit points lost; reset on spawn and recomputed on each hit.
        /// </summary>
        private float colorProgress = 0;
        /// <summary>
        /// Property ids are looked up once and shared by all toys.
        /// </summary>
        private static int edgeID  = Shader.PropertyToID("_Edge");
        
        protected static int progressID = Shader.PropertyToID("_Progress");

        private int currentSkinLevelIndex = -1;

        public int CurrentSkinLevelIndex
        {
            get => currentSkinLevelIndex;
        }

        /// <summary>
        /// Each renderer takes the sprite at index level. CurrentSkinLevelIndex stays -1 until some
        /// sprite list is long enough; a level past every list leaves the sprites and the index
        /// unchanged.
        /// </summary>
        public override void SetSkinVariation(int level)
        {
            base.SetSkinVariation(level);

            for (int i = 0; i < toyVariations.toyWhiteVariations.Count; i++)
            {
                ToyVariationItem toyVariationItem = toyVariations.toyWhiteVariations[i];
                
                for (int s = 0; s < toyVariationItem.sprites.Count; s++)
                {
                    if (level == s)
                    {
                        toyVariationItem.spriteRenderer.sprite = toyVariationItem.sprites[s];
                        if (toyVariationItem.spriteRenderer.material.HasProperty("_ColorTex"))
                        {
                            toyVariationItem.spriteRenderer.material.SetTexture("_ColorTex", toyVariations.toyColorVariations[s]);
                        }

                        currentSkinLevelIndex = s;
                    }
                }
            }
        }

        /// <summary>
        /// Lets subclasses refresh the bounds used for the colour edge while the toy moves, as the
        /// lane changer does every update.
        /// </summary>
        public void RefreshRendererBounds()
        {
            rendererBounds.Refresh();
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            currentHp = hp;
            colorProgress = 0.0f;

            rendererBounds.Refresh();
        }

        public override void OnHit(float damage, DamageSourceType damageSourceType)
        {
            if (!isAlive)
            {
                return;
            }

            // Toys above y 6.5 take no damage.
            if (transform.position.y > 6.5f)
            {
                return;
            }
            
            currentHp -= damage;

            if (currentHp <= 0)
            {
                animator.SetTrigger("ToyColored");
                
                TriggerGoldCoin();
                
                SetIsAlive(false);
                OnDestroyed(damageSourceType);
            }
            else
            {
                animator.SetTrigger("ToyHit");
            }

            // Ceil rounds the remaining hit points up: hp 3 and currentHp 1.5 give 1 - 2/3 ≈ 0.33.
            // Past zero the value can exceed 1, e.g. currentHp -1.5 gives 1 + 1/3, which
            // Mathf.Lerp clamps to the top edge.
            colorProgress = 1f - Mathf.Ceil(currentHp) / hp;
        }

        protected override void OnEscape()
        {
            animator.SetTrigger("ToyFall");
            
            if (JuicyManager<GameLogicEventManager>.Instance.OnToyEscaped != null)
            {
                JuicyManager<GameLogicEventManager>.Instance.OnToyEscaped.Invoke(this);
                AnalyticsManager.Instance.LogLifeLost(JuicyManager<GameStateManager>.Instance.GetCurrentLogicController<MainLogicController>().GetLevelController().LevelData.GetCurrentBucketId().ToString());
            }
        }
        
        protected override void OnDestroyed(DamageSourceType damageSourceType)
        {
            if (JuicyManager<GameLogicEventManager>.Instance.OnToyDestroyed != null)
            {
                JuicyManager<GameLogicEventManager>.Instance.OnToyDestroyed(this);
            }
        }

        protected void SetToyRenderersVisible(bool visible)
        {
            for (int i = 0; i < toyVariations.toyWhiteVariations.Count; i++)
            {
                toyVariations.toyWhiteVariations[i].spriteRenderer.enabled = visible;
            }
        }

        private void Update()
        {
            SetShaderColoringEdge();
        }
        
        /// <summary>
        /// With the bounds' transform at y 2 and extents.y 0.5, the range is 1.5 to 2.5, so
        /// progress 0.33 puts the edge near 1.83.
        /// </summary>
        private void SetShaderColoringEdge()
        {
            float toyMinY = rendererBounds.transform.position.y - rendererBounds.Bounds.extents.y;
            float toyMaxY = rendererBounds.transform.position.y + rendererBounds.Bounds.extents.y;
            float toyColorEdgeY = Mathf.Lerp(toyMinY, toyMaxY, colorProgress);

            for (int i = 0; i < toyVariations.toyWhiteVariations.Count; i++)
            {
                toyVariations.toyWhiteVariations[i].spriteRenderer.material.SetFloat(edgeID, toyColorEdgeY);
            }
        }

        private void TriggerGoldCoin()
        {
            // The coin animation starts 0.4 units above the toy.
            MonoSingleton<CoinRewardPoolUiController>.Instance.PlayCoinRewardAnimation(transform.position + Vector3.up * 0.4f, coinRewardSprite);
        }
    }
}
