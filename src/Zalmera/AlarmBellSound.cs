/*
 * Drives an alarm bell with two clips. StartSound fades the first clip in from silence. StopSound
 * plays the second clip while it fades the first out and then stops it. Both controllers are
 * created only when both clips are assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalmera
{
	public class AlarmBellSound : MonoBehaviour
	{
		public AudioClip sound1, sound2;

		private AudioController ac1, ac2;

		private float audioVolume;
		// Use this for initialization
		void Start () 
		{
			if(sound1 && sound2){
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1, true, this.transform, true);
				ac2 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound2 ? sound2.name : "no sound", 1, false, this.transform, true);
			}
		}

		public void StartSound()
		{
			// Cancels a running fade-out so the ramp and the fade never both write audioVolume.
			StopAllCoroutines();
			StartCoroutine(startAssend());
		}

		public void StopSound()
		{
			StopAllCoroutines();
			StartCoroutine(startFadeOut());
		}

		IEnumerator startAssend ()
		{
			if (!ac1) yield break;
			audioVolume = 0;
			ac1.Audio.volume = audioVolume;
			ac1.Play();

			while(audioVolume < 1)
			{
				// Steps of 0.1 every 0.1 s take the volume from 0 to about 1 in roughly one
				// second.
				audioVolume += 0.1f;
				ac1.Audio.volume = audioVolume;
				yield return new WaitForSeconds(0.1f);
			}
		}

		IEnumerator startFadeOut ()
		{
			if (!ac1) yield break;
			audioVolume = 1;
			ac1.Audio.volume = audioVolume;
			ac2.Play();
			while(audioVolume > 0.1f)
			{
				audioVolume -= 0.1f;
				ac1.Audio.volume = audioVolume;
				yield return new WaitForSeconds(0.1f);
			}

			ac1.Stop();
		}
	}
}
