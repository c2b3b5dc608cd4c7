/*
 * Moves this object to the target's world position plus offset every frame, caching both
 * transforms once in Start.
 */
using UnityEngine;

public class ModelLock : MonoBehaviour
{
	private Transform cachedTransform;
	private Transform trgCachedTransform;
	
	public Vector3 offset;
	[HideInInspector] public Vector3 offset_original;
	
	private Vector3 p;
	
	public GameObject target;
	
	void Start()
	{
		cachedTransform = transform;
		trgCachedTransform = target.transform;
		
		offset_original = offset;
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so the target has already moved this frame.
	/// </summary>
	void LateUpdate()
	{
		p = trgCachedTransform.position;
		
		p += offset;
		
		cachedTransform.position = p;
	}
}
