/*
 * A tap toggles the hydrant. Opening turns the caps over half a second, then starts the water
 * particles and sound. Closing clears the particles, stops the sound and turns the caps back. An
 * open hydrant closes itself after five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalmera
{
	public class Hydrant : MonoBehaviour
	{
		public Transform mainCap;
		public Transform leftCap, rightCap;
		public List<ParticleSystem> particles;

		private PickController pc;

		private float angle;

		private bool isOn;

		public AudioClip sound1;
		private AudioController ac1;
		// Use this for initialization
		void Start () 
		{
			pc = GetComponent<PickController>();
			pc.OnMouseDown += HandleMouseDown;

			if(sound1){
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1, true, this.transform, true);
			}
		}

		void HandleMouseDown ()
		{
			if(!isOn)
			{
				isOn = !isOn;
				// Stops an unfinished open or close, so only one coroutine turns the caps.
				StopAllCoroutines();
				StartCoroutine(OpenCaps());
			}
			else
			{
				isOn = !isOn;
				StopAllCoroutines();
				StartCoroutine(CloseCaps());
			}
		}

		IEnumerator OpenCaps ()
		{
			float endTime = Time.time + 0.5f;
			float minAngle = mainCap.eulerAngles.z;
			float maxAngle = -90;

			while(Time.time <= endTime)
			{
				// 1-(remaining)*2 maps the half-second window onto 0..1. For example, with 0.25 s
				// left t is 0.5, so the caps sit halfway to -90.
				angle = Mathf.LerpAngle(minAngle, maxAngle, 1-(endTime-Time.time)*2);
				mainCap.eulerAngles = new Vector3(0, 0, angle);
				leftCap.eulerAngles = new Vector3(0, 0, angle);
				rightCap.eulerAngles = new Vector3(0, 0, -angle);
				yield return null;
			}

			foreach(ParticleSystem ps in particles)
			{
				ps.Play();
			}
			
			ac1?.Play();

			yield return new WaitForSeconds(5);
			// isOn is reset first so the next tap opens the hydrant again instead of closing it.
			isOn = false;
			StartCoroutine(CloseCaps());
		}

		IEnumerator CloseCaps ()
		{
			foreach(ParticleSystem ps in particles)
			{
				ps.Pause();
				ps.Clear();
			}

			ac1?.Stop();

			float endTime = Time.time + 0.5f;
			float minAngle = mainCap.eulerAngles.z;
			float maxAngle = 0;
			
			while(Time.time <= endTime)
			{
				angle = Mathf.LerpAngle(minAngle, maxAngle, 1-(endTime-Time.time)*2);
				mainCap.eulerAngles = new Vector3(0, 0, angle);
				leftCap.eulerAngles = new Vector3(0, 0, angle);
				rightCap.eulerAngles = new Vector3(0, 0, -angle);
				yield return null;
			}

			// The loop can end before t reaches exactly 1, so the caps are snapped to zero.
			mainCap.eulerAngles = new Vector3(0, 0, 0);
			leftCap.eulerAngles = new Vector3(0, 0, 0);
			rightCap.eulerAngles = new Vector3(0, 0, 0);
		}
	}
}
