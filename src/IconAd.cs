/*
 * Runs an ad slot that fetches a list of icon and store links. Each icon is loaded from a local
 * PNG cache, or downloaded and then cached. The icons are ordered by fewest recorded clicks, and
 * the shown icon rotates every 45 seconds. Coroutines run on the TimeManager and GameUIController
 * objects rather than on this one. Click counts live in PlayerPrefs keyed by link, and each click
 * opens the link and refreshes the shown icon's tip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IconAd : MonoBehaviour {


    /// <summary>
    /// Static, so it counts OnEnable calls across all instances.
    /// </summary>
    public static int enterLevelSceneCount = 0;
    public GameObject slot;
    string URL = "http://ads.example/ad/get_games_from_cocos2d.php?id=0&lang=zh";
    List<string> adURL = new List<string>();
    List<string> adIcon = new List<string>();
   
    /// <summary>
    /// adLoadedURL and adLoadedIcon are parallel lists: entry i of one pairs with entry i of the
    /// other, because both are always added to and rebuilt together.
    /// </summary>
    public List<string> adLoadedURL = new List<string>();
    public List<Sprite> adLoadedIcon = new List<Sprite>();

	private float timer;//时间
    private int index;
    public Image adImage;
    public GameObject tip;

    private void OnEnable()
    {
        enterLevelSceneCount++;
    }

    void Start () {
        slot.SetActive(false);
        TimeManager.Instance.StartCoroutine(LoadURL());
	}

    void Update()
    {
        timer += Time.deltaTime;
        // Every 45 seconds the index moves to the next loaded icon and wraps to 0. With nothing
        // loaded it stays 0, and ShowAD returns early.
        if (timer > 45)
        {
            timer = 0;
            index++;
            if(index >= adLoadedIcon.Count)
            {
                index = 0;
            }
            ShowAD();
        }
    }

    IEnumerator LoadURL()
    {
        WWW www = new WWW(URL);
        yield return www;
        // The response is split on '*'. Pieces containing "http:" become icon links and pieces
        // containing "market:" become store links, both in response order, so the two lists pair
        // by position. A piece containing both goes into both lists.
        string[] wwwText = www.text.Split('*');
        for (int i = 0; i < wwwText.Length; i++)
        {
            if (wwwText[i].Contains("http:"))
            {
                adIcon.Add(wwwText[i]);
            }
            if (wwwText[i].Contains("market:"))
            {
                adURL.Add(wwwText[i]);
            }
        }

        GameUIController.currentInstance.StartCoroutine(LoadSprite());

    }
    IEnumerator LoadSprite()
    {
        // Each icon goes with the store link at the same place; icons past the last link are skipped.
        for (int i = 0; i < Mathf.Min(adIcon.Count, adURL.Count); i++)
        {
            Sprite sprite = null;
            Texture2D texture = null;
            string iconFileName = GetIconFileName(adURL[i]);
            WWW localLoad = null;
            if (iconFileName != null)
            {
                localLoad = new WWW("file:///" + Application.persistentDataPath + iconFileName);
                yield return localLoad;
            }
            // The cached file is tried first. If there is no usable file name or the local load
            // reports an error, the icon is downloaded instead.
            if (localLoad != null && localLoad.error == null)
            {
                texture = localLoad.texture;//从WWW中取出加载好的图片
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);//texture转化sprite
                adLoadedIcon.Add(sprite);
                adLoadedURL.Add(adURL[i]);
            }
            else
            {
                WWW onlineLoad = new WWW(adIcon[i]);
                yield return onlineLoad;
                if (onlineLoad.error == null)
                {
                    texture = onlineLoad.texture;//从WWW中取出加载好的图片
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);//texture转化sprite
                    adLoadedIcon.Add(sprite);
                    adLoadedURL.Add(adURL[i]);

                    // A downloaded icon is saved as PNG under persistentDataPath, so the next run
                    // loads it from disk. Without a file name, the icon is still used but not
                    // cached.
                    if (iconFileName != null)
                    {
                        string file = Application.persistentDataPath + iconFileName;
                        byte[] bytes = texture.EncodeToPNG();
                        System.IO.File.WriteAllBytes(file, bytes);
                    }
                }
            }
        }

        RankSprite();
        ShowAD();
    }

    //本地缓存图标的文件名，id不是单纯文件名时返回null
    private static string GetIconFileName(string url)
    {
        // The id is the text after the first '=' and before any second one. For example, a link
        // ending in "?id=abc" gives "ADIcon----abc.png".
        string id = url.Split('=')[1];
        if (id.Length == 0
            || id.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0
            || id.IndexOf('/') >= 0
            || id.IndexOf('\\') >= 0
            || id.Contains(".."))
        {
            return null;
        }
        return "ADIcon----" + id + ".png";
    }



    //按照点击次数排列
    private void RankSprite()
    {
        // Selection sort by click count: each pass moves the least-clicked remaining pair to the
        // end of the rebuilt lists, and ties keep the earlier entry. Counts 3, 0, 0 give the order
        // second, third, first.
        List<string> url = new List<string>(adLoadedURL);
        List<Sprite> icon = new List<Sprite>(adLoadedIcon);
        adLoadedURL.Clear();
        adLoadedIcon.Clear();

        while (url.Count > 0)
        {
            int minIndex = 0;
            for (int i = 1; i < url.Count; i++)
            {
                if (GetClickADCount(url[i]) < GetClickADCount(url[minIndex]))
                {
                    minIndex = i;
                }
            }
            adLoadedURL.Add(url[minIndex]);
            adLoadedIcon.Add(icon[minIndex]);
            url.Remove(url[minIndex]);
            icon.Remove(icon[minIndex]);
        }
    }

    //获得广告点击次数
    public int GetClickADCount(string url)
    {
        // A missing key reads as 0, so links that were never clicked rank first and show the tip.
        return PlayerPrefs.GetInt("ADIcon" + url);
    }

    //点击
    public void ButtonClickAD(string url)
    {
        Application.OpenURL(url);
        // The count rises after the link opens, so the ShowAD call below hides this icon's tip.
        PlayerPrefs.SetInt("ADIcon" + url, GetClickADCount(url) + 1);
        ShowAD();
    }

    //显示广告
    public void ShowAD()
    {
        // Returns before touching the slot when nothing is loaded, so the slot stays hidden from
        // Start until the first icon is ready.
        if (adLoadedURL.Count == 0 || index >= adLoadedURL.Count)
        {
            return;
        }
        slot.SetActive(true);
        tip.SetActive(GetClickADCount(adLoadedURL[index]) == 0);
        adImage.sprite = adLoadedIcon[index];
        // Clearing first leaves a single handler after repeated calls. The handler reads index
        // when tapped, so it opens whichever icon is current at that moment.
        adImage.GetComponent<Button>().onClick.RemoveAllListeners();
        adImage.GetComponent<Button>().onClick.AddListener(()=> {
            ButtonClickAD(adLoadedURL[index]);
        });  
        
    }



}
