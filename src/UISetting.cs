/*
 * Runs a settings panel. RefreshContent copies the more-games count, the current language flag,
 * the sound and music state and a rotating left banner ad onto the panel's widgets. It runs on
 * entry, and again on each language change or AdManager download event while the panel is entered.
 * The tap handlers act on AudioManager, UIManager, SystemPorting or the ad URLs. Each refresh that
 * shows a banner advances adIndex, and the play button depends on that to open the URL of the
 * banner on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISetting : BasePanel {
    public Sprite[] languageSprites;
    public Image languageImage;
    public GameObject soundOn;
    public GameObject soundOff;
    public GameObject musicOn;
    public GameObject musicOff;
    public GameObject leftAd;
    public Image leftAdImage;
    public GameObject objMoreGames;
    public GameObject objMoreGamesTips;
    public Text textTips;

    public override void OnEnter()
    {
        base.OnEnter();
        RefreshContent();

        // These handlers are added on every OnEnter and removed in OnExit.
        Language.languageChangeAction += RefreshContent;
        AdManager.OndownLoad += RefreshContent;
    }

    public override void OnExit()
    {
        base.OnExit();
        Language.languageChangeAction -= RefreshContent;
        AdManager.OndownLoad -= RefreshContent;
    }

    public override void RefreshContent()
    {
        UIMoreGames.UpdateMoreCount();
        textTips.text = AdManager.moreGameCount + "";
        // The count text is written either way; only its badge object is hidden when the count is
        // zero or below.
        if (AdManager.moreGameCount > 0)
        {
            objMoreGamesTips.SetActive(true);
        }
        else
        {
            objMoreGamesTips.SetActive(false);
        }
        
        // currentLanguage is treated as 1-based: language 1 shows languageSprites[0], so it must
        // lie between 1 and the array length.
        languageImage.sprite = languageSprites[Language.currentLanguage - 1];
        if (AudioManager.Instance.IsSoundOn())
        {
            soundOn.SetActive(true);
            soundOff.SetActive(false);
        }
        else {
            soundOn.SetActive(false);
            soundOff.SetActive(true);
        }

        if (AudioManager.Instance.IsMusicOn())
        {
            musicOn.SetActive(true);
            musicOff.SetActive(false);
        }
        else
        {
            musicOn.SetActive(false);
            musicOff.SetActive(true);
        }

        

        if (AdManager.Instance.isLeftLoaded)
        {
            int count = AdManager.Instance.leftAdSprite.Count;
            leftAd.SetActive(true);
            // The modulo wraps the rotation: with 3 sprites, successive refreshes show sprites 0,
            // 1, 2, 0 and so on.
            leftAdImage.sprite = AdManager.Instance.leftAdSprite[adIndex % count];
            // Incremented after display, so adIndex is one past the banner on screen and the play
            // button reads the one before it.
            adIndex++;
        }
        else {
            leftAd.SetActive(false);
        }
    }

    /// <summary>
    /// Not reset in OnEnter or OnExit, so the banner rotation carries on between visits instead of
    /// restarting.
    /// </summary>
    int adIndex = 0;

    public void OnButtonSoundTadped() {
        // Flips the stored setting, then rereads it for the on/off icons instead of assuming the
        // new value.
        AudioManager.Instance.SetSound(!AudioManager.Instance.IsSoundOn());
        AudioManager.Instance.PlayEffect("button_taped");
        if (AudioManager.Instance.IsSoundOn())
        {
            soundOn.SetActive(true);
            soundOff.SetActive(false);
        }
        else
        {
            soundOn.SetActive(false);
            soundOff.SetActive(true);
        }
    }

    public void OnButtonMusicTadped()
    {
        AudioManager.Instance.SetMusic(!AudioManager.Instance.IsMusicOn());
        AudioManager.Instance.PlayEffect("button_taped");
        if (AudioManager.Instance.IsMusicOn())
        {
            musicOn.SetActive(true);
            musicOff.SetActive(false);
        }
        else
        {
            musicOn.SetActive(false);
            musicOff.SetActive(true);
        }
    }

    public void OnButtonLanguageTadped() {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UILanguage);
    }

    public void OnButtonRemoveAdsTadped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        SystemPorting.BuyItem(10);
    }

    public void OnButtonMoreGamesTadped() {
        AudioManager.Instance.PlayEffect("button_taped");
        // With a positive count the in-game list opens; otherwise the request goes to the Android
        // side as a message.
        if (AdManager.moreGameCount > 0)
        {
            UIManager.Instance.OpenPanel(UIPanelType.UIMoreGames);
        }
        else
        {
            SystemPorting.SendMesseageToAndroid(SystemPorting.ANDROID_MSG_SHOW_MORE);
        }
    }

    public void OnButtonPlayGameTadped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        int count = AdManager.Instance.leftAdSprite.Count;
        // Adding count before subtracting one keeps the index non-negative: with 3 banners and
        // adIndex 0 this gives (0 + 2) % 3 = 2. The sprite count is used to index leftAdUrl, so
        // the URLs must be stored one per sprite, in the same order.
        Application.OpenURL(AdManager.Instance.leftAdUrl[(adIndex + count - 1) % count]);
    }

    

    public void OnButtonHelpTadped() {
        AudioManager.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIHelp);
    }

    public void OnButtonShareTadped() {
        AudioManager.Instance.PlayEffect("button_taped");
        SystemPorting.SendMesseageToAndroid(SystemPorting.ANDROID_MSG_SHARE);
    }

    void Start () {
	
	}
	
	void Update () {
	
	}
}
