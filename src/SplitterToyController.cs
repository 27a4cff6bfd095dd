/*
 * Runs a toy that, when destroyed by anything other than the rainbow bomb power-up, launches a
 * spawner projectile carrying the SplitterSmallToy item type. OnDestroyed picks a landing lane at
 * random among the neighbours that accept that item, falling back to the toy's own lane. The
 * spawner comes from a pool owned by this toy and goes back through ReturnSpawnerToPool, which
 * OnDespawn also calls for one still in flight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NordeTix
{
    public class SplitterToyController : ToyController
    {
        [Header("SplitterToyController")]
        [SerializeField]
        private SpawnerProjectile spawnerProjectilePrefab;
        
        private UnityObjectPool<SpawnerProjectile> spawnerPool;
        
        private SpawnerProjectile spawnerProjectile;

        private void Awake()
        {
            spawnerPool = new UnityObjectPool<SpawnerProjectile>(null, spawnerProjectilePrefab, 5);
        }

        public void ReturnSpawnerToPool(SpawnerProjectile spawnerProjectile)
        {
            spawnerPool.Put(spawnerProjectile);
            // Clearing the reference keeps OnDespawn from returning the same spawner twice.
            this.spawnerProjectile = null;
        }

        public override void OnUpdate(float movementSpeed, float laneEndPositionY)
        {
            base.OnUpdate(movementSpeed, laneEndPositionY);
        }

        protected override void OnDestroyed(DamageSourceType damageSourceType)
        {
            base.OnDestroyed(damageSourceType);
            
            if (damageSourceType == DamageSourceType.RainbowBombPowerUp)
            {
                return;
            }
            
            // Lanes LaneId - 1 and LaneId + 1 are checked at the toy's height; the lane array is
            // indexed only for the lanes that pass.
            bool canDeployTopLane = ConveyorBeltController.GetLevelController().CanDeployConveyorBeltItemOnLane(ConveyorBeltItemType.SplitterSmallToy, ConveyorBeltController.LaneId - 1, transform.position.y);
            bool canDeployBottomLane = ConveyorBeltController.GetLevelController().CanDeployConveyorBeltItemOnLane(ConveyorBeltItemType.SplitterSmallToy, ConveyorBeltController.LaneId + 1, transform.position.y);

            List<float> lanesForSplitter = new List<float>();
            
            if (canDeployTopLane)
            {
                lanesForSplitter.Add(ConveyorBeltController.GetLevelController().GetConveyorBeltControllers()[ConveyorBeltController.LaneId - 1].transform.position.x);
            }
            if (canDeployBottomLane)
            {
                lanesForSplitter.Add(ConveyorBeltController.GetLevelController().GetConveyorBeltControllers()[ConveyorBeltController.LaneId + 1].transform.position.x);
            }

            // Neither neighbour accepts the small toy, so the spawner lands on the toy's own lane.
            if (!(canDeployBottomLane || canDeployTopLane))
            {
                lanesForSplitter.Add(ConveyorBeltController.GetLevelController().GetConveyorBeltControllers()[ConveyorBeltController.LaneId].transform.position.x);
            }

            spawnerProjectile = spawnerPool.Pull();
            spawnerProjectile.SplitterToyController = this;
            // Landing y lies below the toy by MovementSpeed divided by AnimationSpeed: y 3, speed
            // 2 and AnimationSpeed 0.5 give 3 - 2 * 2 = -1.
            float endPosY = transform.position.y - conveyorBeltController.MovementSpeed * (1f / spawnerProjectile.AnimationSpeed);
            
            // The integer Random.Range excludes its upper bound, so any entry of the list can be
            // picked.
            spawnerProjectile.Spawn(transform.position, new Vector3(lanesForSplitter[Random.Range(0, lanesForSplitter.Count)], endPosY, transform.position.z), ConveyorBeltItemType.SplitterSmallToy, CurrentSkinLevelIndex);
        }
        
        public override void OnDespawn()
        {
            base.OnDespawn();
            
            // A spawner still in flight on despawn goes back to the pool.
            if (spawnerProjectile != null)
            {
                ReturnSpawnerToPool(spawnerProjectile);
            }
        }
    }
}
