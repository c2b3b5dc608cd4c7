// The daily rewards' jobs: the daily lols and the seven-day calendar.
using System;
using System.Linq;
using Bonus;
using UnityEngine;
using Xunit;

public class DailyTests : AppTest
{
    /// <summary>
    /// Sets the lol balance before the app starts, waits out the splash, clicks its start button
    /// and allows two seconds, so the daily jobs have run before any test checks them.
    /// </summary>
    static void Start(int lols = 50)
    {
        PlayerPrefs.SetInt("lols", lols);
        Run("wait 3", "click SplashPage.LoadNext", "wait 2");
    }

    [Fact]
    public void DailyLolTopsUpToEight()
    {
        Start(3);
        // Starting from 3 lols, the daily prize adds 5 to reach 8, and the reward popup shows that
        // amount.
        Assert.Equal((8, "+5", true), (Find<ShopManager>().lols, PhotoSelector.Instance.rewardPopupText.text, PhotoSelector.Instance.rewardPopup.activeSelf));
    }

    [Fact]
    public void DailyLolOncePerDayAndNotAtEight()
    {
        Start(8);
        // At 8 lols nothing is given and prev_daily stays empty. After dropping to 3, the first
        // GetPrize restores 8 and a second one on the same day gives nothing.
        Assert.Equal("", PlayerPrefs.GetString("prev_daily"));
        Find<ShopManager>().ModLols(-5);
        DailyLol.Instance.GetPrize();
        Assert.Equal(8, Find<ShopManager>().lols);
        Find<ShopManager>().ModLols(-5);
        DailyLol.Instance.GetPrize();
        Assert.Equal(3, Find<ShopManager>().lols);
    }

    static MenuDailyBonus Open(int daysAgo, int idx)
    {
        // daily_prize_dt holds the time of the last claim. A daysAgo of 0 leaves the stored value
        // as it is.
        if (daysAgo > 0) PlayerPrefs.SetString("daily_prize_dt", DateTime.Now.AddDays(-daysAgo).ToString());
        PlayerPrefs.SetInt("prev_daily_idx", idx);
        // Closing and then reopening rebuilds the calendar from the prefs that were just set.
        Run("close DailyBonus", "open DailyBonus");
        return Find<MenuDailyBonus>();
    }

    /// <summary>
    /// Today's slot is the index of the first background that shows current_daily_spr, or -1 if
    /// none does.
    /// </summary>
    static int Today(MenuDailyBonus b) => Array.FindIndex(b.bg_sprites, s => s.sprite == b.current_daily_spr);

    [Fact]
    public void CalendarShowsStreakAndGivesThePrize()
    {
        Start();
        var b = Open(1, 0);
        // A claim yesterday at index 0 makes slot 1 today, marks slot 0 as got, and shows the
        // later slots as "?".
        Assert.Equal(1, Today(b));
        Assert.Equal(b.got_daily_bg_spr, b.bg_sprites[0].sprite);
        Assert.All(b.prize_texts.Skip(2), t => Assert.Equal("?", t.text));
        Assert.True(b.get_prize_button.activeSelf);

        Run("click MenuDailyBonus.GetPrize");
        // The claim stores today's slot and date, and adds one lol, taking 50 to 51.
        Assert.Equal(1, PlayerPrefs.GetInt("prev_daily_idx"));
        Assert.Equal(DateTime.Now.Date, DateTime.Parse(PlayerPrefs.GetString("daily_prize_dt")).Date);
        Assert.True(b.reward.activeSelf && PhotoSelector.Instance.rewardPopup.activeSelf);
        Assert.Equal(("+1000", false), (b.prize_texts[2].text, b.get_prize_button.activeSelf));
        Assert.Equal(51, ShopManager.Instance.lols);

        Run("close DailyBonus", "open DailyBonus");
        // Opening the calendar again on the same day offers no claim button.
        Assert.False(b.get_prize_button.activeSelf);
        Run("click MenuDailyBonus.Back", "wait 0.1");
        Assert.True(PhotoSelector.Instance.photoSelector.activeSelf);
        // Back returns to the photo selector, and by then the calendar object is gone.
        Assert.Null(Find<MenuDailyBonus>());
    }

    [Fact]
    public void CalendarRestartsAfterAGapAndWrapsAfterTheSeventh()
    {
        Start();
        // With the date left as stored, or with a claim two days ago, the streak restarts at 0. A
        // claim yesterday at index 6 wraps to 0, and one at index 3 goes on to 4.
        Assert.Equal(0, Today(Open(0, 3)));
        Assert.Equal(0, Today(Open(2, 3)));
        Assert.Equal(0, Today(Open(1, 6)));
        Assert.Equal(4, Today(Open(1, 3)));
        // Without network, the claim leaves prev_daily_idx at 3.
        Application.internetReachability = NetworkReachability.NotReachable;
        Run("click MenuDailyBonus.GetPrize");
        Assert.Equal(3, PlayerPrefs.GetInt("prev_daily_idx"));
    }
}
