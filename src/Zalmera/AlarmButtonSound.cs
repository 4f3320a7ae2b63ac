/*
 * Each tap alternates between playing the first clip and the second, starting with the first; isOn
 * records which one comes next.
 */
using UnityEngine;

namespace Zalmera
{
	public class AlarmButtonSound : MonoBehaviour
	{
		public AudioClip sound1, sound2;

		private AudioController ac1, ac2;

		private PickController pc;
		private bool isOn;
		// Use this for initialization
		void Start () 
		{		
			pc = GetComponent<PickController>();
			pc.OnMouseDown += HandleMouseDown;

			if(sound1 && sound2){
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1, false, this.transform, true);
				ac2 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound2 ? sound2.name : "no sound", 1, false, this.transform, true);
			}
		}

		void HandleMouseDown ()
		{
			if(!isOn)
			{
				// The controllers exist only when both clips were assigned, so otherwise the
				// null-conditional call skips playback.
				ac1?.Play();
				isOn = !isOn;
			}
			else
			{
				ac2?.Play();
				isOn = !isOn;
			}
		}
	}
}
