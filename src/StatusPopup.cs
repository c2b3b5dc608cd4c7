/*
 * A MonoBehaviour whose Start and Update hooks are both empty, so it does nothing.
 */
using UnityEngine;

public class StatusPopup : MonoBehaviour {
	void Start () {
		
	}
	
	void Update () {
		
	}
}
