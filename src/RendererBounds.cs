using UnityEngine;

namespace NordeTix.Utils
{
    /// <summary>
    /// The joint bounds of a set of renderers, taken when Refresh is called.
    /// </summary>
    public class RendererBounds : MonoBehaviour
    {
        [SerializeField]
        private Renderer[] renderers;

        private Bounds bounds;

        public Bounds Bounds
        {
            get { return bounds; }
        }

        public void Refresh()
        {
            bounds = renderers[0].bounds;

            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
        }
    }
}
