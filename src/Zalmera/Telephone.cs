/*
 * Handles a phone handset that is picked up from its cradle and held to a character's ear.
 * Dragging it over a glasses container starts the looping ac1 once per entry and flips the handset
 * to point toward them; leaving the glasses or mouse-up stops the loop. Mouse-down switches to the
 * in-hand sprite and a wide, flat collider. Returning the handset to the cradle restores the
 * original sprite and collider.
 */
using UnityEngine;


namespace Zalmera {
	public class Telephone : MonoBehaviour {

		public Sprite inHand;
		public AudioClip sound1;
		public AudioClip sound2;
		public LayerMask rayCastFilter;

		private PickController pc;
		private Sprite original;
		private AudioController ac1;
		private AudioController ac2;
		private bool isOver;
		private bool alreadyCalled;
		private Container currGlasses;

		void Start () {
			pc = GetComponent<PickController>();
			// Cradle sprite, restored when the handset is accepted back into the PhoneContainer.
			original = pc.MainSprite.sprite;

			pc.OnMouseDown += HandleMouseDown;
			pc.OnMouseUp += HandleMouseUp;
			pc.OnWasAccepted += HandleWasAccepted;
			pc.OnMouseDrag += HandleDrag;
			pc.OnWasRemoved += HandleWasRemoved;
			// Discarding is handled like removal from the given container.
			pc.OnWasDiscarded += HandleWasRemoved;

			if(sound1 && sound2) {
				// ac1 loops while held at the ear; unless both clips are set, the phone stays
				// silent.
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1f, true, transform, true);
				ac2 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound2 ? sound2.name : "no sound", 1f, false, transform, true);
			}
		}

		void HandleDrag () {
			RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Vector2.down, 0, rayCastFilter);
			currGlasses = null;
			foreach(var item in hits) {
				if(item.transform != null && item.transform.GetComponent<Container>() != null) {
					if(item.transform.GetComponent<Container>().tagName == TagName.CharGlasses) {
						currGlasses = item.transform.GetComponent<Container>();
						break;
					}
				}
			}
			if(currGlasses != null) {
				isOver = true;
				// When the glasses are to the right, a negative y scale flips the handset so it
				// points toward them.
				if(currGlasses.transform.position.x > transform.position.x) {
					transform.localScale = new Vector3(1, -1, 1);
				} else {
					transform.localScale = Vector3.one;
				}
			} else if(currGlasses == null) {
				alreadyCalled = false;
				isOver = false;
				ac1?.Stop();
				transform.localScale = Vector3.one;
			}

			if(isOver && !alreadyCalled) {
				alreadyCalled = true;
				ac1?.Play();
			}
		}

		void HandleMouseDown () {
			pc.MainSprite.sprite = inHand;
			transform.localEulerAngles = new Vector3(0, 0, -90);
			transform.localScale = Vector3.one;
			GetComponent<BoxCollider2D>().size = new Vector2(1.08f, 0.37f);
			// Bounds are recalculated after the sprite, pose and collider change.
			pc.RecalculateBounds();
		}

		void HandleMouseUp () {
			// Only straighten when it was dropped outside any container. Inside one, it takes
			// that container's pose again, also after a plain tap.
			if(gameObject.GetComponentInParent<Container>() == null) {
				transform.localEulerAngles = Vector3.zero;
			} else {
				HandleWasAccepted(gameObject.GetComponentInParent<Container>());
			}
			// Scale is reset after HandleWasAccepted too, which undoes any flip made while
			// dragging.
			transform.localScale = Vector3.one;
			ac1?.Stop();
			alreadyCalled = false;
			isOver = false;
			// Recalculated again after the pose and scale are restored.
			pc.RecalculateBounds();
		}

		void HandleWasAccepted (Container con) {
			if(con.tagName == TagName.PhoneContainer) {
				pc.MainSprite.sprite = original;
				transform.localEulerAngles = Vector3.zero;
				GetComponent<BoxCollider2D>().size = new Vector2(0.68f, 1.18f);

			} else if(con.tagName == TagName.CharHandR) {
				transform.localEulerAngles = new Vector3(0, 0, -70);
				// flipY mirrors the handset in the right hand; HandleWasRemoved clears it.
				GetComponentInChildren<SpriteRenderer>().flipY = true;
			} else if(con.tagName == TagName.CharHandL) {
				transform.localEulerAngles = new Vector3(0, 0, -105);
			}
		}

		void HandleWasRemoved (Container con) {
			if(con.tagName == TagName.PhoneContainer) {
				// Lifting the handset off the cradle plays ac2.
				ac2?.Play();
			} else if(con.tagName == TagName.CharHandR) {
				GetComponentInChildren<SpriteRenderer>().flipY = false;
			}
		}
	}
}
