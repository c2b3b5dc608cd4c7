/*
 * Star-rating popup: enabling it resets to four stars, SelectStar changes the count, and Rate or
 * Never both store the rated flag and hide the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupRate : MonoBehaviour
{	
	public Image[] stars;
	
	private int starnum;
	
	void OnEnable()
	{
		starnum = 4;
		
		Refresh();
	}
	
	void Refresh()
	{
		for(int i = 0; i < stars.Length; ++i)
		{
			// Star i shows only when i < starnum, e.g. starnum 3 shows stars 0–2.
			stars[i].gameObject.SetActive(i < starnum);
		}
	}
	
	public void SelectStar(int id)
	{
		starnum = id;
		
		Refresh();
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
	
	public void Rate()
	{
		// Four or more stars open the rate URL; fewer start a feedback email.
		if (starnum >= 4)
		{
			Application.OpenURL(Constants.RATE_APP_URL);
		}
		else
		{
			AndroidSocialGate.SendMail("Feedback", "Tell us, why you don't like the game.", "Problem report", Constants.EMAIL_LOW_RATE_ME, null);
		}
		
		PlayerPrefs.SetInt("rated", 1);
		PlayerPrefs.Save();
		
		PhotoSelector.Instance.RateMePopup.SetActive(false);
	}
	
	public void Never()
	{
		PlayerPrefs.SetInt("rated", 1);
		PlayerPrefs.Save();
		
		PhotoSelector.Instance.RateMePopup.SetActive(false);
	}
}
