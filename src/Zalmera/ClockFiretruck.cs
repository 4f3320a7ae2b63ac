/*
 * Toggles an animated clock on tap. Three Invoke loops each turn a hand by 2 degrees and
 * reschedule themselves, and turning the clock off cancels all of them with CancelInvoke.
 */
using UnityEngine;

namespace Zalmera {
	public class ClockFiretruck : MonoBehaviour {

		public Transform secondHand;
		public Transform minuteHand;
		public Transform hourHand;
		public Transform lights;
		public AudioClip loop;
		private PickController pc;
		private bool isOn;
		private AudioController ac;

		void Start () {
			pc = GetComponent<PickController>();
			pc.OnMouseDown += HandleMouseDown;

			if(loop != null) {
				ac = SoundManager.Instance.Init(SoundManager.SoundType.Effect, loop ? loop.name : "no sound", 1f, true, transform, true);
			} else {
				// Without a loop clip the clock runs silently.
				ac = null;
			}
		}

		void HandleMouseDown () {
			if(!isOn) {
				isOn = !isOn;
				SecondAnimation();
				MinuteAnimation();
				HourAnimation();
				ac?.Play();
			} else {
				ac?.Stop();
				isOn = !isOn;
				CancelInvoke();
				lights.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Runs every 0.1 seconds, which gives 20 degrees a second and a full turn in 18 seconds;
		/// the lights blink on alternate ticks.
		/// </summary>
		void SecondAnimation () {
			secondHand.localEulerAngles = new Vector3(0, 0, secondHand.localEulerAngles.z - 2);
			lights.gameObject.SetActive(!lights.gameObject.activeSelf);
			Invoke("SecondAnimation", 0.1f);
		}

		/// <summary>
		/// Turns 2 degrees every 3 seconds, a full turn in 540 seconds; the hour hand, at 6
		/// seconds, takes 1080.
		/// </summary>
		void MinuteAnimation () {
			minuteHand.localEulerAngles = new Vector3(0, 0, minuteHand.localEulerAngles.z - 2);
			Invoke("MinuteAnimation", 3);
		}

		void HourAnimation () {
			hourHand.localEulerAngles = new Vector3(0, 0, hourHand.localEulerAngles.z - 2);
			Invoke("HourAnimation", 6);
		}
	}
}
