using UnityEngine;

public class Descaler : MonoBehaviour {
	private Vector3 startScale;
	// Use this for initialization
	void Start () {
		// This keeps the local scale the object starts with.
		startScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
