/*
 * Whatever the container receives has its rotation reset to zero and its scale reset to one.
 */
using UnityEngine;

namespace Zalmera
{
	public class OxygenMaskReceive : MonoBehaviour
	{
		private Container con;
		// Use this for initialization
		void Start () {
			con = GetComponent<Container>();
			con.OnReceivedObject += HandleReceivedObject;
		}

		void HandleReceivedObject (PickController pc)
		{
			pc.transform.eulerAngles = Vector3.zero;
			pc.transform.localScale = Vector3.one;
		}
	}
}
