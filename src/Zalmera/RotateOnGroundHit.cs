using UnityEngine;

namespace Zalmera {
	/// <summary>
	/// Lays the item down on landing: tilted to angleOnGround and raised by adjustHeight.
	/// </summary>
	public class RotateOnGroundHit : MonoBehaviour {

		public float angleOnGround;
		public float adjustHeight;

		void Start () {
			GetComponent<PickController>().OnHitGround += HandleGroundHit;
		}

		void HandleGroundHit (Collision2D col) {
			transform.eulerAngles = new Vector3(0, 0, angleOnGround);
			transform.position += new Vector3(0, adjustHeight, 0);
		}
	}
}
