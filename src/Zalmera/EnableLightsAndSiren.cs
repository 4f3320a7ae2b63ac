/*
 * Start prepares a sound controller for the siren clip when one is set. GoOnMissionWithAlarm plays
 * it and starts a loop that flips every light's enabled flag each half second until its coroutines
 * are stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalmera
{
    public class EnableLightsAndSiren : MonoBehaviour
    {
        public List<SpriteRenderer> lights;
        public AudioClip siren;
        private AudioController ac1;

        void Start()
        {
            if (siren)
                ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, siren.name, 1, true, transform, true);
        }

        public void GoOnMissionWithAlarm()
        {
            if (ac1 != null)
                ac1.Play();
            // Stopping first keeps a second call from running two loops that would cancel each
            // other's flips.
            StopAllCoroutines();
            StartCoroutine(Flash());
        }

        IEnumerator Flash()
        {
            while (true)
            {
                foreach (SpriteRenderer sr in lights)
                {
                    sr.enabled = !sr.enabled;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
