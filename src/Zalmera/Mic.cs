/*
 * Press and hold to record from the default microphone. Pressing starts recording and fills the
 * progress bar over recordingTime. The recording ends either when the timer runs out or when the
 * press is released, and either way the bar hides and the clip plays back. isOn blocks a second
 * start while a recording is active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Zalmera
{
    public class Mic : MonoBehaviour
    {
        public Image progress;
        public AudioSource RecordedVoice;
        public float recordingTime = 3;
        private PickController pc;
        private bool isOn;

        private void Start()
        {
            pc = GetComponent<PickController>();
            pc.OnMouseDown += HandleMouseDown;
            pc.OnMouseUp += HandleMouseUp;
        }

        private void HandleMouseDown()
        {
            if (isOn)
            {
                return;
            }

            isOn = true;
            // Ends any earlier Recording coroutine before a new one starts.
            StopAllCoroutines();
            HandleProgessVisibility(true);

            StartCoroutine(Recording());
        }

        private void HandleMouseUp()
        {
            // Releasing early stops the timer, ends the recording and plays back whatever was
            // captured so far. After a recording that ran to its end, releasing does nothing.
            if (!isOn)
            {
                return;
            }
            StopAllCoroutines();
            isOn = false;
            Microphone.End(null);
            HandleProgessVisibility(false);
            PlayMic();
        }

        void PlayMic()
        {
            RecordedVoice.Play();
        }

        void Off()
        {
            isOn = false;
            Microphone.End(null);
        }

        IEnumerator Recording()
        {
            // Records from the default device (null), with no looping, into a 3 s clip at 44100
            // Hz; the loop below runs for recordingTime.
            RecordedVoice.clip = Microphone.Start(null, false, 3, 44100);
            float endTime = Time.time + recordingTime;
            while (endTime > Time.time)
            {
                // Each frame adds deltaTime / recordingTime. With recordingTime 3 at 60 fps, that
                // is about 0.0056 per frame, reaching about 1 as the time runs out.
                progress.fillAmount += 1f / recordingTime * Time.deltaTime;
                yield return null;
            }

            Microphone.End(null);
            isOn = false;
            HandleProgessVisibility(false);
            PlayMic();
        }

        private void HandleProgessVisibility(bool visible)
        {
            // The fill resets to 0 on both show and hide, and the bar is toggled through its
            // parent object.
            progress.fillAmount = 0;
            progress.transform.parent.gameObject.SetActive(visible);
        }
    }
}
