using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the recent photos (oldimg0.png to oldimg6.png in the cache, newest in slot 0) and opens
/// the star of the day's picture in the editor.
/// </summary>
public class ImageLoader : MonoBehaviour
{
	public static ImageLoader Instance;

	public GameObject processing;

	void Awake()
	{
		Instance = this;
	}

	public void SaveTexture(Texture2D texture, int slot)
	{
		File.WriteAllBytes(string.Format(Application.temporaryCachePath + "/oldimg{0}.png", slot), texture.EncodeToPNG());
	}

	public void LoadStarDayImage()
	{
		processing.SetActive(false);
		EditTool.selectedTexture = StarDay.img.texture;
		SceneManager.LoadScene("EditingScene");
	}
}
