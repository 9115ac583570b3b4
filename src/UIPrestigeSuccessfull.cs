/*
 * Plays the prestige-success screen. It shows the building title and its multiplier before and
 * after, fires a coin burst that credits coins, and closes itself after two seconds. The building
 * comes from UIPrestige's static fields, so this panel shows whatever that panel last used. The
 * coin flights run as coroutines on GameUIController.currentInstance, whose goldPos is their
 * target, so their lifetime follows that object rather than this panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIPrestigeSuccessfull : BasePanel
{
    public Text textTitel;
    public Text textFromTimes;
    public Text textToTimes;
    public static int cashType = 0;
    public static int building;
    /// <summary>
    /// Set by the exit button and read only by ClosePanel.
    /// </summary>
    bool bExit = false;
    public GameObject goldPrefab;

    private GameObject goldPos = null;
    /// <summary>
    /// Coins credited per landed coin, and the number of coins. ShowGold sets them to 10 and 20
    /// before use.
    /// </summary>
    int goldAddTimes = 10;
    int goldGoCount = 5;
    /// <summary>
    /// Base step in seconds for the coin timings.
    /// </summary>
    float interval = 0.2f;
    public GameObject goldAddEffect;
    public Transform startPos;

    public override void OnEnter()
    {
        base.OnEnter();
        RefreshContent();
        StartCoroutine(ShowGold(200));

        // Auto-close after two seconds, regardless of the coin flights, which run longer.
        Invoke("Close", 2.0f);
    }

    void Close()
    {
        OnCloseAnimationFinshied();
        Debug.Log("UISuccessful CloseDDD");
    }

    public IEnumerator ClosePanel()
    {
        // Waits in 0.1 second steps, up to 30 steps (about 3 s). After the exit tap it stops at
        // the first step where i exceeds 10, so the earliest close is after 12 steps, about 1.2 s.
        for (int i = 0; i < 30; i++)
        {
            yield return new WaitForSeconds(0.1f);
            if (bExit)
            {
                if (i > 10)
                {
                    break;
                }
            }
        }
        OnCloseButtonTaped();
    }

    public void OnButtonShouldExitTaped()
    {
        bExit = true;
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        // The building comes from UIPrestige, and the previous and current multipliers are shown
        // as the before and after values.
        cashType = UIPrestige.cashType;
        building = UIPrestige.building;
        int prevTimes = DataManager.Instance.GetBuidingPrevPrestigeTimes(cashType, building);
        int toTimes = DataManager.Instance.GetBuidingPrestigeTimes(cashType, building);
        textFromTimes.text = prevTimes + "X";
        textToTimes.text = toTimes + "X";

        textTitel.text = UIPrestige.GetTitleString(cashType, building);
    }

    void Start()
    {

    }

    void Update()
    {

    }


    public IEnumerator ShowGold(int coins)
    {
        yield return new WaitForSeconds(0.25f);
        goldPos = GameUIController.currentInstance.goldPos;
        goldGoCount = 20;
        goldAddTimes = 10;

        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_show");
        GameObject[] golds = new GameObject[goldGoCount];
        //generate gold coin
        for (int i = 0; i < goldGoCount; i++)
        {
            golds[i] = Instantiate(goldPrefab);
            golds[i].transform.SetParent(startPos.parent);
            golds[i].transform.localPosition = startPos.localPosition + new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), -30);
            golds[i].transform.localScale = Vector3.one * 1.3f;
       
            // SetParent keeps the world position by default, so a coin stays where it was placed
            // while moving into goldPos's parent space.
            golds[i].transform.SetParent(goldPos.transform.parent);

            float targetY = golds[i].transform.localPosition.y + Random.Range(-190, 190);
            float targetX = golds[i].transform.localPosition.x + Random.Range(-190, 190);
            float targetZ = golds[i].transform.localPosition.z;
            golds[i].transform.DOLocalMove(new Vector3(targetX, targetY, targetZ), 0.5f).Play();
            golds[i].transform.DOLocalRotate(new Vector3(360, 0, 0), Random.Range(0.4f, 0.3f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        }

        // Started in reverse order, but each coin's delay depends only on its index.
        for (int i = golds.Length - 1; i >= 0; i--)
        {
            GameUIController.currentInstance.StartCoroutine(AddGold(golds[i], i));
        }

        yield return new WaitForSeconds(1.0f + (goldGoCount * interval));
    }

    /// <summary>
    /// Each coin waits index × 0.02 + 0.5 s (coin 19 waits 0.88 s), kills its scatter tweens and
    /// backs off 1.01 units from the target over 0.2 s. After a further 0.2 s it flies to goldPos
    /// over 1 s with an ease-in. After 1.2 s it is destroyed and 10 coins are added, so twenty
    /// coins add 200 in total.
    /// </summary>
    IEnumerator AddGold(GameObject goldTemp, int index)
    {
        //delay after generate
        yield return new WaitForSeconds((index * interval / 10) + 0.5f);
        //gold generate animation
        goldTemp.transform.DOKill();


        Vector3 offset = (goldPos.transform.position - goldTemp.transform.position).normalized * 1.01f;

        goldTemp.transform.DOMove(goldTemp.transform.position - offset, interval).Play();
        goldTemp.transform.DOMove(goldPos.transform.position + new Vector3(0, 0, -5), interval * 5).SetEase(Ease.InQuad).Play().SetDelay(interval);
        goldTemp.transform.DOLocalRotate(new Vector3(360, 0, 0), Random.Range(0.4f, 0.8f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        yield return new WaitForSeconds(interval * 6);

        Destroy(goldTemp);
        DataManager.Instance.ChangeCoinsCount(goldAddTimes);
        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");


        GameObject effect = Instantiate(goldAddEffect);
        effect.transform.position = goldPos.transform.position;

        // The collect effect removes itself after 0.5 s.
        Destroy(effect, 0.5f);
    }
}
