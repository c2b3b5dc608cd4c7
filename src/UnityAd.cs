/*
 * Keeps one Unity Ads helper alive across scenes and shows default or rewarded videos. Awake
 * destroys any later copy, and Start initializes the service only for the copy that is kept. Each
 * show call reports its result string to the given object through an AdClosed message.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAd : MonoBehaviour {

	public static UnityAd instance;

	GameObject adclosed;

	void Awake(){
		//Singleton
		if (instance != null) {
			GameObject.Destroy(gameObject);
			Debug.Log("ShowAd: destroy duplicated");
			return; 
		} else {
			GameObject.DontDestroyOnLoad(gameObject);
		}        
		instance = this;

	}

	// Use this for initialization
	void Start () {
		if (instance == this)
		{
			instance = this;
			Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID", false);
		}
	}

	/// <summary>
	/// Sets ShowAdmob.hide before the video and clears it in the callback. adclosed is a single
	/// field read when the callback runs, so a later show call redirects an earlier callback's
	/// message.
	/// </summary>
	public void ShowAdReward(GameObject from){
		ShowAdmob.hide = true;
		adclosed = from;
		Advertisement.Show ("rewardedVideo", new ShowOptions () {
			resultCallback = result => {
				ShowAdmob.hide = false;
				Debug.Log (result.ToString ());
				if (adclosed != null) adclosed.SendMessage("AdClosed", result.ToString());
			}
		});
	}

	public void ShowAdSimple(GameObject from = null){
		adclosed = from;
		Advertisement.Show ("defaultZone", new ShowOptions () {
			resultCallback = result => {
				ShowAdmob.hide = false;
				Debug.Log (result.ToString ());
				if (adclosed != null) adclosed.SendMessage("AdClosed", result.ToString());
			}
		});
	}

	public bool hasAdSimple(){
		return Advertisement.IsReady ("defaultZone");
	}

	public bool hasAdRewarded(){
		return Advertisement.IsReady ("rewardedVideo");
	}

	public bool isShowing(){
		return Advertisement.isShowing;
	}
}
