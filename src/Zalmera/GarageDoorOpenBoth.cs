/*
 * A tap plays the door animation and sound and disables this switch's collider. One second later
 * it enables the other switch's collider, so the two switches take turns.
 */
using UnityEngine;

namespace Zalmera
{
	public class GarageDoorOpenBoth : MonoBehaviour
	{
		public Animator Anim;
		public string AnimatinName;
		public BoxCollider2D otherSwitch;
		public GarageDoorLever insideDoor;

		public AudioClip sound1;
		private PickController pc;

		private AudioController ac;

		// Use this for initialization
		void Start () 
		{
			pc = GetComponent<PickController>();
			pc.OnMouseDown += HandleMouseDown;

			if(sound1) {
				ac = SoundManager.Instance.Init(SoundManager.SoundType.Effect, sound1 ? sound1.name : "no sound", 1, false, this.transform, true);
			}
		}

		public void HandleMouseDown ()
		{
			Anim.Play(AnimatinName);
			if(sound1)
			{
				ac.Play ();
			}
			GetComponent<BoxCollider2D>().enabled = false;

			// In the exterior scene, the inside lever's tap handler runs as well.
			if(ScreenManager.Instance.SelectedScene == Scene.Type.Exterior)
			{
				insideDoor.HandleMouseDown();
			}

			// Invoke looks the method up by its name, so renaming EnableOther stops the other
			// switch from being enabled.
			Invoke("EnableOther", 1);
		}

		void EnableOther(){
			otherSwitch.enabled = true;
		}
	}
}
