/*
 * Scrolls the projectile's overlay texture vertically by writing tiling and a moving y offset into
 * _OverlayMainTex_ST each frame.
 */
using UnityEngine;

namespace NordeTix
{
    public class ProjectileRefractionController: MonoBehaviour
    {
        [SerializeField]
        private Renderer projectileRenderer;

        [SerializeField]
        private Vector2 tiling;
        
        [SerializeField]
        private float offsetSpeed;
        
        private Vector2 offset;

        private int tilingOffsetID = -1;

        private void Awake()
        {
            tilingOffsetID = Shader.PropertyToID("_OverlayMainTex_ST");
            offset = Vector2.zero;
        }

        private void Update()
        {
            // The product is taken modulo 1 before it is added, and y resets to 0 once it passes
            // 1: at speed 0.5 and 60 frames a second it grows about 0.008 per frame.
            offset.y += offsetSpeed * Time.deltaTime % 1;

            if (offset.y > 1)
            {
                offset.y = 0;
            }

            projectileRenderer.material.SetVector(tilingOffsetID, new Vector4(tiling.x, tiling.y, offset.x, offset.y));
        }
    }
}
