using UnityEngine;

public class FaceRotator : MonoBehaviour
{
	private float timeCounter;

	private float x;

	private float y;

	private float z;

	private Transform cachedTransform;

	private float radius;

	private Vector3 newPos;

	private void Start()
	{
		cachedTransform = transform;
		radius = transform.lossyScale.x / 15f;
		newPos = cachedTransform.position;
	}

	private void Update()
	{
		// The face circles its start position, newPos, at radius, whatever the frame rate; Clear
		// restarts the angle.
		timeCounter += Time.deltaTime * 4f;
		cachedTransform.position = newPos + new Vector3(Mathf.Cos(timeCounter) * radius, Mathf.Sin(timeCounter) * radius, 0f);
	}

	public void Clear()
	{
		timeCounter = 0f;
	}
}
