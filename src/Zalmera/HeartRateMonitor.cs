/*
 * Turns a monitor animation and looping sound on and off with taps, but only while the ambulance
 * container holds someone. The occupant gets a tap handler that switches the monitor off. Removing
 * the occupant also switches it off and detaches that handler.
 */
using UnityEngine;

namespace Zalmera
{
	public class HeartRateMonitor : MonoBehaviour
	{
		public Container ambulanceSleep;
		public Animator Anim;
		public string AnimatinName1, AnimatinName2;

		public AudioClip sound1;

		public bool isOn;

		private PickController pc, currentChar;
		public AudioController ac1;
		// Use this for initialization
		void Start () 
		{
			pc = GetComponent<PickController>();
			pc.OnMouseDown += HandleMouseDown;

			ambulanceSleep.OnReceivedObject += HandleReceived;
			ambulanceSleep.OnRemovedObject += HandleRemoved;

			if(Anim == null)
			{
				Anim = GetComponent<Animator>();
			}

			if(sound1){
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1, true, this.transform, true);
			}
		}

		void HandleMouseDown()
		{
			// The else branch also runs when the container is empty, so a tap then only forces the
			// off state.
			if(!isOn && !ambulanceSleep.IsEmpty)
			{
				isOn = true;
				Anim.Play(AnimatinName1);
				ac1?.Play();
			}
			else
			{
				isOn = false;
				Anim.Play(AnimatinName2);
				ac1?.Stop();
			}
		}

		void HandleReceived (PickController pck)
		{
			currentChar = pck;
			// Taps on the occupant now reach HandleMouseDownChar until HandleRemoved unsubscribes
			// it.
			currentChar.OnMouseDown += HandleMouseDownChar;
		}

		void HandleRemoved (PickController pck)
		{
			isOn = false;
			Anim.Play(AnimatinName2);
			ac1?.Stop();
			// Guards against a removal that had no matching receive.
			if (currentChar != null)
			{
				currentChar.OnMouseDown -= HandleMouseDownChar;
			}
			currentChar = null;
		}

		void HandleMouseDownChar ()
		{
			isOn = false;
			Anim.Play(AnimatinName2);
			ac1?.Stop();
			// The handler stays attached until HandleRemoved, so each tap of the patient switches
			// the monitor off.
		}
	}
}
