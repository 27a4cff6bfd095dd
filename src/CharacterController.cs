using NordeTix.Logic;
using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// The player's character, and the level it plays.
    /// </summary>
    public class CharacterController : MonoBehaviour
    {
        [SerializeField]
        private LevelController levelController;

        public LevelController LevelController
        {
            get { return levelController; }
        }
    }
}
