using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 免费领取金币界面控制组件
/// </summary>
public class FreeCoins : MonoBehaviour
{
    /// <summary>
    /// 保存倒计时文本
    /// </summary>
    public Text textCountDown;

    /// <summary>
    /// 保存领取文本
    /// </summary>
    public Text textCollect;

    /// <summary>
    /// 保存tips文本
    /// </summary>
    public GameObject objTips;

    /// <summary>
    /// 保存领取按钮
    /// </summary>
    public Button buttonCollect;

    /// <summary>
    /// 获取上次收集时间 
    /// </summary>
    /// <returns>The last collect time.</returns>
    static long GetLastCollectTime()
    {
        // The ticks are stored as a string because PlayerPrefs has no long type. A missing key
        // gives 0, and a non-numeric stored value makes long.Parse throw.
        return long.Parse(PlayerPrefs.GetString("free_coins_collect", "0"));
    }

    /// <summary>
    /// 判断当前是否可以领取
    /// </summary>
    /// <returns><c>true</c>, if collect was caned, <c>false</c> otherwise.</returns>
    public static bool CanCollect()
    {
        bool canCollect = false;
        long lastCollectTime = GetLastCollectTime();
        // Zero ticks is DateTime.MinValue, so a first-time player has a huge gap and can collect
        // at once.
        System.DateTime oldDate = new System.DateTime(lastCollectTime);

        System.DateTime newDate = TimeManager.Instance.dateTime;
        // The wait must be strictly longer than 1800 seconds (30 minutes).
        if (newDate.Subtract(oldDate).TotalSeconds > 1800.0d)
        {
            canCollect = true;
        }
        return canCollect;
    }

    /// <summary>
    /// 设置上次收集时间 
    /// </summary>
    void SetLastCollectTime()
    {
        System.DateTime newDate = TimeManager.Instance.dateTime;
        // Saved with TimeManager's clock so both ends of the comparison use the same source.
        PlayerPrefs.SetString("free_coins_collect", "" + newDate.Ticks);
    }

    /// <summary>
    /// 刷新领取内容
    /// </summary>
    void RefreshContent()
    {
        long lastCollectTime = GetLastCollectTime();
        System.DateTime oldDate = new System.DateTime(lastCollectTime);

        System.DateTime newDate = TimeManager.Instance.dateTime;

        // 初次领取或已超过30分钟
        if (lastCollectTime == 0 || newDate.Subtract(oldDate).TotalSeconds > 1800.0d)
        {
            objTips.SetActive(true);
            textCollect.gameObject.SetActive(true);
            textCountDown.gameObject.SetActive(false);
            buttonCollect.interactable = true;
            return;
        }
        // Truncates toward zero. For example, 1000.7 seconds elapsed leaves 799.3, then 799, which
        // shows "13:19". If the stored time is later than now, the countdown goes above 30:00.
        int totalSecond = (int)(1800.0d - newDate.Subtract(oldDate).TotalSeconds);
        int minute = totalSecond / 60;
        int second = totalSecond % 60;
        objTips.SetActive(false);
        textCollect.gameObject.SetActive(false);
        textCountDown.gameObject.SetActive(true);
        // Pads each part to two digits, so 5 minutes 3 seconds shows "05:03".
        string sMinute = (minute < 10) ? "0" + minute : "" + minute;
        string sSecond = (second < 10) ? "0" + second : "" + second;
        textCountDown.text = sMinute + ":" + sSecond;
        buttonCollect.interactable = false;
    }

    #region Messages
    /// <summary>
    /// This handler itself does not check CanCollect. Collecting is gated by buttonCollect staying
    /// non-interactable during the countdown, which the refresh right after the collect starts.
    /// </summary>
    public void OnButtonCollectTaped()
    {
        // 按钮音效
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // 设置领取时间为现在
        SetLastCollectTime();
        RefreshContent();
        // 添加金币
        int coinsCount = UIShopCoins.itemsCoins[6];
        UISuccessful.title = MultiLanguage.GetLanguageStringById(316);
        UISuccessful.content = coinsCount + " " + MultiLanguage.GetLanguageStringById(19);
        UISuccessful.type = UISuccessfullType.Coin;
        UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
        DataManager.Instance.ChangeCoinsCount(coinsCount);
    }

    #endregion

    // Use this for initialization
    void Start()
    {
        RefreshContent();
        // InvokeRepeating looks the method up by name, so renaming RefreshContent stops the
        // updates without an error. The first call comes after 1 second, then every second until
        // OnDestroy cancels it.
        InvokeRepeating("RefreshContent", 1.0f, 1.0f);
    }

    void OnDestroy()
    {
        CancelInvoke("RefreshContent");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
