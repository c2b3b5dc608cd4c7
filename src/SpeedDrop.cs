using UnityEngine;

/// <summary>
/// Holds where the last tap on the photo landed.
/// </summary>
public class SpeedDrop : MonoBehaviour
{
	public static SpeedDrop Instance;
	public Vector3 headPos;

	void Awake()
	{
		Instance = this;
	}
}
