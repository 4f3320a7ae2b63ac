using UnityEngine;

public class SphereMirror : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		// Flips U only, so the texture appears mirrored sideways, e.g. u 0.25 becomes 0.75.
		Vector2[] uv = transform.GetComponent<MeshFilter>().mesh.uv;
		for (int i = 0; i < uv.Length; i++)
			uv[i] = new Vector2(1 - uv[i].x, uv[i].y);
		transform.GetComponent<MeshFilter>().mesh.uv = uv;
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
