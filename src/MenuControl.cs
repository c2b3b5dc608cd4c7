using UnityEngine;

public class MenuControl : MonoBehaviour
{
	public static bool isTwoImages;
	public static bool showSuccessfulText;

	/// <summary>
	/// The two-photo button: the next edits take two photos and merge them.
	/// </summary>
	public void SelectTwoImages()
	{
		isTwoImages = true;
	}
}
