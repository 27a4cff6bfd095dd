using UnityEngine;

namespace NordeTix.Logic
{
    /// <summary>
    /// Holds the logic controller of the game's current state.
    /// </summary>
    public class GameStateManager : JuicyManager<GameStateManager>
    {
        [SerializeField]
        private MonoBehaviour currentLogicController;

        public T GetCurrentLogicController<T>() where T : MonoBehaviour
        {
            return currentLogicController as T;
        }
    }
}
