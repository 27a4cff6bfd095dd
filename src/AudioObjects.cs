/*
 * Serializable holder of two AudioSource fields that the scene fills by name, dynoSpit and
 * toySplash, and that other code reads through the matching read-only properties.
 */
using UnityEngine;

namespace NordeTix.Audio
{
    /// <summary>
    /// The scene's sound sources.
    /// </summary>
    [System.Serializable]
    public class AudioObjects
    {
        [SerializeField]
        private AudioSource dynoSpit;

        [SerializeField]
        private AudioSource toySplash;

        public AudioSource DynoSpit
        {
            get { return dynoSpit; }
        }

        public AudioSource ToySplash
        {
            get { return toySplash; }
        }
    }
}
