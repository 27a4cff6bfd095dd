/*
 * Manager that holds the player's CharacterController, through which SpawnerProjectile reaches the
 * level.
 */
using UnityEngine;

namespace NordeTix.Logic
{
    public class PlayerManager : JuicyManager<PlayerManager>
    {
        [SerializeField]
        private CharacterController characterController;

        public CharacterController CharacterController
        {
            get { return characterController; }
        }
    }
}
