/*
 * Makes worn binocular eyes blink in a loop. StartBlinking schedules closed eyes after a random
 * delay, the eyes stay closed for 1 s, and then they reopen and schedule the next blink.
 * StopBlinking cancels the loop and reopens the eyes. Random.Range with ints excludes the upper
 * bound, so each delay is 4 or 5 s.
 */
using UnityEngine;

namespace Zalmera
{
    public class BinocularBlinking : MonoBehaviour
    {
        public SpriteRenderer eyes;
        public Sprite closedEyes;
        public AudioClip sound1;

        private AudioController ac1;
        private Sprite opened;
        private int rndSeconds;

        private void Start()
        {
            opened = eyes.sprite;

            if (sound1)
            {
                // The blink sound is optional; without a clip ac1 stays null and the "?." call
                // skips playback.
                ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1.0f, false, transform, true);
            }
        }

        public void StartBlinking()
        {
            // Stopping first cancels any loop already running, so repeated starts never stack
            // timers and the eyes always begin open.
            StopBlinking();
            Invoke("enableClosedEyes", Random.Range(4, 6));
        }

        public void StopBlinking()
        {
            eyes.transform.localPosition = new Vector3(eyes.transform.localPosition.x, eyes.transform.localPosition.y, 0);
            eyes.sprite = opened;
            CancelInvoke();
        }

        private void enableClosedEyes()
        {
            // While closed, the eye sprite sits at local z -0.01; reopening puts it back at 0.
            eyes.transform.localPosition = new Vector3(eyes.transform.localPosition.x, eyes.transform.localPosition.y, -0.01f);
            eyes.sprite = closedEyes;
            ac1?.Play();
            Invoke("enableOpenedEyes", 1.0f);
        }

        private void enableOpenedEyes()
        {
            eyes.transform.localPosition = new Vector3(eyes.transform.localPosition.x, eyes.transform.localPosition.y, 0);
            eyes.sprite = opened;
            Invoke("enableClosedEyes", Random.Range(4, 6));
        }
    }
}
