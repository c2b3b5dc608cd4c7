/*
 * Grants a daily top-up of lols. Once per second it polls an unbiased clock until the clock
 * returns a real time, then calls GetPrize once. GetPrize compares that time with the last grant
 * date stored in PlayerPrefs under "prev_daily". If a day has passed and the player holds fewer
 * than eight lols, it adds the shortfall and shows the reward popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bonus
{
    public class DailyLol : MonoBehaviour
    {
        /// <summary>
        /// Static, so after one successful check no instance polls again during the session.
        /// </summary>
        protected static bool _needTimer = true;
        public static DailyLol Instance;

        private float _timer;

        private DateTime _worldTime;

        // Use this for initialization
        protected void Start()
        {
            Instance = this;

            if (Util.IsInternetConnection())
                UnbiasedTime.Instance.Now();
        }

        protected void Update()
        {
            if (_needTimer)
            {
                if (_timer >= 1f)
                {
                    // DateTime.MinValue means the time is not yet available, so polling continues
                    // every second.
                    if (UnbiasedTime.Instance.Now() != DateTime.MinValue)
                    {
                        GetPrize();
                        _needTimer = false;
                    }
                    _timer = 0;
                }

                _timer += Time.deltaTime;
            }
        }


        public void GetPrize()
        {
            _worldTime = UnbiasedTime.Instance.Now();
            if (_worldTime != DateTime.MinValue)
            {
                var prev = DateTime.MinValue;
                if (PlayerPrefs.GetString("prev_daily", string.Empty).Length > 0)
                    prev = DateTime.Parse(PlayerPrefs.GetString("prev_daily", string.Empty), System.Globalization.CultureInfo.InvariantCulture);

                // With no stored date, prev stays MinValue and the first run qualifies; with 5
                // lols, 3 are added.
                if (_worldTime.Subtract(prev).Days >= 1 && ShopManager.Instance.lols < 8)
                {
                    int lols = Mathf.Clamp(8 - ShopManager.Instance.lols, 0, 8);
                    ShopManager.Instance.ModLols(lols);

                    // Storing 00:00:01 of the claim day allows the next grant from that time on
                    // the following calendar day, not 24 hours after the claim.
                    var start = new DateTime(_worldTime.Year, _worldTime.Month, _worldTime.Day, 0, 0, 1, DateTimeKind.Local);
                    PlayerPrefs.SetString("prev_daily", start.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    PhotoSelector.Instance.rewardPopupText.text = string.Format("+{0}", lols);
                    PhotoSelector.Instance.rewardPopup.SetActive(true);
                }
            }
        }
    }
}
