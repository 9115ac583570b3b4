/*
 * Moves one clerk through a repeating cycle of working, waiting for its cash to be collected and
 * walking to the counter. Its Spine animations are timed from the store's level and boosts.
 * StartWorking stores the StoreController and starts ClerkCoroutine, which reads the level data
 * each round. Cash is collected either by a tap, where onCollectTaped sets doCollect, or
 * automatically while IsAutoCollect is on. The clerk with index 0 also drives the progress slider,
 * the roll slider, the collect-money guide and the per-round callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class ClerkManager : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    private bool isAutoCollect = false;
    public bool doCollect = false;
    public Slider slider;
    public RollSlider rollSlider;
    public GameObject cash;
    public GameObject guide;
    public int index = 0;
    private bool isWorking = false;
    public StoreController storeController;
    public float ahlpa = 1f;
    public ClerkGift clerkGift;

    private int animatorIndex = 1;

    private float sliderLeftTime = 0f;
    private float sliderAniTime = 0f;

    private bool rememberAuto = false;

    public UnityEngine.Events.UnityAction actionNotifywalkingFinished;
    public UnityEngine.Events.UnityAction actionFirstBeginWorkingRound;

    public void RefreshWorker()
    {
        // animatorIndex is the active type-1 collectible plus one and picks suffixed animations
        // such as cash_ready_1.
        animatorIndex = BaseSingleton<CollectibleModel>.Instance.GetActive(1) + 1;

        var worker = BaseSingleton<CollectibleModel>.Instance.GetWorker(1, animatorIndex - 1);

        if (!isWorking)
        {
            if (skeletonAnimation.AnimationState != null)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, "cash_ready_" + animatorIndex, true);
            }
        }
    }

    void Start()
    {
        RefreshWorker();
    }

    public void StartWorking(StoreController controller)
    {
        storeController = controller;

        RefreshContent();

        StartCoroutine(ClerkCoroutine());
    }

    IEnumerator ClerkCoroutine()
    {
        // Staggers clerks by 0.7 s per index, so index 2 starts 1.4 s after index 0.
        yield return new WaitForSeconds(index * 0.7f);
        int cashType = DataManager.Instance.GetCurrentCashType();
        // Indexed by the cash type, which must be 0 to 2; it is read once, before the loop.
        string[] cashSuffix = { "", "_ice", "_fire" };
        while (true)
        {
            if (index == 0 && actionFirstBeginWorkingRound != null)
            {
                actionFirstBeginWorkingRound();
            }
            // idle -> working -> ready -> walking to counter -> go back from counter -> idle
            // idle
            var level = storeController.level;
            // level and levelData are read at the start of each round, so an upgrade takes effect
            // from the next round.
            var levelData = storeController.LevelData;
            var hasCollected = false;
            cash.SetActive(false);
            // working

            skeletonAnimation.AnimationState.SetAnimation(0, "working_" + animatorIndex, false);

            // Both speeds start from the level data's walkingSpeed and differ only in the boost
            // applied.
            var workingSpeed = levelData.walkingSpeed.bigNumValue * StoreManagerModel.Instance.GetWorkingBoostEffect(storeController.layer);
            var walkingSpeed = levelData.walkingSpeed.bigNumValue * StoreManagerModel.Instance.GetWalkingBoostEffect(storeController.layer);

            // Example: level 400 with workingSpeed 2 gives (8 + 4) / 2 = 6 s, and timeScale 4 / 6
            // stretches the animation over that time.
            var workingTime = (8f + 8f * (level / 800f)) / workingSpeed;
            skeletonAnimation.timeScale = 4f / workingTime;
            sliderAniTime = workingTime;
            sliderLeftTime = sliderAniTime;

            // The gift chance falls from 15% at level 0 to 4% at level 799; level 399 gives 15 -
            // 5.5 = 9.5, so rolls 0 to 9 show a gift.
            if (Random.Range(0, 100) < (15 - (storeController.level + 1) / 800f * 11))
            {
                // clerkGift 礼物鸽子
                clerkGift.ShowGift();
            }

            yield return new WaitForSeconds(workingTime);
            // ready
            if (!isAutoCollect)
            {
                cash.SetActive(true);
            }
            
            if(index == 0)
            {
                if (!DataManager.Instance.IsGuideReady(GUIDE_TYPE.GUIDE_COLLECT_MONEY) && !DataManager.Instance.IsGuideFinish(GUIDE_TYPE.GUIDE_COLLECT_MONEY))
                {
                    DataManager.Instance.SetGuideReady(GUIDE_TYPE.GUIDE_COLLECT_MONEY, true);
                    guide.SetActive(true);
                }
                else
                {
                    guide.SetActive(false);
                }
            }

            skeletonAnimation.AnimationState.SetAnimation(0, "cash_ready_" + animatorIndex, true);

            var walkingTime = (8f + 8f * (level / 800f)) / walkingSpeed;

            // rememberAuto is true if auto-collect was on when the cash became ready, or if the
            // player tapped. If auto-collect is turned on later, the index stagger is applied
            // again before walking.
            rememberAuto = isAutoCollect;
            // Polls once per frame until a tap or auto-collect releases the clerk.
            while (!hasCollected)
            {
                if (isAutoCollect || doCollect)
                {
                    if (!rememberAuto)
                    {
                        yield return new WaitForSeconds(index * 0.7f);
                    }

                    skeletonAnimation.AnimationState.SetAnimation(0, "walking_to_counter_" + animatorIndex + cashSuffix[cashType], false);
                    skeletonAnimation.timeScale = 4f / walkingTime;

                    // The walk is split in half. The midpoint counts as reaching the counter: the
                    // gift is auto-collected there, and the payout callback fires only while
                    // IsWorking.
                    yield return new WaitForSeconds(walkingTime / 2f);
                    clerkGift.AutoCollect();

                    if (actionNotifywalkingFinished != null && IsWorking)
                    {
                        actionNotifywalkingFinished();
                        // 第一次收取现金开启电梯厅
                        if (!MonoSingleton<ElevatorRoom>.Instance.IsRoomOpen())
                        {
                            MonoSingleton<ElevatorRoom>.Instance.SetRoomOpen();
                        }
                    }
                    // -1 tells SliderUpdate to show an empty bar until the next round sets a new
                    // time.
                    sliderLeftTime = -1f;
                    yield return new WaitForSeconds(walkingTime / 2f);

                    hasCollected = true;
                    // Clearing doCollect makes a tap count for one round only.
                    doCollect = false;
                }
                else
                {
                    cash.SetActive(true);
                    // Shows the cash again and restarts the ready loop if another animation has
                    // taken track 0.
                    if (skeletonAnimation.AnimationState.GetCurrent(0).ToString() != "cash_ready_" + animatorIndex)
                    {
                        skeletonAnimation.AnimationState.SetAnimation(0, "cash_ready_" + animatorIndex, true);
                    }
                }

                yield return 0;
            }
        }
    }

    public void CleanUp()
    {
        actionNotifywalkingFinished = null;
        actionFirstBeginWorkingRound = null;
    }

    public void OnDestroy()
    {
        CleanUp();
    }

    void SliderUpdate()
    {
        // Only the first clerk drives the shared sliders.
        if (index == 0)
        {
            // 修改波动条速度 策略分布
            if (IsAutoCollect)
            {
                rollSlider.gameObject.SetActive(true);
                // Roll speed rises with level: level 250 gives 10 + 25 = 35.
                rollSlider.speed = 10 + (int)(storeController.level / 10f);
            }
            else
            {
                rollSlider.gameObject.SetActive(false);
                if (sliderLeftTime > 0f)
                {
                    sliderLeftTime -= Time.deltaTime;
                    // Fills from 0 to 1 over the working time; with sliderAniTime 6 and 1.5 s
                    // left, the value is 0.75.
                    slider.value = 1 - sliderLeftTime / sliderAniTime;
                }
                else if (sliderLeftTime == -1f)
                {
                    slider.value = 0f;
                }
                else
                {
                    // Once time runs out, the bar stays full and the timer rests at zero until the
                    // next round sets it.
                    sliderLeftTime = 0;
                    slider.value = 1f;
                }
            }
        }
    }

    void Update()
    {
        SliderUpdate();
    }

    public bool IsAutoCollect
    {
        set
        {
            isAutoCollect = value;
            // Gifts are offered only while auto-collect is on, and the cash icon is hidden because
            // no tap is needed.
            clerkGift.CanShowGift = isAutoCollect;
            if (value)
            {
                cash.SetActive(false);
            }
            RefreshContent();
        }
        get
        {
            return isAutoCollect;
        }
    }

    public bool IsWorking
    {
        set
        {
            isWorking = value;
            if (isWorking)
            {
                gameObject.SetActive(true);

                if (index == 0)
                {
                    slider.gameObject.SetActive(true);
                }
            }
            else
            {
                // Deactivating the object also stops ClerkCoroutine, since Unity stops coroutines
                // on inactive GameObjects.
                gameObject.SetActive(false);
                if (index == 0)
                {
                    slider.gameObject.SetActive(false);
                }
            }
        }
        get
        {
            return isWorking;
        }
    }

    private void RefreshContent()
    {

    }

    public void onCollectTaped()
    {
        // Taps count only while the cash is showing; setting rememberAuto makes the walk start
        // without the index stagger.
        if (cash.activeSelf)
        {
            #region send finish collecting progress
            SystemPorting.SendProgress(3);
            #endregion
            doCollect = true;
            rememberAuto = true;
            cash.SetActive(false);
            MonoSingleton<AudioManager>.Instance.PlayEffect("clerk_taped");
            // 点击收取现金
            if (DataManager.Instance.IsGuideReady(GUIDE_TYPE.GUIDE_COLLECT_MONEY))
            {
                DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_COLLECT_MONEY);
            }
            if(index== 0)
            {
                guide.SetActive(false);
            }
            MonoSingleton<AudioManager>.Instance.PlayEffect("child_saying_ok2");
        }
    }
}
