using UnityEngine;

[ExecuteInEditMode]
public class ForceSortLayer : MonoBehaviour
{
	public int layerorder;

	public string sortLayer = "Default";

	private void Start()
	{
		SetSortLayer(base.transform);
	}

	private void Update()
	{
		// In the editor, this reapplies every frame so inspector edits show immediately.
		if (!Application.isPlaying)
		{
			SetSortLayer(base.transform);
		}
	}

	private void SetSortLayer(Transform root)
	{
		Renderer component = root.GetComponent<Renderer>();
		if (component != null)
		{
			component.sortingLayerName = sortLayer;
			component.sortingOrder = layerorder;
			// sharedMaterials are shared assets, so every renderer using them gets this queue.
			if (component.sharedMaterials != null)
			{
				for (int i = 0; i < component.sharedMaterials.Length; i++)
				{
					// The queue is layerorder + 10000.
					component.sharedMaterials[i].renderQueue = layerorder + 10000;
				}
			}
		}
		// The settings recurse into every descendant.
		for (int j = 0; j < root.childCount; j++)
		{
			SetSortLayer(root.GetChild(j));
		}
	}
}
