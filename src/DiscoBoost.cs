/*
 * Drives a boost meter, a slider that fills as hearts arrive and drains during a boost while
 * flying coins pay out cash. The slider stays between 0.2 and 0.88. At 0.88 a free boost is
 * available; below that a boost costs 50 coins. OnButtonBoostTaped sets isDiscoing and starts
 * ShowCashAnimation, and Update drains the slider until 0.2 ends the boost. RefreshContent matches
 * the visible objects to isDiscoing and the slider value after each change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class DiscoBoost : MonoBehaviour
{
    public GameObject objDisco;
    public GameObject objMask;
    public GameObject objButtonBoost;
    public GameObject objBoostCoins;
    public GameObject objBoostFree;
    public Slider slider;
    public Image sliderHandle;
    public Sprite[] spritesHandle;

    public StoreController storeController;
    /// <summary>
    /// While true, Update drains the slider and AddExpToBoost ignores incoming hearts.
    /// </summary>
    public bool isDiscoing;

    public GameObject heartPrefab;
    public GameObject cashPrefab;

    public GameObject goldAddEffect;

    public Transform transformCashParent;

    public void OnButtonBoostTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // A full meter gives a free boost. Otherwise 50 coins are charged; if the balance is too
        // low, ChangeCoinsCount opens the coin shop and returns false, and the boost stays off.
        if (slider.value >= 0.88f)
        {
            if (FloorStoreOpenMananger.openLayerCount > 1)
            {
                SystemPorting.SendMesseageToAndroid(9);
            }

            isDiscoing = true;
        }
        else
        {
            if (DataManager.Instance.ChangeCoinsCount(-50))
            {
                isDiscoing = true;
                // A paid boost jumps the meter to full, so its drain lasts as long as a free one.
                slider.value = 0.88f;
            }
        }

        if (isDiscoing)
        {
            // Stops any fill tween still moving the slider so it does not work against the drain
            // in Update.
            slider.DOKill();
            StartCoroutine(ShowCashAnimation(5));
        }
        RefreshContent();
    }

    public void AddExpToBoost()
    {
        if (!isDiscoing)
        {
            StartCoroutine(AddExpEffect());
        }
        
    }

    IEnumerator AddExpEffect()
    {
        GameObject go = Instantiate(Resources.Load("UIPanel/ParticleHeart")) as GameObject;
        go.transform.SetParent(sliderHandle.transform.parent, false);
        go.transform.localPosition = sliderHandle.transform.localPosition;
        go.name = "ParticleHeart";
        // Each heart batch adds 0.07, capped at full: 0.85 becomes 0.88, not 0.92. The one-second
        // tween ends before the wait below runs RefreshContent.
        float value = Mathf.Min(0.88f,slider.value + 0.07f);
        slider.DOValue(value, 1.0f);

        yield return new WaitForSeconds(1f);
        Destroy(go,0.1f);
        RefreshContent();
    }

    void RefreshContent()
    {
        if (isDiscoing)
        {
            objDisco.SetActive(true);
            objMask.SetActive(true);
            objButtonBoost.SetActive(false);
            sliderHandle.gameObject.SetActive(false);
        }
        else
        {
            objDisco.SetActive(false);
            objMask.SetActive(false);
            objButtonBoost.SetActive(true);
            sliderHandle.gameObject.SetActive(true);
        }

        // Any value above full is clamped back to 0.88 here.
        if (slider.value >= 0.88f)
        {
            objBoostFree.SetActive(true);
            objBoostCoins.SetActive(false);
            slider.value = 0.88f;
        }
        else
        {
            objBoostFree.SetActive(false);
            objBoostCoins.SetActive(true);
        }

        // spritesHandle needs at least three sprites: one for below 0.3, one for below 0.55, and
        // one for the rest.
        if(slider.value < 0.3f)
        {
            sliderHandle.sprite = spritesHandle[0];
        }else if( slider.value < 0.55f)
        {
            sliderHandle.sprite = spritesHandle[1];
        }else
        {
            sliderHandle.sprite = spritesHandle[2];
        }
    }

    void Start()
    {
        // 0.2 is the empty level, the same floor at which Update stops a boost.
        slider.value = 0.2f;
        RefreshContent();
    }

    void Update()
    {
        if (isDiscoing)
        {
            // At 0.065 per second, a full meter drains from 0.88 to 0.2 in about 10.5 seconds.
            slider.value -= Time.deltaTime * 0.065f;
            if (slider.value <= 0.2f)
            {
                slider.value = 0.2f;
                isDiscoing = false;
                RefreshContent();
            }
        }
    }

    /// <summary>
    /// Each heart is first parented like startPos so its local position copies startPos, then moved
    /// under the slider's parent; SetParent keeps the world position by default, so the heart stays
    /// in place on screen. It bursts to a random offset within 100 units while scaling up, then
    /// flies to the slider, taking 2.02 seconds in all. The 2.52-second wait covers that before the
    /// hearts are destroyed and the meter is filled once for the whole batch.
    /// </summary>
    public IEnumerator ShowHeartAnimation(int heartCount, Transform startPos)
    {
     
        
        GameObject[] heartList = new GameObject[heartCount];
        for (int i = 0; i < heartCount; i++)
        {
            heartList[i] = Instantiate(heartPrefab);
            heartList[i].name = "Heart";
            heartList[i].transform.SetParent(startPos.parent);
            heartList[i].transform.localPosition = startPos.localPosition;
            heartList[i].transform.localScale = Vector3.zero;
            heartList[i].transform.SetParent(slider.transform.parent);

            float localY = heartList[i].transform.localPosition.y + Random.Range(-100, 100);
            float localX = heartList[i].transform.localPosition.x + Random.Range(-100, 100);
            float localZ = heartList[i].transform.localPosition.z;

            Sequence sequence = DOTween.Sequence();
            sequence.Append(heartList[i].transform.DOLocalMove(new Vector3(localX, localY, localZ), 0.66f));
            sequence.Join(heartList[i].transform.DOScale(1.3f, 0.66f));
            sequence.Append(heartList[i].transform.DOLocalMove(slider.transform.localPosition, 1.36f));
            sequence.OnComplete(() =>
                {
                    MonoSingleton<AudioManager>.Instance.PlayEffect("heart_to_target");
                });
        }

        yield return new WaitForSeconds(2.52f);

        for (int i = 0; i < heartCount; i++)
        {
            Destroy(heartList[i]);
        }
        AddExpToBoost();
        RefreshContent();
    }

    /// <summary>
    /// Runs five waves whatever count is. In each wave, count coins jump in place and then fly to
    /// the cash counter, and each arrival pays storeController.lastOutPut into the current cash
    /// type, so five waves of 5 pay out 25 times. Flight times grow by 0.05 s per coin, so with 5
    /// coins the last lands at 1.0 s, inside the 1.05-second wait before the coins are destroyed.
    /// One wave takes 2.36 s, five about 11.8 s.
    /// </summary>
    public IEnumerator ShowCashAnimation(int count)
    {
        for(int k = 0; k < 5; k++)
        {
            GameObject[] cashList = new GameObject[count];
            for(int i = 0; i < count; i++)
            {
                cashList[i] = Instantiate(cashPrefab);
                cashList[i].name = "Cash";
                cashList[i].transform.SetParent(transformCashParent);
                cashList[i].transform.localPosition = new Vector3(Random.Range(-250, 250), Random.Range(-150, -20), 0) ;
                cashList[i].transform.localScale = Vector3.one * 0.39f;

                float localY = cashList[i].transform.localPosition.y + Random.Range(0, 100);
                float localX = cashList[i].transform.localPosition.x + Random.Range(-100, 100);
                float localZ = cashList[i].transform.localPosition.z;
                cashList[i].transform.DOLocalJump(new Vector3(localX, localY, localZ), 100f, 2, 1.3f).SetEase(Ease.Linear);
            }

            yield return new WaitForSeconds(1.31f);

            Transform transformCash = GameUIController.currentInstance.cashPos.transform;
            for (int i = 0; i < count; i++)
            {
                // Reparenting before the move puts the coin in the counter's local space, so the
                // counter's localPosition is a valid target.
                cashList[i].transform.SetParent(transformCash.parent);

                cashList[i].transform.DOLocalMove(transformCash.localPosition, 0.8f + i * 0.05f).OnComplete(() =>
                {
                    MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");
                    GameObject goldEffect = Instantiate(goldAddEffect);
                    goldEffect.transform.position = transformCash.position;
                    Destroy(goldEffect,0.5f);
                    DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), storeController.lastOutPut);
                });
            }
            

            yield return new WaitForSeconds(1.05f);

            for (int i = 0; i < count; i++)
            {
                Destroy(cashList[i]);
            }
            RefreshContent();
        }
    }
}
