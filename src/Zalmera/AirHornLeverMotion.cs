/*
 * Drives a draggable air horn lever: while dragging, the object turns to face the pointer, the
 * blink sprite toggles after each 100 degrees of accumulated turning, and a looping sound starts
 * once per cycle. Releasing hides the blink and fades the sound after a delay; pressing again
 * cancels the fade.
 */
using UnityEngine;
using System.Collections;

namespace Zalmera
{

	public class AirHornLeverMotion : MonoBehaviour {


		public Transform leverHandler;
		public SpriteRenderer airHornBlink;
		public AudioClip sound1;

		private float lastRotation;
		private PickController pc;
		private float counter = 0;

		private AudioController ac1 = null;
		private bool alreadyCalled = false;
		private float audioVolume = 0;


		// Use this for initialization
		void Start () {
			pc = GetComponent<PickController> ();
			pc.OnMouseDrag += OnMouseDrag;
			pc.OnMouseUp += OnMouseUp;
			pc.OnMouseDown += OnMouseDown;

			if (sound1) {
				ac1 = SoundManager.Instance.Init (SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1, true, this.transform, true);
			}
		}


		void OnMouseDrag ()
		{
			float direction = Mathf.Atan2(InputManager.Instance.GetMousePosition.y - transform.position.y , InputManager.Instance.GetMousePosition.x - transform.position.x);
			float rotation = Mathf.Rad2Deg * direction;

			transform.rotation = Quaternion.Euler (0, 0, rotation);

			// Keeps the handle upright while its parent rotates.
			leverHandler.rotation = Quaternion.Euler (0, 0, 0);

			// Example: turning from 30 to 80 degrees adds 50, so a second such move passes 100 and
			// toggles the blink; crossing the ±180 wrap adds about 360 at once.
			counter += Mathf.Abs(rotation - lastRotation);
			lastRotation = rotation;

			if(counter > 100)
			{
				counter = 0;
				turnBlinking ();}

			if (alreadyCalled == false)
			{
				alreadyCalled = true;
				ac1?.Play ();
			}
		}
		void OnMouseUp ()
		{
			airHornBlink.enabled =  false;
			StartCoroutine (muteSound ());
		}

		void OnMouseDown()
		{
			// Cancels a pending fade and restores full volume so the sound keeps playing.
			StopAllCoroutines ();
			if (ac1) ac1.Audio.volume = 1f;
		}
		void turnBlinking()
		{
			airHornBlink.enabled = !airHornBlink.enabled;
		}

		IEnumerator muteSound()
		{
			if (!ac1) yield break;
			yield return new WaitForSeconds (1.5f);

			audioVolume = 1f;
			ac1.Audio.volume = audioVolume;
			// Lowers volume by 0.1 every 0.1 seconds, then stops and resets the sound and clears
			// alreadyCalled so the next drag plays it again.
			while (audioVolume > 0.1f) {
				audioVolume -= 0.1f;
				ac1.Audio.volume = audioVolume;
				yield return new WaitForSeconds (0.1f);
			}
			ac1.Stop ();
			ac1.Audio.volume = 1f;
			alreadyCalled = false;





		}
	}


}
