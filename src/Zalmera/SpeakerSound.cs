/*
 * At start, asks SoundManager for a looping sound on this object, looked up by its own clip's
 * name; playSound and stopSound drive it, and without a clip they do nothing.
 */
using UnityEngine;

namespace Zalmera
{
    public class SpeakerSound : MonoBehaviour
    {
        public AudioClip sound;

        private AudioController ac;

        void Start()
        {
            if (sound)
                ac = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound.name, 1, true, transform, true);
        }

        public void playSound()
        {
            ac?.Play();
        }

        public void stopSound()
        {
            ac?.Stop();
        }
    }
}
