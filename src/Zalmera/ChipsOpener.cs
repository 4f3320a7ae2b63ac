/*
 * Opens a chips bag on its first click by swapping the sprite and activating an object spawner.
 * The bag then shows a trash sprite once the spawner's count runs out.
 */
using UnityEngine;

namespace Zalmera {
	public class ChipsOpener : MonoBehaviour {

		public Sprite openedSprite;
		public Sprite trashSprite;
		public AudioClip sound1;

		private PickController pc;
		private SpriteRenderer sr;
		private ObjectSpawner spawner;
		private bool isOpen;
		private AudioController ac1;

		void Start () {
			pc = GetComponent<PickController>();
			sr = GetComponentInChildren<SpriteRenderer>();
			// Found with includeInactive, so the spawner is found even while inactive; opening the
			// bag activates it.
			spawner = GetComponentInChildren<ObjectSpawner>(true);

			spawner.OnObjSpawn += HandleObjectSpawn;
			pc.OnMouseDown += HandleMouseDown;

			if (sound1) {
				ac1 = SoundManager.Instance.Init (SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1f, false, transform, true);
			}
		}

		void HandleMouseDown () {
			if(!isOpen) {
				ac1?.Play ();
				sr.sprite = openedSprite;
				isOpen = true;
				spawner.gameObject.SetActive(true);
			}
		}

		void HandleObjectSpawn (GameObject go) {
			// Checked after each spawn; at zero or below, the bag shows as trash.
			if(spawner.nrOfSpawns <= 0) {
				sr.sprite = trashSprite;
			}
		}
	}
}
