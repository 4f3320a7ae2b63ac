/*
 * Gives a draggable hand item its poses and sounds. Each drag event looks for a character's
 * glasses container under the item and mirrors the item toward it. On first entry it plays a
 * random clip chosen by the character's type, and moving off stops the clip and re-arms the next
 * entry. Acceptance into a hand or accessory slot sets a fixed local pose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera
{
	public class HandSpeaker : MonoBehaviour
	{
		public List<AudioClip> handSounds;
		public LayerMask rayCastFilter; 

		PickController pc;
		AudioController ac;
		Container currGlasses = null;

		bool isOver = false;
		bool alreadyCalled = false;
		
		void Start()
		{
			pc = GetComponent<PickController>();
			pc.OnMouseDown += HandleMouseDown;
			pc.OnMouseUp += HandleMouseUp;
			pc.OnWasAccepted += HandleWasAccepted;
			pc.OnMouseDrag += HandleDrag;

			// If the item already sits inside a container when the scene starts, the acceptance
			// pose is applied here as if it had just been dropped there.
			if(GetComponentInParent<Container>() != null)
			{
				HandleWasAccepted(GetComponentInParent<Container>());
			}
		}

		void HandleMouseUp()
		{
			// Only a loose item gets the -53 degree resting tilt; one released into a container
			// keeps the pose set on acceptance.
			if(GetComponentInParent<Container>() == null)
			{
				pc.transform.localEulerAngles = new Vector3(0, 0, -53);
			}
		}

		void HandleMouseDown()
		{
			
			// Pressing resets rotation and clears any y mirroring left by a hand slot or by a drag
			// over glasses.
			pc.transform.localEulerAngles = new Vector3(0, 0, -90);
			pc.transform.localScale = Vector3.one;
		}
		
		void HandleDrag()
		{
			
			
			RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Vector2.down, 0, rayCastFilter);
			currGlasses = null;
			foreach (var hit in hits)
			{
				if(hit.transform != null && hit.transform.GetComponent<Container>() != null && hit.transform.GetComponent<Container>().tagName == TagName.CharGlasses)
				{
					currGlasses = hit.transform.GetComponent<Container>();
					break;
				}
			}
			if(currGlasses != null )
			{
				isOver = true;
				 
				if(currGlasses.transform.position.x > transform.position.x)
				{
					transform.localScale = Vector3.one;
				}
				else
				{
					transform.localScale = new Vector3(1, -1, 1);
				}
			}
			else if(currGlasses == null)
			{
				alreadyCalled = false;
				isOver = false;
				if(ac != null)
				{
					ac.Stop();
				}
				transform.localScale = Vector3.one; 
			}

			// alreadyCalled stays true until the item leaves the glasses, so one clip plays per
			// entry rather than one per drag event.
			if(isOver && !alreadyCalled)
			{
				alreadyCalled = true;
				if (!currGlasses.GetComponentInParent<CharController>().isDummy)
				{
					if (currGlasses.GetComponentInParent<CharController>().CharType == CharController.CharacterType.NONE ||
						currGlasses.GetComponentInParent<CharController>().CharType == CharController.CharacterType.TEENBOY ||
						currGlasses.GetComponentInParent<CharController>().CharType == CharController.CharacterType.BOY)
					{
						// Integer Random.Range excludes its upper bound. NONE, TEENBOY and BOY
						// draw clips 0 to 3, and all other types draw 4 to 7, so handSounds needs
						// at least eight entries.
						ac = SoundManager.Instance.Init(SoundManager.SoundType.Effect, handSounds[UnityEngine.Random.Range(0, 4)].name, 1, false, transform, true);
						StartCoroutine(destroySound(ac.gameObject));
					}
					else
					{
						ac = SoundManager.Instance.Init(SoundManager.SoundType.Effect, handSounds[UnityEngine.Random.Range(4, 8)].name, 1, false, transform, true);
						StartCoroutine(destroySound(ac.gameObject));
					}
					ac.Play();
				}
			}
		}

		/// <summary>
		/// Each clip object is destroyed 2.5 seconds after it was created, whether or not the clip
		/// has finished.
		/// </summary>
		IEnumerator destroySound(GameObject gobj)
		{
			yield return new WaitForSeconds(2.5f);
			Destroy(gobj);
		}

		void HandleWasAccepted(Container cont)
		{
			// The accessory pose differs only in height: -0.33 for a real character, -0.14 for a
			// dummy.
			if(GetComponentInParent<CharController>() != null && !GetComponentInParent<CharController>().isDummy && cont.tagName == TagName.CharAccesory)
			{
				pc.transform.localEulerAngles = new Vector3(0, 0, 0);
				pc.transform.localPosition = new Vector3(-0.72f, -0.33f, pc.transform.localPosition.z);
			}
			else if(GetComponentInParent<CharController>() != null && GetComponentInParent<CharController>().isDummy && cont.tagName == TagName.CharAccesory)
			{
				pc.transform.localEulerAngles = new Vector3(0, 0, 0);
				pc.transform.localPosition = new Vector3(-0.72f, -0.14f, pc.transform.localPosition.z);
			}
			// The CharHand slot mirrors y and tilts to -120, while CharHandR tilts to -60 without
			// mirroring.
			if(cont.tagName == TagName.CharHand)
			{
				pc.transform.localPosition = new Vector3(0.62f, 0.26f, pc.transform.localPosition.z);
				pc.transform.localScale = new Vector3(pc.transform.localScale.x, -1, pc.transform.localScale.z);
				pc.transform.localEulerAngles = new Vector3(0, 0, -120);
			}
			else if(cont.tagName == TagName.CharHandR)
			{
				pc.transform.localPosition = new Vector3(-0.62f, 0.26f, pc.transform.localPosition.z);
				pc.transform.localEulerAngles = new Vector3(0, 0, -60);
			}
		}
	}
}
