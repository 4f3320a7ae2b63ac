using System;
using UnityEngine;

namespace Zalmera {
	/// <summary>
	/// Hands out a copy of spawnObject at each tap on its parent's item, nrOfSpawns times.
	/// </summary>
	public class ObjectSpawner : MonoBehaviour {

		public GameObject spawnObject;
		public int nrOfSpawns;
		public Action<GameObject> OnObjSpawn;

		void Start () {
			GetComponentInParent<PickController>().OnMouseDown += HandleMouseDown;
		}

		void HandleMouseDown () {
			if(nrOfSpawns > 0) {
				nrOfSpawns--;
				GameObject go = Instantiate(spawnObject, transform.position, Quaternion.identity);
				if(OnObjSpawn != null) {
					OnObjSpawn(go);
				}
			}
		}
	}
}
