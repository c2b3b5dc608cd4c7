/*
 * Makes a short-lived bubble drift upward with a random sideways jitter and sway along a randomly
 * scaled right axis, and destroys it after one second.
 */
using UnityEngine;

public class BubbleWrapper : MonoBehaviour {

	private Vector3 axis;
	private Vector3 pos;
	private Vector3 dir;
	private float timeFromStart;
	public float MoveSpeed = 0.005f;

	public float frequency = 0.5f;
	public float magnitude = 0.5f;

	// Use this for initialization
	void Start () {
		pos = transform.position;
		Destroy (gameObject, 1.0f);
		axis = transform.right;

		axis *= Random.Range(0.1f, 0.5f);
		frequency = Random.Range (0.01f, 0.05f);
	}
	
	// Update is called once per frame
	void Update () {
		timeFromStart += Time.deltaTime;

		pos += (transform.up + axis * Random.Range (0.5f, 2.5f)) * Time.deltaTime * MoveSpeed;
		// The sine sway is added on top of the drifting base position instead of being accumulated
		// into it.
		transform.position = pos + axis * Mathf.Sin (timeFromStart * frequency) * magnitude;
	}
}
