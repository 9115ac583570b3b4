using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Counts coin video ads watched per day and rewards each one. The daily count is stored in
/// PlayerPrefs and tied to the day of year; RefreshContent resets it when that day changes and
/// shows progress toward five on the slider. VideoWatched adds one watch: the fifth of the day
/// grants a 10x booster for five minutes, followed 2.5 s later by coins. Every other watch grants
/// coins only.
/// </summary>
public class WatchAd : MonoSingleton<WatchAd>
{
    public Slider slider;
    
    public void OnButtonWatchTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        // show video ad
        SystemPorting.OpenVideoAd(11);
    }

    int GetLastWatchDay()
    {
        return PlayerPrefs.GetInt("last_watch_day", 0);
    }
    void SetLastWatchDay(int day)
    {
        PlayerPrefs.SetInt("last_watch_day", day);
    }

    int GetWatchTimes()
    {
        return PlayerPrefs.GetInt("video_watch_times_coin", 0);
    }
    void SetWatchTimes(int times)
    {
        PlayerPrefs.SetInt("video_watch_times_coin", times);
    }

    public void RefreshContent()
    {
        System.DateTime dateTime = TimeManager.Instance.dateTime;

        // A stored day different from today resets the count to zero and records today. Only the
        // day-of-year number is compared.
        if (GetLastWatchDay() == dateTime.DayOfYear)
        {
            int times = GetWatchTimes();
            if (times < 5)
            {
                // Progress toward five watches: three watches show 0.6. From five on, the slider
                // stays full.
                slider.value = (float)times / 5;
            }
            else
            {
                slider.value = 1;
            }
        }
        else
        {
            SetWatchTimes(0);
            SetLastWatchDay(dateTime.DayOfYear);
            slider.value = 0;
        }
    }

    public void VideoWatched()
    {
        // A new day since the last refresh starts the count again before this watch is added.
        RefreshContent();
        int times = GetWatchTimes();
        times++;

        SetWatchTimes(times);

        // 10X
        // 给奖励
        if (times == 5)
        {
            StartCoroutine(Show10xBooster());
        }
        else
        {
            AddCoinsAndShow();
        }
        // Runs again so the slider shows the new count.
        RefreshContent();
    }

    void AddCoinsAndShow()
    {
        // Coin amounts scale with shop item 7, relative to 30. With a value of 30 the scale is 1,
        // so rolls give 3–9 coins 60% of the time, 10–14 coins 25%, and 8–29 coins 15%. The
        // integer Random.Range excludes its upper bound.
        float scale = UIShopCoins.itemsCoins[7] / 30.0f;
        int coin;

        int random = Random.Range(0, 100);
        if (random < 60) { coin = Random.Range((int)(3* scale), (int)(10* scale)); }
        else if (random < 85) { coin = Random.Range((int)(10 * scale), (int)(15 * scale)); }
        else { coin = Random.Range((int)(8 * scale), (int)(30 * scale)); }

        UISuccessful.title = MultiLanguage.GetLanguageStringById(316);
        UISuccessful.content = coin + " " + MultiLanguage.GetLanguageStringById(19);
        UISuccessful.type = UISuccessfullType.Coin;
        UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);

        // Coins are credited after the success panel is opened.
        DataManager.Instance.ChangeCoinsCount(coin);
    }

    IEnumerator Show10xBooster()
    {
        UISuccessful.title = MultiLanguage.GetLanguageStringById(316);
        UISuccessful.content = "10x " + MultiLanguage.GetLanguageStringById(258) + " 5m";
        UISuccessful.type = UISuccessfullType.Boost10x;
        UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
        // Grants one 5-minute 10x booster. The 2.5 s wait below lets that panel show before the
        // coin reward replaces it.
        BoosterDataManager.Instance.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_5M);

        yield return new WaitForSeconds(2.5f);
        
        AddCoinsAndShow();
    }
    
    // Use this for initialization
    void Start()
    {
        RefreshContent();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
