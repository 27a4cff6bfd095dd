using System.Collections.Generic;
using NordeTix.Logic;
using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// One lane: it moves its items down towards its end. The level drives it and gives it its id.
    /// </summary>
    public class ConveyorBeltController : MonoBehaviour
    {
        [SerializeField]
        private float movementSpeed;

        [SerializeField]
        private float laneEndPositionY;

        [SerializeField]
        private float minItemDistance;

        private int laneId;

        private LevelController levelController;

        private List<ConveyorBeltItem> conveyorBeltItems = new List<ConveyorBeltItem>();

        public int LaneId
        {
            get { return laneId; }
        }

        public float MovementSpeed
        {
            get { return movementSpeed; }
        }

        public List<ConveyorBeltItem> ConveyorBeltItems
        {
            get { return conveyorBeltItems; }
        }

        public void Init(LevelController levelController, int laneId)
        {
            this.levelController = levelController;
            this.laneId = laneId;
        }

        public LevelController GetLevelController()
        {
            return levelController;
        }

        public void AddItem(ConveyorBeltItem conveyorBeltItem)
        {
            conveyorBeltItems.Add(conveyorBeltItem);
            conveyorBeltItem.ConveyorBeltController = this;
        }

        public void RemoveItem(ConveyorBeltItem conveyorBeltItem)
        {
            conveyorBeltItems.Remove(conveyorBeltItem);
        }

        public void OnFixedUpdate()
        {
            // Items leave or change lane inside OnUpdate, so a copy is walked and items that are no
            // longer on this lane are skipped.
            foreach (ConveyorBeltItem conveyorBeltItem in conveyorBeltItems.ToArray())
            {
                if (conveyorBeltItems.Contains(conveyorBeltItem))
                {
                    conveyorBeltItem.OnUpdate(movementSpeed, laneEndPositionY);
                }
            }
        }

        /// <summary>
        /// True when another item of this lane is closer than minItemDistance to positionY.
        /// </summary>
        public bool WouldCollideWithItemOnLane(ConveyorBeltItem conveyorBeltItem, float positionY)
        {
            foreach (ConveyorBeltItem other in conveyorBeltItems)
            {
                if (other != conveyorBeltItem && Mathf.Abs(other.transform.position.y - positionY) < minItemDistance)
                {
                    return true;
                }
            }

            return false;
        }

        public void SpawnTankProjectile(Vector3 position)
        {
            levelController.PutItemOnLane(laneId, ConveyorBeltItemType.TankProjectile, position.y);
        }
    }
}
