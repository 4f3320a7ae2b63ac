/*
 * Passes play and stop calls through to the AudioSource it holds.
 */
using UnityEngine;

namespace Zalmera
{
    // One sound object made by SoundManager.Init.
    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// Must be set before Play or Stop is called.
        /// </summary>
        public AudioSource Audio;

        public void Play()
        {
            Audio.Play();
        }

        public void Stop()
        {
            Audio.Stop();
        }
    }
}
