/*
 * Plays the collect reward. On entry it shows the amount from the static cashToAdd in the currency
 * cashType, then sprays 20 coin images that fly to the cash counter, and pays the amount once when
 * coin 19's flight ends. Callers must set both statics before opening the panel. The per-coin
 * flights run as coroutines on GameUIController.currentInstance, and Close fires two seconds after
 * entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UICollectSuccessful : BasePanel
{

    public static int cashType;//货币类型
    /// <summary>
    /// Set by the caller before OpenPanel. OnEnter copies it into goldAddTimes.
    /// </summary>
    public static BigNum cashToAdd = null;

    public Text textCash;//显示领取的钱的文本
    public Image imageBigContent;
    public Image imageCash;

    public static int building;

    private bool bExit = false;

    private BigNum goldAddTimes;

    public GameObject goldPrefab;
    private Transform goldPos;
    /// <summary>
    /// Starts at 5, but OnEnter sets it to 20. The payout check in AddGold looks for index 19.
    /// </summary>
    private int goldGoCount = 5;
    /// <summary>
    /// Base step in seconds for coin delays, flight time and the wait before each coin is
    /// destroyed.
    /// </summary>
    private float interval = 0.2f;
    public GameObject goldAddEffect;

    public Transform startPos;


    public override void OnEnter()
    {
        base.OnEnter();

        RefreshContent();

        // Must be set before ShowGold starts, because it sizes the coin array.
        goldGoCount = 20;

        goldAddTimes = cashToAdd;

        textCash.text = cashToAdd.GetStringForShow() + " " + MultiLanguage.GetLanguageStringById(91);

        StartCoroutine(ShowGold());

        // Closes through OnCloseAnimationFinshied after 2 seconds, whatever state the coin
        // animation is in.
        Invoke("Close", 2f);
    }

    void Close()
    {
        OnCloseAnimationFinshied();

        Debug.Log("UISuccessful CloseDDD");
    }

    /// <summary>
    /// 播放硬币动画
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowGold()
    {
        //点击领取金币的按钮，面板区闪光，若是最先开始闪亮的面板，则在闪光之前的0.25s内播放
        yield return new WaitForSeconds(0.25f);

         goldPos = GameUIController.currentInstance.cashPos.transform;

        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_show");
        GameObject[] golds = new GameObject[goldGoCount];

        for (int i = 0; i < goldGoCount; i++)
        {
            golds[i] = Instantiate(goldPrefab);
            golds[i].GetComponent<Image>().sprite = CashBigIcon.GetCashSprite(cashType);
            // Placed in startPos's parent space with a random integer offset on x and y, then
            // moved under the cash counter's parent. SetParent keeps the world position during
            // that move.
            golds[i].transform.SetParent(startPos.parent);

            golds[i].transform.localScale = Vector3.one * 0.39f;
            golds[i].transform.localPosition = startPos.localPosition +
                                                    new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), -30f);
            golds[i].transform.SetParent(goldPos.parent);
            float endPosY = golds[i].transform.localPosition.y + Random.Range(-190, 190);
            float endPosX = golds[i].transform.localPosition.x + Random.Range(-190, 190);
            float endPosZ = golds[i].transform.localPosition.z;
            // Scatters each coin up to 190 units on x and y over half a second while it spins.
            golds[i].transform.DOLocalMove(new Vector3(endPosX, endPosY, endPosZ), 0.5f).Play();
            golds[i].transform.DOLocalRotate(new Vector3(360, 0f, 0f), Random.Range(0.4f, 0.3f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        }
        // 根据最后飞出来的金币显示顺序来改变金币的飞行距离
        for (int i = golds.Length - 1; i >= 0; i--)
        {
            // Runs on GameUIController, not on this panel. With delays of index * 0.02 + 0.5 s
            // plus 1.2 s of flight and wait, coin 19 lands about 0.25 + 0.88 + 1.2 = 2.33 s after
            // entry, which is after Close at 2 s.
            GameUIController.currentInstance.StartCoroutine(AddGold(golds[i], i));
        }
        yield return new WaitForSeconds(1 + goldGoCount * interval);
    }

    /// <summary>
    /// 每个硬币动画设置
    /// </summary>
    /// <param name="goldTemp">硬币追踪对象</param>
    /// <param name="index">标识，控制飞出的延迟</param>
    /// <returns></returns>
    private IEnumerator AddGold(GameObject goldTemp, int index)
    {
        float delayTime = index * interval / 10 + 0.5f;
        yield return new WaitForSeconds(delayTime);
        // Stops the scatter and spin tweens before the flight tweens start.
        goldTemp.transform.DOKill(false);

        // Targets shift by 1.6 per currency around the counter: cashType 0 gives -1.6, 1 gives 0
        // and 2 gives +1.6.
        Vector3 endPos = new Vector3(goldPos.position.x + (cashType - 1) * 1.6f, goldPos.position.y, goldPos.position.z);
        Vector3 offset = (endPos - goldTemp.transform.position).normalized * 1.01f;
        // First a short pull back of 1.01 units away from the target over 0.2 s, then, after a 0.2
        // s delay, an accelerating 1 s flight to the target.
        goldTemp.transform.DOMove(goldTemp.transform.position - offset, interval).Play();
        goldTemp.transform.DOMove(endPos + new Vector3(0f, 0f, -5f), interval * 5).SetEase(Ease.InQuad).Play().SetDelay(interval);
        goldTemp.transform.DOLocalRotate(new Vector3(360f, 0f, 0f), Random.Range(0.4f, 0.8f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);

        yield return new WaitForSeconds(interval * 6);
        Destroy(goldTemp);

        MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");
        //播放表示金币增加效果
        GameObject goldAdd = Instantiate(goldAddEffect);
        goldAdd.transform.position = endPos;
        Destroy(goldAdd, 0.5f);

        // 金币增加
        if (index == 19)
        {
            // Paid once when coin 19, the first launched, lands: the shown total, in the currency
            // collected.
            DataManager.Instance.ChangeCash(cashType, goldAddTimes);
        }

    }

    //关闭按钮事件
    public void OnButtonShouldExitTaped()
    {
        bExit = true;
    }


    public IEnumerator ClosePanel()
    {
        for (int i = 0; i < 30; i++)
        {
            yield return new WaitForSeconds(0.1f);
            // Polls every 0.1 s for up to 30 ticks (3 s). An exit request only ends the loop from
            // tick 11 on, so the panel stays open for at least about 1.2 s.
            if (bExit && i > 10)
            {
                break;
            }
        }
        OnCloseButtonTaped();
    }



    //显示离线钱的界面
    public override void RefreshContent()
    {
        base.RefreshContent();
        //显示箱子的图片
        if (cashType == 0)
        {
            // The large image appears only for cash type 0.
            imageBigContent.gameObject.SetActive(true);
        }
        else
        {
            imageBigContent.gameObject.SetActive(false);
        }

        //显示标记的货币
        imageCash.sprite = CashIcon.GetCashSprite(cashType);
    }






    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }




}
