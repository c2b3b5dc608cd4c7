using UnityEngine;

public class Spinner : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Turns clockwise at 180 degrees per second.
        transform.Rotate(0, 0, -Time.deltaTime * 180f);
    }
}
