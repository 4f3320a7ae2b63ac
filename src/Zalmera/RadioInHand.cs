/*
 * Shows a radio lying down, upright while dragged, and tilted in a character's hand, and switches
 * its collider between two Inspector sizes. While it is dragged, a zero-length raycast looks for a
 * glasses container under the radio. On entering one, it plays a random hand sound chosen by the
 * wearer's character type. The isOver and alreadyCalled flags let that sound play once per entry;
 * leaving the glasses and mouse-up both clear them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Zalmera {

	public class RadioInHand : MonoBehaviour {
		public Sprite inHandSprite;
		public Transform tr;
		[Header("BoxCollider Settings")]
		public BoxColliderSize DefaultSize;
		public BoxColliderSize OnClickSize;

		public AudioClip sound1;
		public AudioClip sound2;
		public List<AudioClip> handSounds;
		public LayerMask rayCastFilter;

		private PickController pc;
		private SpriteRenderer sr;
		private Sprite defaultSprite;
		private bool inHand;
		private AudioController ac1;
		private AudioController ac2;
		private Container currGlasses;
		private bool isOver;
		private bool alreadyCalled;
		private AudioController ac3;

		void Start () {
			pc = GetComponent<PickController>();
			sr = GetComponentInChildren<SpriteRenderer>();
			defaultSprite = sr.sprite;

			// Outside a character, the radio starts lying on its side.
			if(GetComponentInParent<CharController>() == null) { 
				tr.localRotation = Quaternion.Euler(0, 0, 90);
			}

			pc.OnMouseDown += HandleMouseDown;
			pc.OnMouseUp += HandleMouseUp;
			pc.OnWasAccepted += HandleWasAccepted;
			pc.OnWasRemoved += HandleWasRemoved;
			pc.OnWasDiscarded += HandleWasDiscarded;
			pc.OnMouseDrag += HandleDrag;

			// ac1 and ac2 stay null unless both clips are set, and the radio is then
			// silent.
			if(sound1 && sound2) {
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1f, false, transform, true);
				ac2 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound2 ? sound2.name : "no sound", 1f, false, transform, true);
			}
		}

		void HandleDrag () {
			// Distance 0 returns only colliders at the radio's position, filtered by
			// rayCastFilter.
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
			} else if(currGlasses == null) {
				alreadyCalled = false;
				isOver = false;
				if(ac3 != null) {
					ac3.Stop();
				}
				transform.localScale = Vector3.one;
			}

			if(isOver && !alreadyCalled) {
				alreadyCalled = true;
				// Dummy characters get no sound, but alreadyCalled is still set for this entry.
				if(!currGlasses.GetComponentInParent<CharController>().isDummy) {
					if(currGlasses.GetComponentInParent<CharController>().CharType == CharController.CharacterType.MAN ||
					   currGlasses.GetComponentInParent<CharController>().CharType == CharController.CharacterType.TEENBOY ||
					   currGlasses.GetComponentInParent<CharController>().CharType == CharController.CharacterType.BOY) {
						// Random.Range with ints excludes the maximum, so men and boys get indices
						// 0 to 3 and other types get 4 to 7; handSounds needs at least 8 clips.
						ac3 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, handSounds[Random.Range(0, 4)].name, 1f, false, transform, true);
						// Each hand sound gets its own audio object, which is destroyed after 2.5
						// seconds.
						StartCoroutine(destroySound(ac3.gameObject));
					} else {
						ac3 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, handSounds[Random.Range(4, 8)].name, 1f, false, transform, true);
						StartCoroutine(destroySound(ac3.gameObject));
					}
					ac3.Play();
				}
			}
		}

		IEnumerator destroySound(GameObject gobj){
			yield return new WaitForSeconds(2.5f);
			Destroy (gobj);
		}

		void HandleWasAccepted (Container con) {
			if(con.tagName == TagName.CharHandL || con.tagName == TagName.CharHandR) {
				sr.sprite = inHandSprite;
				ac1?.Play();
				if(con.tagName == TagName.CharHandL) {
					// Tilt and offset are mirrored between the left and right hand.
					tr.localRotation = Quaternion.Euler(0, 0, -25);
					transform.localPosition = new Vector3(0.2f, 0.19f, 0);
				}
				if(con.tagName == TagName.CharHandR) {
					tr.localRotation = Quaternion.Euler(0, 0, 25);
					transform.localPosition = new Vector3(-0.2f, 0.19f, 0);
				}
				inHand = true;
			}
		}

		void HandleWasRemoved (Container con) {
			if(con.tagName == TagName.CharHandL || con.tagName == TagName.CharHandR) {
				sr.sprite = defaultSprite;
				ac2?.Play();
				tr.localRotation = Quaternion.Euler(0, 0, 0);
				inHand = false;
			}
		}

		void HandleMouseDown () {
			tr.localRotation = Quaternion.Euler(0, 0, 0);
			GetComponent<BoxCollider2D>().size = OnClickSize.size;
			GetComponent<BoxCollider2D>().offset = OnClickSize.offset;
		}

		void HandleMouseUp () {
			// A radio still in a hand skips the lying pose and the default collider.
			if(!inHand) {
				tr.localRotation = Quaternion.Euler(0, 0, 90);
				GetComponent<BoxCollider2D>().size = DefaultSize.size;
				GetComponent<BoxCollider2D>().offset = DefaultSize.offset;
			}
			alreadyCalled = false;
			isOver = false;
		}

		/// <summary>
		/// Restores the lying pose and default collider whatever the container was.
		/// </summary>
		void HandleWasDiscarded (Container con) {
			sr.sprite = defaultSprite;
			GetComponent<BoxCollider2D>().size = DefaultSize.size;
			GetComponent<BoxCollider2D>().offset = DefaultSize.offset;
			tr.localRotation = Quaternion.Euler(0, 0, 90);
			inHand = false;
		}

		/// <summary>
		/// Serializable so offset and size can be set in the Inspector.
		/// </summary>
		[System.Serializable]
		public class BoxColliderSize {
			public Vector2 offset;
			public Vector2 size;
		}
	}
}
