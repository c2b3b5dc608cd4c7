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
		cachedTransform = base.transform;
		radius = base.transform.lossyScale.x / 15f;
		newPos = cachedTransform.position;
	}

	private void Update()
	{
		// Each frame steps radius units in the current angle's direction, so the circle's size
		// depends on the frame rate. Clear resets only the angle, not the position.
		timeCounter += Time.deltaTime * 4f;
		newPos.x += Mathf.Cos(timeCounter) * radius;
		newPos.y += Mathf.Sin(timeCounter) * radius;
		cachedTransform.position = newPos;
	}

	public void Clear()
	{
		timeCounter = 0f;
	}
}
