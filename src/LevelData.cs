using UnityEngine;

namespace NordeTix.Logic
{
    /// <summary>
    /// The level's data, as set in the scene.
    /// </summary>
    [System.Serializable]
    public class LevelData
    {
        [SerializeField]
        private int currentBucketId;

        public int GetCurrentBucketId()
        {
            return currentBucketId;
        }
    }
}
