/*
 * Applies one sorting layer and order to the renderer on this object and on every descendant,
 * recursively. It does this at Start and, outside play mode, on every Update so that inspector
 * edits show at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ForceSortLayer : MonoBehaviour
{
	public int layerorder;

	public string sortLayer = "Default";

	private void Start()
	{
		SetSortLayer(transform);
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			SetSortLayer(transform);
		}
	}

	private void SetSortLayer(Transform root)
	{
		Renderer rend = root.GetComponent<Renderer>();
		if (rend != null)
		{
			rend.sortingLayerName = sortLayer;
			rend.sortingOrder = layerorder;
			if (rend.sharedMaterials != null)
			{
				for (int i = 0; i < rend.sharedMaterials.Length; i++)
				{
					// This writes to shared materials, so any renderer using the same material
					// also gets this queue; a layerorder of 5 gives a queue of 10005.
					rend.sharedMaterials[i].renderQueue = layerorder + 10000;
				}
			}
		}
		for (int j = 0; j < root.childCount; j++)
		{
			SetSortLayer(root.GetChild(j));
		}
	}
}
