/*
 * Drives a toy that now and then hops sideways onto a neighbouring belt lane. When the countdown
 * expires, TryToSwitchLane checks both neighbours for a collision at the toy's height, and
 * JumpToLane puts a placeholder item on the chosen lane. During the jump, OnUpdate skips the base
 * belt movement and steers the toy along a curve toward the placeholder, which keeps moving with
 * its own lane. When the jump ends, the placeholder is destroyed and the toy is attached to the
 * target lane. LateUpdate scales the toy and its shadow from the same jump fraction.
 */
using UnityEngine;

namespace NordeTix
{
    public class LaneChangerToyController : ToyController
    {
        [Header("LaneChangerToyController")]
        [SerializeField]
        private GameObject toyGo;
        
        [SerializeField]
        private SpriteRenderer shadowSpriteRenderer;
        
        [SerializeField]
        private float laneSwitchCooldown;
        
        [SerializeField]
        private float laneSwitchAnimationLength;
        
        [SerializeField]
        private float jumpHeight;
        
        [SerializeField]
        private AnimationCurve laneSwitchMovementXac;

        [SerializeField]
        private AnimationCurve laneSwitchMovementYac;
        
        [SerializeField]
        private AnimationCurve jumpScaleXac;
        
        [SerializeField]
        private AnimationCurve jumpScaleYac;
        
        [SerializeField]
        private AnimationCurve shadowOffsetYac;
        
        [SerializeField]
        private AnimationCurve shadowScaleAc;
        
        /// <summary>
        /// Starts at float.MaxValue so no switch happens before OnSpawn arms it with
        /// laneSwitchCooldown.
        /// </summary>
        private float timeToSwitch = float.MaxValue;

        
        private int laneSwitchTargetLaneId = -1;
        
        private bool isAnimatingJump = false;
        
        private Vector3 startPosition = Vector3.zero;
        
        /// <summary>
        /// Placeholder that holds the landing spot on the target lane. Every jump frame re-reads
        /// its position as the moving destination, and it is null outside a jump.
        /// </summary>
        private ConveyorBeltItem dummyItem;
        
        private float laneSwitchAnimationTimer = 0;

        private float shadowDefaultPositionY;
        
        private Vector3 shadowDefaultScale;

        /// <summary>
        /// Records the shadow's authored local y and scale, so OnSpawn can restore them and the
        /// jump curves can work relative to them.
        /// </summary>
        private void Awake()
        {
            shadowDefaultPositionY = shadowSpriteRenderer.transform.localPosition.y;
            shadowDefaultScale = shadowSpriteRenderer.transform.localScale;
        }

        public override void OnSpawn()
        {
            base.OnSpawn();

            timeToSwitch = laneSwitchCooldown;

            toyGo.transform.localScale = Vector3.one;

            isAnimatingJump = false;

            // Undoes anything a previous use left on the shadow: opacity back to 1, then its
            // authored scale and height.
            Color shadowColor = shadowSpriteRenderer.color;
            shadowColor.a = 1;
            shadowSpriteRenderer.color = shadowColor;

            shadowSpriteRenderer.transform.localScale = shadowDefaultScale;
            Vector3 tmpLocalPosition = shadowSpriteRenderer.transform.localPosition;
            tmpLocalPosition.y = shadowDefaultPositionY;
            shadowSpriteRenderer.transform.localPosition = tmpLocalPosition;
        }

        public override void OnUpdate(float movementSpeed, float laneEndPositionY)
        {
            // A toy that is no longer alive finishes its jump, then only rides the belt.
            if (!IsAlive && !isAnimatingJump)
            {
                base.OnUpdate(movementSpeed, laneEndPositionY);
                return;
            }

            RefreshRendererBounds();
            
            if (isAnimatingJump)
            {
                laneSwitchAnimationTimer += Time.deltaTime;
                
                // Clamping the timer to the length makes the last jump frame evaluate every curve
                // at exactly 1.
                if (laneSwitchAnimationTimer >= laneSwitchAnimationLength)
                {
                    laneSwitchAnimationTimer = laneSwitchAnimationLength;
                    isAnimatingJump = false;
                }
                
                float fraction01 = laneSwitchAnimationTimer / laneSwitchAnimationLength;
                
                // The control point sits jumpHeight above the midpoint between the start height
                // and the placeholder's current height: start y 4, placeholder y 2 and jumpHeight
                // 1 give 4.
                float controlPointY = (startPosition.y + dummyItem.transform.position.y) * 0.5f + jumpHeight;
                
                // X uses LerpUnclamped, so curve values outside 0..1 overshoot or fall short of
                // the placeholder; z keeps the start depth.
                transform.position = new Vector3(Mathf.LerpUnclamped(startPosition.x, dummyItem.transform.position.x, laneSwitchMovementXac.Evaluate(fraction01)),
                                                 Interpolation.BezierQuadratic(
                                                     startPosition.y, 
                                                     controlPointY, 
                                                     dummyItem.transform.position.y, laneSwitchMovementYac.Evaluate(fraction01)),
                    startPosition.z);

                // Runs on the frame the jump finishes: the placeholder is destroyed and the toy is
                // handed to the stored target lane.
                if (!isAnimatingJump)
                {
                    dummyItem.Destroy();
                    dummyItem = null;
                    ConveyorBeltController.GetLevelController().AttachConveyorBeltItemToAnotherLane(this, laneSwitchTargetLaneId);
                }

                return;
            }
            
            if (timeToSwitch <= 0)
            {
                TryToSwitchLane();
            }

            timeToSwitch -= Time.deltaTime;
            
            base.OnUpdate(movementSpeed, laneEndPositionY);
        }

        /// <summary>
        /// LateUpdate runs after Unity evaluates animations for the frame, so these curve-driven
        /// scale and shadow values are the ones that show.
        /// </summary>
        private void LateUpdate()
        {
            if (isAnimatingJump)
            {
                float fraction01 = laneSwitchAnimationTimer / laneSwitchAnimationLength;

                toyGo.transform.localScale = new Vector3(jumpScaleXac.Evaluate(fraction01), jumpScaleYac.Evaluate(fraction01), 1f);
                
                var tmpShadowPosition = shadowSpriteRenderer.transform.localPosition;
                tmpShadowPosition.y = shadowDefaultPositionY + shadowOffsetYac.Evaluate(fraction01);
                shadowSpriteRenderer.transform.localPosition = tmpShadowPosition;
                shadowSpriteRenderer.transform.localScale = shadowDefaultScale * shadowScaleAc.Evaluate(fraction01);
            }
        }

        /// <summary>
        /// A neighbour counts as ready when its lane reports no collision for this toy at the
        /// current y. Lane ids below 0 or above 3 are never tested. If both are ready the side is a
        /// coin flip; if neither is, no jump starts.
        /// </summary>
        private void TryToSwitchLane()
        {
            int currentLaneId = conveyorBeltController.LaneId;

            bool lowerNeighbourLaneReady = false;
            bool higherNeighbourLaneReady = false;
            
            if (currentLaneId > 0)
            {
                lowerNeighbourLaneReady = !conveyorBeltController.GetLevelController().GetConveyorBeltControllers()[currentLaneId - 1]
                                             .WouldCollideWithItemOnLane(this, transform.position.y);
            }

            if (currentLaneId < 3)
            {
                higherNeighbourLaneReady = !conveyorBeltController.GetLevelController().GetConveyorBeltControllers()[currentLaneId + 1]
                    .WouldCollideWithItemOnLane(this, transform.position.y);
            }

            if (lowerNeighbourLaneReady && higherNeighbourLaneReady)
            {
                if (Random.Range(0f, 1f) < 0.5f)
                {
                    JumpToLane(currentLaneId - 1);
                }
                else
                {
                    JumpToLane(currentLaneId + 1);
                }
            }
            else if (lowerNeighbourLaneReady)
            {
                JumpToLane(currentLaneId - 1);
            }
            else if (higherNeighbourLaneReady)
            {
                JumpToLane(currentLaneId + 1);
            }
            
            // Added whether or not a jump started, so a blocked toy retries one cooldown later
            // instead of every frame.
            timeToSwitch += laneSwitchCooldown;
        }

        /// <summary>
        /// Stores the start point and target lane and resets the animation timer, then places the
        /// placeholder on the target lane at the toy's current y.
        /// </summary>
        private void JumpToLane(int laneId)
        {
            isAnimatingJump = true;
            laneSwitchTargetLaneId = laneId;
            laneSwitchAnimationTimer = 0;
            
            startPosition = transform.position;

            dummyItem = conveyorBeltController.GetLevelController().PutItemOnLane(laneId, ConveyorBeltItemType.Dummy, transform.position.y);
        }
    }
}
