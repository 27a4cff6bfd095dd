/*
 * Scene manager that holds the AudioObjects instance, and gives it out read-only through its
 * property.
 */
using NordeTix.Logic;
using UnityEngine;

namespace NordeTix.Audio
{
    public class AudioManager : JuicyManager<AudioManager>
    {
        [SerializeField]
        private AudioObjects audioObjects;

        public AudioObjects AudioObjects
        {
            get { return audioObjects; }
        }
    }
}
