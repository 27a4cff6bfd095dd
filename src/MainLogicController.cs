using UnityEngine;

namespace NordeTix.Logic
{
    /// <summary>
    /// The logic of the main game state, and its level.
    /// </summary>
    public class MainLogicController : MonoBehaviour
    {
        [SerializeField]
        private LevelController levelController;

        public LevelController GetLevelController()
        {
            return levelController;
        }
    }
}
