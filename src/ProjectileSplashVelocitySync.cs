/*
 * Makes splash particles ride the conveyor belt under them. Each frame, the particles of every
 * playing system are read into one shared buffer. The level controller finds the lane under each
 * particle's world x, and the particle's velocity is set straight down at that lane's movement
 * speed. The particles are then written back.
 */
using NordeTix.Logic;
using UnityEngine;

namespace NordeTix
{
    public class ProjectileSplashVelocitySync: MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem[] ps;
     
        private LevelController levelController;
        
        private ParticleSystem.Particle[] particles;

        private void Update()
        {
            // The buffer is sized to the sum of all systems' maxParticles, so it fits any single
            // system's particles; it only ever grows.
            AllocateIfNeeded();

            if (levelController == null)
            {
                // Looked up lazily; until the player's level controller exists, the frame is
                // skipped.
                levelController = JuicyManager<PlayerManager>.Instance.CharacterController.LevelController;

                if (levelController == null)
                {
                    return;
                }
            }
            
            for (int s = 0; s < ps.Length; s++)
            {
                if (ps[s].isPlaying)
                {
                    int count = ps[s].GetParticles(particles);
                
                    for (int i = 0; i < count; i++)
                    {
                        Vector3 worldPosition = (ps[s].main.simulationSpace == ParticleSystemSimulationSpace.Local) ? ps[s].transform.TransformPoint(particles[i].position) : particles[i].position;
                    
                        ConveyorBeltController conveyorBeltController = levelController.GetConveyorBeltControllerFromPositionX(worldPosition.x);

                        if (conveyorBeltController != null)
                        {
                            // Particles over no lane keep their own velocity.
                            particles[i].velocity = new Vector3(0, -conveyorBeltController.MovementSpeed, 0);
                        }
                    }
                
                    ps[s].SetParticles(particles, count);    
                }
            }
        }

        private void AllocateIfNeeded()
        {
            int maxParticles = 0;
            
            for (int i = 0; i < ps.Length; i++)
            {
                maxParticles += ps[i].main.maxParticles;
            }
            
            if (particles == null || particles.Length < maxParticles) 
            {
                particles = new ParticleSystem.Particle[maxParticles];
            }
        }
    }
}
