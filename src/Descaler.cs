using UnityEngine;

public class Descaler : MonoBehaviour {
	private Vector3 str;
	// Use this for initialization
	void Start () {
		// This keeps the local scale the object starts with.
		str = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
