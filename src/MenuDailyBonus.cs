using UnityEngine;
using System;

/// <summary>
/// Shows a seven-day login reward calendar. The current day index and the date of the last claim
/// are kept in PlayerPrefs.
/// </summary>
public class MenuDailyBonus : MonoBehaviour {

	/// <summary>
	/// Each entry is "&lt;amount&gt;_&lt;COINS|GEMS&gt;". GetPrize and SetupDailyBonus split it on
	/// '_' and parse the left part as an int.
	/// </summary>
	private string[] prizes_to_give = new string[7]{"500_COINS","1_GEMS","1000_COINS","3_GEMS","2000_COINS","6_GEMS","10_GEMS"};
	public TextMesh[] days_texts;
	public GameObject get_prize_button;
	public TextMesh[] prize_texts;
	//index of the current daily bonus day.
	private int prev_idx;
	//This is fetched from UnbiasedTime as the "current" date.
	private DateTime world_time = DateTime.MinValue;
	//If the user has already gotten today's prize, it is set to true.
	private bool prize_got;
	public SpriteRenderer[] gems_coins;
	public SpriteRenderer[] bg_sprites;
	public Sprite current_daily_spr;
	public Sprite future_daily_spr;
	public Sprite got_daily_bg_spr;
	public Sprite got_daily_spr;
	public Color32 current_day_color;
	///This is the last date, and time, that the user has gotten paid.
	private DateTime daily_prize_dt;
	public GameObject reward;

	[HideInInspector]
	public GameObject main;

	void OnEnable () {
		//Get the DateTime we got the prize.
		daily_prize_dt = DateTime.MinValue;
		string daily_prize_dt_str = PlayerPrefs.GetString ("daily_prize_dt");
		if (!String.IsNullOrEmpty (daily_prize_dt_str)) {
			daily_prize_dt = DateTime.Parse (daily_prize_dt_str);
			// The claim date is moved to 00:00:01 on its day, so the difference counts calendar
			// days. For example, a claim at 23:50 Monday checked at 00:10 Tuesday gives Days = 1,
			// not 0.
			daily_prize_dt = new DateTime (daily_prize_dt.Year, daily_prize_dt.Month, daily_prize_dt.Day, 0, 0, 1, DateTimeKind.Local);
		}

		//Get current time.
		world_time = DateTime.MinValue;

		//Current index from previously logging.
		prev_idx = PlayerPrefs.GetInt ("prev_daily_idx", 0);

		//If the user has already gotten a prize, we wont show get prize button.
		prize_got = false;

		//Get day from current time, and calculate how many days have past from the daily_prize.
		//If more than 1 day, reset back to post 0.
		//If it's just one day, increase by 1.
		//Else, he already got that prize so draw the <3
		world_time = UnbiasedTime.Instance.Now();
		// If no time is available, the index stays as saved and prize_got stays false. A negative
		// difference also changes neither.
		if (world_time != DateTime.MinValue) {
			TimeSpan difTime = world_time.Subtract (daily_prize_dt);
			int dayDif = difTime.Days;
			// The first run has a claim date of MinValue, so dayDif is huge and the streak starts
			// at day 0. Any gap of two or more days also restarts it.
			if (dayDif >= 1) {
				if (dayDif > 1) {
					//Resest back to 0.
					prev_idx = 0;
				} else if (dayDif == 1) {
					prev_idx += 1;
					// After the seventh day the streak wraps back to the first.
					if (prev_idx >= prizes_to_give.Length) {
						//Resest back to 0.
						prev_idx = 0;
					}
				}
			} else if (dayDif == 0) {
				//User already got this day's prize.
				prize_got = true;
			}
		}
			
		SetupDailyBonus ();
	}

	//Called when user presses 'get prize' button.
	private void GetPrize() {
		if (Util.IsInternetConnection ()) {
			//Get current time.
			world_time = UnbiasedTime.Instance.Now();
			if (world_time != DateTime.MinValue) {
				// "_"[0] is the char '_'. int.Parse throws if the amount part is not numeric.
				string[] s = prizes_to_give[prev_idx].Split("_"[0]);
				int prize_amt = int.Parse (s[0]);
				// The app keeps one currency, lols: coins and gems are both paid in it.
				ShopManager.Instance.ModLols (prize_amt);
				reward.gameObject.SetActive (true);


				if(s[1] == "GEMS") {
					//Switch to reward page.
					PhotoSelector.Instance.rewardPopup.SetActive(true);
				}
				// This is set before the redraw below so the claim button hides and the next day's
				// amount is revealed.
				prize_got = true;


				//Save index previously used.
				PlayerPrefs.SetInt ("prev_daily_idx", prev_idx);

				//Save current DateTime as the day prize was given.
				PlayerPrefs.SetString ("daily_prize_dt", UnbiasedTime.Instance.Now().ToString ());

				PlayerPrefs.Save();


				//Setup to remove this.
				SetupDailyBonus ();
			}
		}
	}

	/// <summary>
	/// bg_sprites, gems_coins and prize_texts need at least days_texts.Length entries. days_texts
	/// may have at most 7, since prizes_to_give is indexed by i.
	/// </summary>
	private void SetupDailyBonus() {
		Vector3 tempVec = Vector3.zero;
		for (int i = 0; i < days_texts.Length; i++) {
			//Special setup for each day we got.
			if (i < prev_idx) {
				bg_sprites [i].sprite = got_daily_bg_spr;
				gems_coins [i].sprite = got_daily_spr;
				tempVec = gems_coins [i].transform.localPosition;
				tempVec.x = 0.0f;
				gems_coins [i].transform.localPosition = tempVec;
				prize_texts [i].gameObject.SetActive (false);
			} else if (i == prev_idx) {
				//Special setup for current day.
				bg_sprites [i].sprite = current_daily_spr;
				days_texts [i].color = current_day_color;
				//If already got, show <3 item.
				if(prize_got) {
					prize_texts [i].gameObject.SetActive (false);
					get_prize_button.SetActive (false);
					gems_coins [i].sprite = got_daily_spr;
					tempVec = gems_coins [i].transform.localPosition;
					tempVec.x = 0.0f;
					gems_coins [i].transform.localPosition = tempVec;
				}
			} else {
				//Future days.
				bg_sprites [i].sprite = future_daily_spr;
				// Only the day after a claimed day shows its amount. Every other future day shows
				// "?".
				if (prize_got && (i - 1) == prev_idx) {
					string[] s = prizes_to_give[i].Split("_"[0]);
					prize_texts [i].text = "+"+s[0];
					tempVec = prize_texts [i].transform.localPosition;
					// The text moves left so the coin or gem icon fits beside it.
					tempVec.x = -0.4f;
					prize_texts [i].transform.localPosition = tempVec;
					gems_coins [i].gameObject.SetActive (true);
				} else {
					prize_texts [i].text = "?";
					tempVec = prize_texts [i].transform.localPosition;
					tempVec.x = 0.0f;
					prize_texts [i].transform.localPosition = tempVec;
					gems_coins [i].gameObject.SetActive (false);
				}
			}
		}//for
	}//Setup

	/// <summary>
	/// main is hidden from the Inspector, so it must be assigned in code before this runs.
	/// </summary>
	private void Back() {
		main.SetActive (true);
		Destroy (this.gameObject);
	}
}
