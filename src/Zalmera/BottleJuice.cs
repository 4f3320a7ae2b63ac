/*
 * Pours juice into a glass it is dragged over, like Bottle, but counts the bottle's own sprite
 * state upward. Reset is wired to the drag-miss and mouse-up events, and it stops the one-second
 * Filling chain and clears lastContainerID. For example, a bottle at currentState 1 over an empty
 * glass goes to 2, 3 and 4 while the glass goes to 1, 2 and 3, and the next Filling call then
 * resets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zalmera {

	/// <summary>
	/// Pours juice into a glass one state per second, its own liquidState counting up from currentState and
	/// stopping at 4.
	/// </summary>
	public class BottleJuice : MonoBehaviour {

		public ParticleSystem ps;
		public List<Sprite> liquid;
		[Tooltip("Type the state that you want it to start with 0 means its empty ")]
		public int currentState;
		public SpriteRenderer liquidSprite;
		public List<Sprite> liquidStates;
		public Sprite broken_liquid;
		public AudioClip sound1;

		private PickController pc;
		private int lastContainerID;
		private int liquidState;
		private FoodElement glass;
		private AudioController ac1;

		void Start () {
			pc = GetComponent<PickController>();
			SetStageto(currentState);

			pc.OnMouseDragCollHit += HandeDragColHit;
			pc.OnMouseDragNoCollHit += Reset;
			pc.OnMouseUp += Reset;
			if(sound1) {
				ac1 = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1f, true, transform, true);
			}
		}

		void Reset () {
			StopAllCoroutines();
			lastContainerID = 0;
			ac1?.Stop();
			ps.Pause();
			ps.Clear();
			transform.rotation = Quaternion.Euler(0, 0, 0);
		}

		void HandeDragColHit (Container cont) {
			if(cont.tagName == TagName.GlassWithDrinks) {
				// There is no empty check here; a full glass or a bottle at 4 schedules Reset
				// instead.
				if(cont.GetComponentInParent<FoodElement>().currentState < 3 && liquidState < 4) {
					// The bottle sits 0.2 units left of the glass while pouring.
					transform.position = new Vector3(cont.transform.position.x - 0.2f, cont.transform.position.y, cont.transform.position.z);
					if(lastContainerID != cont.GetHashCode()) {
						transform.rotation = Quaternion.Euler(0, 0, 240);
						lastContainerID = cont.GetHashCode();
						glass = cont.GetComponentInParent<FoodElement>();
						glass.foodStates = liquid;
						ac1?.Play();
						ps.Play();
						StartCoroutine(Filling());
					}
				} else {
					Invoke("Reset", 0.01f);
				}
			}
		}

		IEnumerator Filling () {
			if(liquidState >= 4) {
				Reset();
				yield break;
			}

			yield return new WaitForSeconds(1f);

			// jezeli napelnienie jeszcze nie zostalo zakonczone podniose o 1 state i puszcze wieksza zawartosc jezeli nie wyszla za maszymalna
			// jezeli tak to zatrzymam
			int currentState = glass.currentState;
			if(currentState < 3) {
				SetStageto(liquidState + 1);
				glass.SetStageto(currentState + 1);
				glass.GetComponentInParent<Glass>().broken_liquid.sprite = broken_liquid;
			} else {
				glass.foodSprite.GetComponent<SpriteRenderer>().sprite = liquid[liquid.Count - 1];
				// The glass is full, so its last sprite is set and emission stops, while
				// lastContainerID keeps the chain polling each second.
				ps.Stop();
			}
			if(lastContainerID != 0) {
				StartCoroutine(Filling());
			}
		}

		void SetStageto (int stageNr) {
			liquidState = stageNr;
			liquidSprite.sprite = liquidStates[liquidState];
		}
	}
}
