/*
 * Scales the object uniformly by screen aspect relative to 16:9; at 4:3, fullhdsize 7 becomes
 * 5.25.
 */
using UnityEngine;

public class AutoResizer : MonoBehaviour {

	public float fullhdsize = 7f;

	// Use this for initialization
	void Start () {
		Debug.Log("width: " + Screen.width);

			float size = (float)Screen.width / Screen.height / 1.7777778f;
			fullhdsize *= size;
			gameObject.transform.localScale = Vector3.one * fullhdsize;
	}
}
