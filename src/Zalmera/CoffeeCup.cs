/*
 * Breaks a cup that lands more than 3 units below where it was last released, then fades the
 * shards and destroys the object. Mouse-up records the release height, and the ground-hit event
 * compares the landing against it. Hand and storage containers set the cup's pose and decide
 * whether its pouring container is active.
 */
using UnityEngine;
using System.Collections;

namespace Zalmera {

	public class CoffeeCup : MonoBehaviour {

		public GameObject pouringContainer;
		public GameObject notBroken;
		public GameObject broken;
		public SpriteRenderer broken_liquid;
		public AudioClip sound1;

		private PickController pc;
		private FoodElement fe;
		/// <summary>
		/// World y at the last release; it is still 0 before the first release, so a break then
		/// needs a landing below y = -3.
		/// </summary>
		private float height;
		private AudioController ac1;

		void Start () {
			pc = GetComponent<PickController>();
			fe = GetComponent<FoodElement>();

			pc.OnMouseDown += HandleMouseDown;
			pc.OnMouseUp += HandleMouseUp;
			pc.OnWasAccepted += HandleWasAccepted;
			pc.OnHitGround += HandleGroundHit;
			fe.OnConsumed += HandleConsumed;

			if(sound1) {
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1f, false, transform, true);
			}
		}

		void HandleConsumed () {
			if(GetComponent<FoodElement>().currentState == 0) {
				broken_liquid.sprite = null;
			}
		}

		void HandleMouseDown () {
			// Undoes the mirrored scale set when the cup is held in the right hand.
			transform.localScale = Vector3.one;
			if(!pouringContainer.activeSelf) {
				pouringContainer.SetActive(true);
			}
		}

		void HandleMouseUp () {
			height = transform.position.y;
		}

		void HandleWasAccepted(Container con) {
			if(con.tagName == TagName.Cabinet || con.tagName == TagName.Locker) {
				pouringContainer.SetActive(false);
			}
			if(con.tagName == TagName.CharHandR) {
				transform.localScale = new Vector3(-1, 1, 1);
				transform.localPosition = new Vector3(-0.4f, 0, transform.localPosition.z);
			} else if(con.tagName == TagName.CharHandL) {
				transform.localPosition = new Vector3(0.4f, 0, transform.localPosition.z);
			}
		}

		void HandleGroundHit(Collision2D col) {
			if(height - transform.position.y > 3 && col.gameObject.layer != LayerMask.NameToLayer("NonGroundColliders")) {
				notBroken.SetActive(false);
				ac1?.Play();
				broken.SetActive(true);
				// Movement and the collider are turned off so the broken cup stays put while it
				// fades.
				pc.disableMove = true;
				pc.GetComponent<BoxCollider2D>().enabled = false;
				StartCoroutine(FadeOut());
			}
		}

		IEnumerator FadeOut () {
			yield return new WaitForSeconds(2.0f);
			float endtime = Time.time + 2;
			while (Time.time <= endtime) {
				foreach(SpriteRenderer sr in broken.GetComponentsInChildren<SpriteRenderer>()) {
					// Alpha falls from 1 to 0 over the 2 seconds; 1 second in, it is 0.5.
					sr.color = new Vector4(1, 1, 1, (endtime - Time.time) / 2);
				}
				yield return null;
			}
			pc.SelfDestroy();
		}
	}
}
