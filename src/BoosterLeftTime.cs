/*
 * Shows the shortest remaining booster time as a countdown on a set of UI objects, refreshed once
 * per second. GetMinBoosterTime scans the eight booster types and keeps the smallest positive
 * value. When checkVideo is set, it also includes the video booster for the current cash type and
 * building. RefreshContent shows that time when there is one. Otherwise it shows an infinity sign
 * for an active 2x income offer, or for the idle cash offer when checkIdle is set. When none
 * applies it hides the objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterLeftTime : MonoBehaviour
{
    public GameObject[] objsLeftTime;

    public Text textLeftTime;

    public bool checkIdle = false;
    public bool checkVideo = false;

    public float GetMinBoosterTime()
    {
        float minTime = 0;
        // Zero means no active timer yet, so the first positive time replaces it before Mathf.Min
        // runs. For example, times 120 and 45 give 45, and no active booster returns 0.
        for (int i = 0; i < 8; i++)
        {
            BOOSTER_TYPE boosterType = (BOOSTER_TYPE)i;
            float boosterLeft = (float)BoosterDataManager.Instance.GetBoosterLeftTime(boosterType);
            if (boosterLeft > 0)
            {
                if (minTime == 0)
                {
                    minTime = boosterLeft;
                }
                minTime = Mathf.Min(boosterLeft, minTime);
            }
        }

        int cashType = DataManager.Instance.GetCurrentCashType();
        int building = DataManager.Instance.GetCurrentBuilding();
        float videoLeft = (float)TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(cashType, building);
        // The video booster counts only when checkVideo is enabled on this instance.
        if (videoLeft > 0 && checkVideo)
        {
            if (minTime == 0)
            {
                minTime = videoLeft;
            }
            minTime = Mathf.Min(videoLeft, minTime);
        }

        return minTime;
    }

    // Use this for initialization
    void Start()
    {
        RefreshContent();

        // The repeat names the method by string, so renaming RefreshContent stops the refresh
        // without an error; OnDestroy cancels it by the same name.
        InvokeRepeating("RefreshContent", 1, 1);
    }

    void OnDestroy()
    {
        CancelInvoke("RefreshContent");
    }

    void RefreshContent()
    {
        float minTime = GetMinBoosterTime();
        if(minTime >0)
        {
            for (int i = 0; i < objsLeftTime.Length; i++)
            {
                objsLeftTime[i].SetActive(true);
            }
            textLeftTime.text = Utility.GetTimeSting(minTime, false);
            textLeftTime.fontSize = 17;
        }
        else if(UIIncomeOffer.Is2xIncome())
        {
            for (int i = 0; i < objsLeftTime.Length; i++)
            {
                objsLeftTime[i].SetActive(true);
            }
            textLeftTime.text = "∞";
            textLeftTime.fontSize = 30;
        }
        else if(checkIdle && UIIdleCashOffer.Is2xIncome())
        {
            for (int i = 0; i < objsLeftTime.Length; i++)
            {
                objsLeftTime[i].SetActive(true);
            }
            textLeftTime.text = "∞";
            textLeftTime.fontSize = 30;
        }
        else
        {
            for (int i = 0; i < objsLeftTime.Length; i++)
            {
                objsLeftTime[i].SetActive(false);
            }
        }
    }
}
