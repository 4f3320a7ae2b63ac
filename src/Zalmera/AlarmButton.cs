/*
 * Toggles an alarm whenever any of the four rooms' PickControllers is pressed. Switching on swaps
 * the on and off object sets, picks random radar children and blinks them with the alarm sprites
 * every half second, starts the bell and garage speaker animations and sounds, opens the eyes of
 * sleeping characters and pulses a go-to-mission button. Switching off reverses each of these
 * steps, ending the blink loop and the pulse. Instance is set in Awake to the most recently
 * awakened button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalmera
{
    public class AlarmButton : MonoBehaviour
    {
        public List<GameObject> switchOn;
        public List<GameObject> switchOff;
        public List<SpriteRenderer> alarmBlink;
        public List<Animator> anims;
        public GameObject radarDots;
        public GameObject radarLines;
        public GameObject radarButtons;
        public PickController controlRoomPc;
        public PickController restRoomPc;
        public PickController hallwayPc;
		public PickController garagePc;
		public Animator garageSpeaker;
        public bool isOn;
        public Transform letGoToMssionButton;
        public static AlarmButton Instance;

        /// <summary>
        /// Child indices chosen at switch-on; both blink methods and switch-off use them, so they
        /// stay fixed while the alarm runs.
        /// </summary>
        private int rndRedDot;
        private int rndGreenLine;
        private int rndGreenButton;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            controlRoomPc.OnMouseDown += HandleMouseDown;
            restRoomPc.OnMouseDown += HandleMouseDown;
            hallwayPc.OnMouseDown += HandleMouseDown;
			garagePc.OnMouseDown += HandleMouseDown;
        }

        public void HandleMouseDown()
        {
            if (isOn)
            {
                isOn = !isOn;

                foreach (var light in switchOn)
                {
                    light.SetActive(false);
                }
                foreach (var light in switchOff)
                {
                    light.SetActive(true);
                }

                // Stops the blink loop first, then hides the chosen radar children, which the loop
                // may have left visible.
                CancelInvoke();
				radarDots.transform.GetChild (rndRedDot).gameObject.SetActive(false);
				radarLines.transform.GetChild (rndGreenLine).gameObject.SetActive(false);
				radarButtons.transform.GetChild (rndGreenButton).gameObject.SetActive(false);

                foreach (var item in alarmBlink)
                {
                    item.enabled = false;
                }

				
                foreach (var a in anims)
                {
                    a.Play("Default");
                    a.GetComponent<AlarmBellSound>().StopSound();
                }


				garageSpeaker.Play ("Default");
				garageSpeaker.GetComponent<SpeakerSound> ().stopSound ();
                garageSpeaker.transform.GetChild(0).localScale = Vector3.one;


                // Sleeping characters get closed eyes and no blinking again.
                foreach (var c in GameManager.Instance.allCharacters)
                {
                    if (c.CurrentStance == CharController.StanceTypes.SLEEPING)
                    {
                        c.GetComponentInChildren<EyeBlinking>().Disable();
                        c.GetComponentInChildren<EyeBlinking>().GetComponent<SpriteRenderer>().sprite = c.GetComponentInChildren<EyeBlinking>().ClosedEyes;
                    }
                }

                // Ends the pulsing coroutine chain and resets the button, which would otherwise
                // stay at its last enlarged scale.
                StopAllCoroutines();
                letGoToMssionButton.localScale = Vector3.one;
            }
            else
            {
                isOn = !isOn;

                foreach (var light in switchOn)
                {
                    light.SetActive(true);
                }
                foreach (var light in switchOff)
                {
                    light.SetActive(false);
                }

				// Random.Range with ints excludes the maximum, so radarDots needs at least 8
				// children, radarLines 7 and radarButtons 3.
				rndRedDot = Random.Range (0, 8);
				rndGreenLine = Random.Range (0, 7);
				rndGreenButton = Random.Range (0, 3);
                turnOnBlinking();

				
                foreach (var a in anims)
                {
                    a.Play("AlarmBell");
                    a.GetComponent<AlarmBellSound>().StartSound();
                }


				garageSpeaker.Play ("On");
                garageSpeaker.GetComponent<SpeakerSound>().playSound();

                foreach (var c in GameManager.Instance.allCharacters)
                {
                    if (c.CurrentStance == CharController.StanceTypes.SLEEPING)
                    {
                        // Sleeping characters show normal eyes and blink while the alarm sounds.
                        c.GetComponentInChildren<EyeBlinking>().GetComponent<SpriteRenderer>().sprite = c.GetComponent<Emotion>().NormalEyes;
                        c.GetComponentInChildren<EyeBlinking>().Enable();
                    }
                }

                StartCoroutine(scaleGoButton());
            }
        }

        void turnOnBlinking()
        {
            foreach (var item in alarmBlink)
            {
                item.enabled = true;
            }

			radarDots.transform.GetChild (rndRedDot).gameObject.SetActive(true);
			radarLines.transform.GetChild (rndGreenLine).gameObject.SetActive(true);
			radarButtons.transform.GetChild (rndGreenButton).gameObject.SetActive(true);

            // turnOnBlinking and turnOffBlinking schedule each other half a second apart, a
            // one-second cycle that runs until CancelInvoke.
            Invoke("turnOffBlinking", 0.5f);
        }

        void turnOffBlinking()
        {
            foreach (var item in alarmBlink)
            {
                item.enabled = false;
            }

			radarDots.transform.GetChild (rndRedDot).gameObject.SetActive(false);
			radarLines.transform.GetChild (rndGreenLine).gameObject.SetActive(false);
			radarButtons.transform.GetChild (rndGreenButton).gameObject.SetActive(false);

            Invoke("turnOnBlinking", 0.5f);
        }

        IEnumerator scaleGoButton()
        {
            // Example: |cos(4t)|/4 ranges from 0 to 0.25, so the button swings between scale 1 and
            // 1.25 about every 0.785 seconds.
            float scale = Mathf.Abs(Mathf.Cos(Time.time * 4f)) / 4f;
            letGoToMssionButton.localScale = Vector3.one * (1 + scale);

            yield return null;

            // Each frame starts a fresh copy of this coroutine instead of looping;
            // StopAllCoroutines ends the chain.
            StartCoroutine(scaleGoButton());
        }
    }
}
