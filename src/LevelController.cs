/*
 * Lanes and item pools meet here. Awake gives each lane its list index as its id and builds one
 * pool for each prefab's type. PutItemOnLane pulls an item, places it, adds it to a lane and only
 * then calls OnSpawn, and DespawnConveyorBeltItem undoes those steps in reverse. FixedUpdate steps
 * the lanes in list order, then the projectile generator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NordeTix.Logic
{
    /// <summary>
    /// Owns the lanes and the item pools, puts items on lanes and drives the lanes and the
    /// projectiles each fixed step.
    /// </summary>
    public class LevelController : MonoBehaviour
    {
        [SerializeField]
        private LevelData levelData;

        [SerializeField]
        private List<ConveyorBeltController> conveyorBeltControllers;

        [SerializeField]
        private float laneWidth = 1;

        [SerializeField]
        private List<ConveyorBeltItem> conveyorBeltItemPrefabs;

        [SerializeField]
        private int itemPoolSize = 5;

        [SerializeField]
        private ProjectileGenerator projectileGenerator;

        /// <summary>
        /// A type with no prefab has no key here, so PutItemOnLane with that type throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        private Dictionary<ConveyorBeltItemType, UnityObjectPool<ConveyorBeltItem>> conveyorBeltItemPools = new Dictionary<ConveyorBeltItemType, UnityObjectPool<ConveyorBeltItem>>();

        public LevelData LevelData
        {
            get { return levelData; }
        }

        private void Awake()
        {
            // A lane's id is its index here, which is how the toys index their neighbours.
            for (int i = 0; i < conveyorBeltControllers.Count; i++)
            {
                conveyorBeltControllers[i].Init(this, i);
            }

            for (int i = 0; i < conveyorBeltItemPrefabs.Count; i++)
            {
                // If two prefabs share a type, only the later one's pool is kept, because the
                // indexer overwrites the earlier entry.
                conveyorBeltItemPools[conveyorBeltItemPrefabs[i].ConveyorBeltItemType] = new UnityObjectPool<ConveyorBeltItem>(transform, conveyorBeltItemPrefabs[i], itemPoolSize);
            }
        }

        private void FixedUpdate()
        {
            for (int i = 0; i < conveyorBeltControllers.Count; i++)
            {
                conveyorBeltControllers[i].OnFixedUpdate();
            }

            projectileGenerator.OnFixedUpdate();
        }

        public List<ConveyorBeltController> GetConveyorBeltControllers()
        {
            return conveyorBeltControllers;
        }

        public ConveyorBeltItem PutItemOnLane(int laneId, ConveyorBeltItemType conveyorBeltItemType, float positionY)
        {
            ConveyorBeltItem conveyorBeltItem = conveyorBeltItemPools[conveyorBeltItemType].Pull();
            // Only y comes from the caller; x and z are the lane's world position, so a lane at x
            // -1.5 with positionY 4 puts the item at (-1.5, 4, z).
            Vector3 lanePosition = conveyorBeltControllers[laneId].transform.position;

            conveyorBeltItem.transform.position = new Vector3(lanePosition.x, positionY, lanePosition.z);
            conveyorBeltControllers[laneId].AddItem(conveyorBeltItem);
            // OnSpawn runs after AddItem, so an overriding OnSpawn already sees its lane.
            conveyorBeltItem.OnSpawn();

            return conveyorBeltItem;
        }

        public void DespawnConveyorBeltItem(ConveyorBeltItem conveyorBeltItem)
        {
            // Once it is off the list, the lane's OnFixedUpdate skips the item. Then comes
            // OnDespawn, and the pool comes last.
            conveyorBeltItem.ConveyorBeltController.RemoveItem(conveyorBeltItem);
            conveyorBeltItem.OnDespawn();
            conveyorBeltItemPools[conveyorBeltItem.ConveyorBeltItemType].Put(conveyorBeltItem);
        }

        public void AttachConveyorBeltItemToAnotherLane(ConveyorBeltItem conveyorBeltItem, int laneId)
        {
            // Only lane membership changes; the position is left to the caller, and AddItem points
            // the item at its new lane.
            conveyorBeltItem.ConveyorBeltController.RemoveItem(conveyorBeltItem);
            conveyorBeltControllers[laneId].AddItem(conveyorBeltItem);
        }

        /// <summary>
        /// False for a lane id outside the lanes, so callers may pass a neighbour's id unchecked.
        /// </summary>
        public bool CanDeployConveyorBeltItemOnLane(ConveyorBeltItemType conveyorBeltItemType, int laneId, float positionY)
        {
            if (laneId < 0 || laneId >= conveyorBeltControllers.Count)
            {
                return false;
            }

            // A null item makes every item on the lane count, so any item within minItemDistance
            // of positionY blocks deploying.
            return !conveyorBeltControllers[laneId].WouldCollideWithItemOnLane(null, positionY);
        }

        /// <summary>
        /// The lane whose centre is within half a lane width of x, or null.
        /// </summary>
        public ConveyorBeltController GetConveyorBeltControllerFromPositionX(float x)
        {
            for (int i = 0; i < conveyorBeltControllers.Count; i++)
            {
                // With laneWidth 1, x 0.2 is 0.3 from a lane at 0.5 and matches. A point exactly
                // halfway between two lanes goes to the earlier one in the list, since the loop
                // stops at its first match.
                if (Mathf.Abs(conveyorBeltControllers[i].transform.position.x - x) <= laneWidth * 0.5f)
                {
                    return conveyorBeltControllers[i];
                }
            }

            return null;
        }
    }
}
