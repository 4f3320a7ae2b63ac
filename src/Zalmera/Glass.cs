using UnityEngine;

namespace Zalmera {
	/// <summary>
	/// Drinking glass; broken_liquid is the liquid its broken pieces show.
	/// </summary>
	public class Glass : MonoBehaviour {
		public SpriteRenderer broken_liquid;
	}
}
