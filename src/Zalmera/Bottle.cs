/*
 * Pours a bottle into a glass while it is dragged over one, one fill step per second. The drag-hit
 * event starts pouring on the first frame over a new glass container. The drag-miss and mouse-up
 * events both call Reset, which stops the chained Filling coroutines and clears lastContainerID.
 * Each step moves the glass up one state and the bottle down one, so a bottle at 6 can fill two
 * glasses from 0 to 3.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalmera {

	public class Bottle : MonoBehaviour {

		public ParticleSystem ps;
		public List<Sprite> liquid;
		public Sprite broken_liquid;
		public Sprite emptyDrink;
		public AudioClip sound1;

		private PickController pc;
		/// <summary>
		/// Hash code of the glass container being poured into; 0 means none and ends the Filling
		/// chain.
		/// </summary>
		private int lastContainerID;
		private int liquidState = 6; // 0 - pusta, 6 - pelna
		private FoodElement glass;
		private AudioController ac1;

		void Start () {
			pc = GetComponent<PickController>();

			pc.OnMouseDragCollHit += HandeDragColHit;
			pc.OnMouseDragNoCollHit += Reset;
			pc.OnMouseUp += Reset;

			if(sound1) {
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1f, true, transform, true);
			}
		}

		void Reset () {
			StopAllCoroutines();
			transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
			lastContainerID = 0;
			ac1?.Stop();
			ps.Pause();
			ps.Clear();
			transform.rotation = Quaternion.Euler(0, 0, 0);
		}

		void HandeDragColHit (Container cont) {
			if(liquidState > 0 && cont.tagName == TagName.GlassWithDrinks) {
				if(cont.GetComponentInParent<FoodElement>().currentState < 3) {
					transform.position = cont.transform.position;
					// Pour setup runs only when the container differs from the last one, so
					// repeated drag frames over the same glass don't restart Filling.
					if(lastContainerID != cont.GetHashCode()) {
						transform.rotation = Quaternion.Euler(0, 0, 270);
						lastContainerID = cont.GetHashCode();
						glass = cont.GetComponentInParent<FoodElement>();
						glass.foodStates = liquid;
						ac1?.Play();
						ps.Play();
						StartCoroutine(Filling());
					}
				} else {
					// A glass already at state 3 ends the pour through a Reset delayed by 0.01
					// seconds.
					Invoke("Reset", 0.01f);
				}
			}
		}

		IEnumerator Filling () {
			if(liquidState == 0) {
				Reset();
				yield break;
			}
			yield return new WaitForSeconds(1f);

			// jezeli napelnienie jeszcze nie zostalo zakonczone podniose o 1 state i puszcze wieksza zawartosc
			int currentState = glass.currentState;
			if(currentState < 3) {
				glass.SetStageto(currentState + 1);
				SetStageto(liquidState - 1);
				glass.GetComponentInParent<Glass>().broken_liquid.sprite = broken_liquid;
				transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
			} else {
				// The glass is full, so only its sprite is set to the last liquid sprite and the
				// bottle keeps its level.
				glass.foodSprite.GetComponent<SpriteRenderer>().sprite = liquid[liquid.Count - 1];
			}
			if(lastContainerID != 0) {
				StartCoroutine(Filling());
			}
		}

		void SetStageto (int stageNr) {
			liquidState = stageNr;
			if (liquidState == 0) {
				transform.GetChild(0).transform.localScale = Vector3.one;
				transform.GetChild(0).transform.localPosition = new Vector3(0, -0.065f, 0);
				transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = emptyDrink;
				transform.GetChild(1).gameObject.SetActive(false);
				transform.GetChild(2).gameObject.SetActive(false);
			}
		}
	}
}
