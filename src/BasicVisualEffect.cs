using UnityEngine;

namespace NordeTix
{
    /// <summary>
    /// An effect made of particle systems; it goes back to its pool once they have all stopped.
    /// </summary>
    public class BasicVisualEffect : VisualEffect
    {
        [SerializeField]
        private ParticleSystem[] particleSystems;

        public ParticleSystem[] GetParticleSystems()
        {
            return particleSystems;
        }

        protected override void OnPlay()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                particleSystems[i].Play();
            }
        }

        private void Update()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                if (particleSystems[i].isPlaying)
                {
                    return;
                }
            }

            ReturnToPool();
        }
    }
}
