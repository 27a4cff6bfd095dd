using NordeTix.Logic;
using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// Flies from a destroyed splitter to a lane and lands an item there.
    /// </summary>
    public class SpawnerProjectile : MonoBehaviour
    {
        [SerializeField]
        private float animationSpeed = 1;

        private SplitterToyController splitterToyController;

        private Vector3 startPosition;

        private Vector3 endPosition;

        private ConveyorBeltItemType conveyorBeltItemType;

        private int skinLevelIndex;

        private float progress;

        public SplitterToyController SplitterToyController
        {
            get { return splitterToyController; }
            set { splitterToyController = value; }
        }

        /// <summary>
        /// Flight progress per second: the flight takes 1 / AnimationSpeed seconds.
        /// </summary>
        public float AnimationSpeed
        {
            get { return animationSpeed; }
        }

        public void Spawn(Vector3 startPosition, Vector3 endPosition, ConveyorBeltItemType conveyorBeltItemType, int skinLevelIndex)
        {
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            this.conveyorBeltItemType = conveyorBeltItemType;
            this.skinLevelIndex = skinLevelIndex;
            progress = 0;

            transform.position = startPosition;
        }

        /// <summary>
        /// Runs in fixed steps, as the belt does, so the landing Y that the splitter worked out
        /// matches the belt's travel.
        /// </summary>
        private void FixedUpdate()
        {
            progress += animationSpeed * Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, endPosition, progress);

            if (progress < 1)
            {
                return;
            }

            LevelController levelController = JuicyManager<PlayerManager>.Instance.CharacterController.LevelController;
            int laneId = levelController.GetConveyorBeltControllerFromPositionX(endPosition.x).LaneId;
            levelController.PutItemOnLane(laneId, conveyorBeltItemType, endPosition.y).SetSkinVariation(skinLevelIndex);

            splitterToyController.ReturnSpawnerToPool(this);
        }
    }
}
