/*
 * Fetches text or images from a URL into a Pipe that callers poll until ready is true. Each fetch
 * runs as a coroutine on this instance. Download first looks for file_name in the temporary cache
 * and, unless forced, reads it by extension. Otherwise it downloads, keeps images as a texture and
 * centred sprite, and writes the bytes or text to the cache. DownloadAdvert always downloads and
 * caches nothing. On a network error only error is filled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Downloader : MonoBehaviour {
	/// <summary>
	/// Shared by caller and coroutine. Outputs stay null until filled, and ready is set after them,
	/// even on error.
	/// </summary>
	public class Pipe{
		public string outputText = null;
		public Texture2D outputTexture = null;
		public Sprite outputSprite = null;
		public string error = null;
		public bool ready = false;
	}

	public static string Cache_path;
	public static Downloader instance;

	static Dictionary<string, int> cd;
	void Awake(){
		instance = this;
		Cache_path = Application.temporaryCachePath;
	}

	public IEnumerator coDownload(Pipe p, string url, string file_name, bool forceDownload = false){
		string f_path = Cache_path + "/" + file_name;
		if (forceDownload == false && System.IO.File.Exists (f_path)) {
			System.IO.FileInfo f = new System.IO.FileInfo (f_path);
			// A cached file with any other extension fills no output but still ends ready.
			switch (f.Extension) {
			case ".txt":
				p.outputText = System.IO.File.ReadAllText (f_path);
				break;
			case ".png":
				{
					// LoadImage replaces the 1x1 size. PNG keeps alpha with ARGB32, while JPEG
					// uses RGB24.
					Texture2D t = new Texture2D (1, 1, TextureFormat.ARGB32, false, true);
					t.LoadImage (System.IO.File.ReadAllBytes (f_path));
					p.outputTexture = t;
					// Centred, as freshly downloaded sprites are.
					p.outputSprite = Sprite.Create (t, new Rect (0.0f, 0.0f, t.width, t.height), new Vector2 (0.5f, 0.5f));
				}
				break;
			case ".jpg":
				{
					Texture2D t = new Texture2D (1, 1, TextureFormat.RGB24, false, true);
					t.LoadImage (System.IO.File.ReadAllBytes (f_path));
					p.outputTexture = t;
					p.outputSprite = Sprite.Create (t, new Rect (0.0f, 0.0f, t.width, t.height), new Vector2 (0.5f, 0.5f));

				}
				break;
			}
			// A cache hit becomes ready only after this 0.1 second wait.
			yield return new WaitForSeconds (0.1f);
		} else {
			WWW www = new WWW (url);
			yield return www;
			if (www.error == null) {
				// WWW gives an 8-pixel-wide placeholder texture for data that is not an image, so
				// that case is treated as text. Each read of www.texture makes a new texture, so it
				// is read once, and the placeholder is released.
				Texture2D tex = www.texture;
				if (tex != null && tex.width != 8) {
					// The raw bytes are cached under file_name whatever its extension, so a later
					// cache read depends on that name ending in .png or .jpg.
					SaveTextureToFile (www.bytes, file_name);
					p.outputSprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
					p.outputTexture = tex;
				} else if (www.text != null) {
					Destroy (tex);
					System.IO.File.WriteAllText (f_path, www.text);
					p.outputText = www.text;
				}
			} else {
				p.error = www.error;
			}
			www.Dispose ();
		}
		p.ready = true;
	}
	public IEnumerator coDownloadAdvert(Pipe p, string url){
		WWW www = new WWW (url);
		yield return www;
		if (www.error == null) {
			Texture2D tex = www.texture;
			if (tex != null && tex.width != 8) {
				p.outputSprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, tex.width, tex.height), new Vector2 (0.5f, 0.5f));
				p.outputTexture = tex;
			} else if (www.text != null) {
				Destroy (tex);
				p.outputText = www.text;
			}
		} else {
			p.error = www.error;
		}
		p.ready = true;
		www.Dispose ();
	}
	public Pipe DownloadAdvert(string url){
		Pipe p = new Pipe ();
		StartCoroutine (coDownloadAdvert (p, url));
		return p;
	}
	/// <summary>
	/// Needs Awake to have set Cache_path, and this object must be active to run the coroutine.
	/// </summary>
	public Pipe Download(string url, string file_name, bool force = false){
		Pipe p = new Pipe ();
		StartCoroutine (coDownload (p, url, file_name, force));
		return p;
	}

	public void SaveTextureToFile (byte[] texture, string fileName){
		string filePath = Cache_path + "/" + fileName;
		//Save Files
		System.IO.File.WriteAllBytes (filePath, texture);
	}
	public byte[] LoadTextureFromFile (string fileName){
		string filePath = Cache_path + "/" + fileName;
		//Open Files
		return System.IO.File.ReadAllBytes (filePath);
	}
}
