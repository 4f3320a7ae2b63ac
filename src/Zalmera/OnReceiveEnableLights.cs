/*
 * Blinks the flasher sprites every half second while the container holds an object. Removing the
 * object, or tapping a received character, stops the blinking and hides the flashers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalmera
{
	public class OnReceiveEnableLights : MonoBehaviour
	{
		public List<SpriteRenderer> flashers;

		private Container con;
		private PickController currentChar;
		// Use this for initialization
		void Start () 
		{
			con = GetComponent<Container>();
			con.OnReceivedObject += HandleReceivedObject;
			con.OnRemovedObject += HandleRemovedObject;
		}

		void HandleReceivedObject (PickController pc)
		{
			// Only characters get the tap handler; other objects still start the blinking.
			if(pc.GetComponent<CharController>())
			{
				currentChar = pc;
				currentChar.OnMouseDown += CharHandleMouseDown;
			}
			StartCoroutine(ToggleLights(true));
		}

		void HandleRemovedObject (PickController pc)
		{
			StopAllCoroutines();
			
			if (currentChar != null)
			{
				currentChar.OnMouseDown -= CharHandleMouseDown;
				currentChar = null;
			}
			
			foreach(SpriteRenderer sr in flashers)
			{
				sr.enabled = false;
			}
		}

		IEnumerator ToggleLights(bool enable)
		{
			yield return new WaitForSeconds(0.5f);

			foreach(SpriteRenderer sr in flashers)
			{
				sr.enabled = enable;
			}
			enable = !enable;
			// Each run schedules the next with the opposite state, so the chain goes on until
			// StopAllCoroutines ends it.
			StartCoroutine(ToggleLights(enable));
		}

		void CharHandleMouseDown ()
		{
			StopAllCoroutines();

			foreach(SpriteRenderer sr in flashers)
			{
				sr.enabled = false;
			}

			// Unsubscribing here means a second tap does nothing, and a later removal finds
			// currentChar null.
			currentChar.OnMouseDown -= CharHandleMouseDown;
			currentChar = null;
		}
	}
}
