/*
 * Shows the loading screen: it picks localized texts, refreshes the manager models and loads the
 * game scene in the background. Scene activation is held until the progress bar is full and
 * network time is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// 游戏加载页面
/// </summary>
public class Loading : MonoBehaviour
{
    AsyncOperation async;
    public Slider slider;
    public Text textLoading;
    public Text textTips;
    float progressValue = 0f;
    float wait = 0f;
    // Use this for initialization
    void Start()
    {
    DataMangagerStore.Init();
	textLoading.text = MultiLanguage.GetLanguageStringById(89)+"...";
	textTips.text = MultiLanguage.GetLanguageStringById(93+UnityEngine.Random.Range(0, 6));
        StartCoroutine("LoadScene");
    StoreManagerModel.Instance.RefreshList();
    ElevatorManagerModel.Instance.RefreshList();
    WarehouseManagerModel.Instance.RefreshList();
	SystemPorting.SendProgress (0);
    }

    IEnumerator LoadScene()
    {
        async = SceneManager.LoadSceneAsync("scene_game");
        async.allowSceneActivation = false;
        float timeSpend = 0f;
        float maxValue = 0.7f;
        DataUtil.GetLayerData();
        while (!async.isDone)
        {
            yield return new WaitForSeconds(0.03f);
            // The bar can only creep up by 0.01 per pass, even if the real load runs ahead.
            wait += 0.01f;
            // The wait above and the frame after it.
            timeSpend += 0.03f + Time.deltaTime;
            progressValue = Math.Min(wait,async.progress);
            if (TimeManager.Instance.isNetworkTimeReady)
            {
                maxValue = 1f;
            }else{
                maxValue = 0.8f;
            }
            // Dividing by 0.7 fills the bar once both wait and load progress reach 0.7; e.g. wait
            // 0.35 with progress 0.9 shows 0.5. Without network time the bar stops at 0.8.
            slider.value = Math.Min(maxValue, progressValue/0.7f);
            // After about 20 seconds the tip switches to a red warning text.
            if (timeSpend > 20f)
            {
		    textTips.text = MultiLanguage.GetLanguageStringById(90);
		    textTips.color = new Color(1, 0, 0, 1);
            }else{
		    textTips.color = new Color(1, 1, 1, 1);
            }
            if (slider.value >= 0.99 && TimeManager.Instance.isNetworkTimeReady)
            {
                async.allowSceneActivation = true;
            }
            yield return null;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
