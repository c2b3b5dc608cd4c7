/*
 * When grab is set, it renders the main camera into rTex after this camera renders, copies the
 * pixels into a new RGB24 texture and passes it to the share action picked by trg's name. The
 * camera target and the active RenderTexture are restored, and grab is cleared so each request
 * takes one shot.
 */
using UnityEngine;

public class ScreenshotCam : MonoBehaviour {

	public bool grab = false;
	public GameObject trg;
	Texture2D tex;
	public RenderTexture rTex;

    void OnPostRender()
	{
		if(grab)
		{
			Camera cam=Camera.main;
			cam.targetTexture=rTex;
			cam.Render();


			// ReadPixels reads from RenderTexture.active, so rTex is made active and the previous
			// target is restored afterwards.
			RenderTexture old_rt = RenderTexture.active;
		
			// A fresh texture per grab; PostScreenshot destroys it after sharing.
			tex=new Texture2D(rTex.width,rTex.height,TextureFormat.RGB24,false);
			RenderTexture.active=rTex;
			tex.ReadPixels(new Rect(0,0,rTex.width,rTex.height),0,0);
			tex.Apply();
			RenderTexture.active=old_rt;
			grab=false;
			cam.targetTexture=null;

			PostScreenshot();
		}
	}
	
	void PostScreenshot()
	{
		if(trg.name == "btn_facebook")
		{
			UM_ShareUtility.FacebookShare(GetText(), tex);
		}
		else if(trg.name == "btn_twitter")
		{
			UM_ShareUtility.TwitterShare(GetText(), tex);
		}
		else if(trg.name == "btn_instagram")
		{
			UM_ShareUtility.InstagramShare(GetText(), tex);
		}
		else if(trg.name == "btn_save")
		{
			ShareSave(tex);
		}
		else if(trg.name == "btn_more")
		{
			UM_ShareUtility.ShareMedia(string.Empty, GetText(), tex);
		}
		// Saving shows its own popup instead of marking the share finished.
		if (trg.name != "btn_save") ShareMenu.share_finished = true;
		Destroy(tex);
	}



	void ShareSave(Texture2D otex)
	{
		// The image is saved under this GameObject's name.
		SA.Common.Pattern.Singleton<AndroidCamera>.Instance.SaveImageToGallery(otex, name);
		ProgressMonitor.inshare = false;
		PlayerPrefs.Save();

		PhotoSelector.Instance.SavePopup.SetActive (true);
	}
	
	/// <summary>
	/// Picks the message by system language, with Russian, Ukrainian and Belarusian sharing one
	/// text. Every message gets the same link appended.
	/// </summary>
	string GetText()
	{
		string st = string.Empty;
		switch(Application.systemLanguage)
		{
		case SystemLanguage.French:
			st = "Change ton visage avec celui de ta star préférée, et ecoute le parler, super drole SWAP FACE TALKING";
			break;
		case SystemLanguage.Spanish:
			st = "Cambia tu cara con esta de tu famoso favorito y mira tu cara hablar, divertido estupendo !! SWAP FACE TALKING";
			break;
		case SystemLanguage.Italian:
			st = "Cambia la tua faccia con uno di tua star preferita, e ascoltarlo parlare, super divertente SWAP FACE TALKING";
			break;
		case SystemLanguage.German:
			st = "Ändern Sie Ihr Gesicht mit Ihrer Lieblingsstar, und höre ihm zu reden, super lustig SWAP FACE TALKING";
			break;
		case SystemLanguage.Russian:
		case SystemLanguage.Ukrainian:
		case SystemLanguage.Belarusian:
			st = "Смените свое лицо знаменитостью и посмотрим на вас с SWAP FACE TALKING, так смешно с SWAP FACE TALKING";
			break;
		case SystemLanguage.Portuguese:
			st = "Mude o seu rosto com uma de sua estrela favorita, e ouvi-lo falar, grande diversão!! SWAP FACE TALKING";
			break;
		default:
			st = "Swap your photo with celebrity and LET'S SEE YOU WITH SWAP FACE TALKING, so funny with SWAP FACE TALKING app";
			break;
		}
		return st + " http://www.apps.example/swapfacetalking/";
	}
}
