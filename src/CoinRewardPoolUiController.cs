/*
 * Reward coins come from a pool that Awake builds from coinPrefab with poolSize copies.
 * PlayCoinRewardAnimation pulls a coin, sets its sprite and position and records when it hides.
 * Update returns a coin to the pool once Time.time reaches that hide time.
 */
using System.Collections.Generic;
using NordeTix.Utils;
using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// Shows pooled reward coins for a while where toys are coloured.
    /// </summary>
    public class CoinRewardPoolUiController : MonoSingleton<CoinRewardPoolUiController>
    {
        [SerializeField]
        private SpriteRenderer coinPrefab;

        [SerializeField]
        private int poolSize = 5;

        [SerializeField]
        private float coinShowTime = 1;

        private UnityObjectPool<SpriteRenderer> coinPool;

        private Dictionary<SpriteRenderer, float> coinHideTimes = new Dictionary<SpriteRenderer, float>();

        private void Awake()
        {
            coinPool = new UnityObjectPool<SpriteRenderer>(transform, coinPrefab, poolSize);
        }

        public void PlayCoinRewardAnimation(Vector3 position, Sprite sprite)
        {
            SpriteRenderer coin = coinPool.Pull();
            coin.sprite = sprite;
            coin.transform.position = position;
            // The indexer overwrites rather than adds, so a reused coin keeps one entry. With
            // coinShowTime 1, a coin shown at 2.0 s goes back on the first Update at or after 3.0
            // s.
            coinHideTimes[coin] = Time.time + coinShowTime;
        }

        private void Update()
        {
            List<SpriteRenderer> coins = coinPool.GetActiveObjects();

            // Walked from the end, as Put removes from this list.
            for (int i = coins.Count - 1; i >= 0; i--)
            {
                if (Time.time >= coinHideTimes[coins[i]])
                {
                    coinPool.Put(coins[i]);
                }
            }
        }
    }
}
