using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalmera {
	/// <summary>
	/// Food or drink shown in stages; while enabled, each arrival at a character's mouth takes a bite.
	/// </summary>
	public class FoodElement : MonoBehaviour {

		public int currentState;
		public List<Sprite> foodStates;
		public SpriteRenderer foodSprite;
		public Action OnConsumed;

		private Container mouth;

		void Start () {
			PickController pc = GetComponent<PickController>();
			pc.OnMouseDragCollHit += HandleDragCollHit;
			pc.OnMouseDragNoCollHit += HandleLeave;
			pc.OnMouseUp += HandleLeave;
		}

		public void SetStageto (int state) {
			currentState = state;
			foodSprite.sprite = foodStates[state];
		}

		void HandleDragCollHit (Container cont) {
			if(cont.tagName != TagName.CharMouth || cont == mouth) {
				return;
			}
			mouth = cont;
			if(enabled && currentState > 0) {
				SetStageto(currentState - 1);
				if(OnConsumed != null) {
					OnConsumed();
				}
			}
		}

		void HandleLeave () {
			mouth = null;
		}
	}
}
