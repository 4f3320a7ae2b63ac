/*
 * A flag whose setter also shows or hides the first SpriteRenderer in this object's hierarchy.
 */
using UnityEngine;

namespace Zalmera {
	public class CakeSmut : MonoBehaviour {
		bool isOn;
		public bool IsOn {
			get {
				return isOn;
			}
			set {
				isOn = value;
				GetComponentInChildren<SpriteRenderer>().enabled = value;
			}
		}
	}
}
