/*
 * Drives the expedition panel from the saved running expedition. Each refresh picks the select
 * prompt, the offer list, or the single expedition view, with a matching dragon animation and
 * particle state. Starting an offer goes through ExpeditionModel.SelectExpedition and then
 * refreshes. Collecting runs a coroutine that grants each reward 3 seconds apart, trims the saved
 * item as it goes, then collects the expedition and refreshes. Random reward kinds are resolved to
 * a concrete kind and granted through the same ShowSuccessfull switch. The lock overlay depends
 * only on the opened floor count and does not stop the rest of the refresh.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// 远征面板
/// </summary>
public class UIExpeditions : BasePanel
{

    /// <summary>
    /// 保存选择通知面板
    /// </summary>
    public GameObject objSelectPanel;

    /// <summary>
    /// 保存外出远征管理组件
    /// </summary>
    public ExpeditionItemController expeditionItemController;

    /// <summary>
    /// 保存选择外出远征管理组件
    /// </summary>
    public ExpeditionListController expeditionListController;

    /// <summary>
    /// 保存龙图片
    /// </summary>
    public SkeletonGraphic skeletonGraphic;

    /// <summary>
    /// 保存锁住面板
    /// </summary>
    public GameObject objLocked;

    /// <summary>
    /// 保存粒子效果面板
    /// </summary>
    public GameObject objParticle;

    /// <summary>
    /// 进入UIExpeditions
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        // A collect cut short by closing the panel left the button hidden; the refresh sets it by
        // the expedition's state.
        expeditionItemController.buttonCollect.gameObject.SetActive(true);
        RefreshContent();
    }

    /// <summary>
    /// 退出UIExpeditions
    /// </summary>
    public override void OnExit()
    {
        base.OnExit();
    }
    
    /// <summary>
    /// 暂停UIExpeditions
    /// </summary>
    public override void OnPause()
    {
        base.OnPause();
        // Particles stay off while another panel covers this one; OnResume turns them back on
        // through RefreshContent if an expedition is still running.
        objParticle.SetActive(false);
    }
    
    /// <summary>
    /// 继续UIExpeditions
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        // State may have changed while paused, for example after a reward popup, so the whole view
        // is rebuilt.
        RefreshContent();
    }
    
    /// <summary>
    /// 刷新UIExpeditions内容
    /// </summary>
    public override void RefreshContent()
    {
        base.RefreshContent();

        // 开放层数不足6层时锁住
        if (FloorStoreOpenMananger.openLayerCount < 6)
        {
            objLocked.SetActive(true);
        }
        else
        {
            objLocked.SetActive(false);
        }

        // Reads the file each time, so the view follows the saved state rather than the in-memory
        // offer list.
        ExpeditionItem expeditionItem = ExpeditionModel.Instance.GetCurrentExpedition();
        // A null expedition means no file or an unreadable one, so only the select prompt is
        // shown.
        if (expeditionItem == null)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, "ready", true);
            objParticle.SetActive(false);
            objSelectPanel.SetActive(true);
            expeditionItemController.gameObject.SetActive(false);
            expeditionListController.gameObject.SetActive(false);
            return;
        }

        expeditionItemController.SetExpeditionItem(expeditionItem);
        
        float leftTime = expeditionItem.GetLeftTime();
        // The left time is compared for exact equality: only 0 leads to the finished view that
        // shows the item controller.
        if (leftTime == 0.0f)
        {
            objSelectPanel.SetActive(false);
            expeditionItemController.gameObject.SetActive(true);
            expeditionListController.gameObject.SetActive(false);
            skeletonGraphic.AnimationState.SetAnimation(0, "ready", true);
            objParticle.SetActive(false);
        }
        else if (leftTime == -1.0f)
        {
            // A left time of -1 shows the offer list instead of the item view.
            objSelectPanel.SetActive(false);
            expeditionItemController.gameObject.SetActive(false);
            expeditionListController.gameObject.SetActive(true);
            skeletonGraphic.AnimationState.SetAnimation(0, "ready", true);
            objParticle.SetActive(false);
        }
        else if (leftTime > 0.0f)
        {
            // A positive left time plays the "working" animation with particles on. Any other
            // negative value changes no panels.
            objSelectPanel.SetActive(false);
            expeditionItemController.gameObject.SetActive(true);
            expeditionListController.gameObject.SetActive(false);
            skeletonGraphic.AnimationState.SetAnimation(0, "working", true);
            objParticle.SetActive(true);
        }
    }

    #region Messages
    /// <summary>
    /// 载入“选择外出远征”面板
    /// </summary>
    public void OnButtonSelectExpeditionTaped()
    {
        // 按钮音效
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // Show regenerates the offer only when the model's list is null, so reopening keeps the
        // same offers.
        expeditionListController.Show();
    }

    /// <summary>
    /// 开始某外出远征
    /// </summary>
    /// <param name="index">Index.</param>
    public void OnButtonStartTaped(int index)
    {
        // 按钮音效
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        // An out-of-range index is ignored by the model, and the refresh then shows the unchanged
        // state.
        ExpeditionModel.Instance.SelectExpedition(index);
        RefreshContent();
    }
    
    /// <summary>
    /// 收集远征中的奖励道具
    /// </summary>
    public void OnButtonCollectTaped()
    {
        // 按钮音效
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

        ExpeditionItem expeditionItem = ExpeditionModel.Instance.GetCurrentExpedition();
        if (expeditionItem != null)
        {
            // The coroutine belongs to this component, so disabling the panel stops it partway.
            // The rewards already granted are removed from the file, and OnEnter restores the
            // hidden button.
            StartCoroutine(RewardItems(expeditionItem));
        }
    }
    #endregion

    /// <summary>
    /// 展示物品获得情况
    /// </summary>
    /// <param name="rewardItem">Reward item.</param>
    public void ShowSuccessfull(ExpeditionRewardType rewardItem)
    {
        // Set false only by the random branch, whose recursive call already opens the panel; this
        // avoids opening it twice.
        bool isShowUISuccessful = true;

        BoosterDataManager boosterDataManager = BoosterDataManager.Instance;
        switch (rewardItem)
        {
            case ExpeditionRewardType.Cash30m:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = MultiLanguage.GetLanguageStringById(256);
                UISuccessful.type = UISuccessfullType.Cash;
                boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH30M, 1, BOOSTER_TIME.BOOSTER_TIME_NONE);
                break;
            case ExpeditionRewardType.Cash1h:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = MultiLanguage.GetLanguageStringById(257);
                UISuccessful.type = UISuccessfullType.Cash;
                boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_CASH1H, 1, BOOSTER_TIME.BOOSTER_TIME_NONE);
                break;
            case ExpeditionRewardType.Boost2x1h:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = "2x " + MultiLanguage.GetLanguageStringById(258) + " 1h";
                UISuccessful.type = UISuccessfullType.Boost2x;
                boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_2X, 1, BOOSTER_TIME.BOOSTER_TIME_1H);
                break;
            case ExpeditionRewardType.Booost10x5m:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = "10x " + MultiLanguage.GetLanguageStringById(258) + " 5m";
                UISuccessful.type = UISuccessfullType.Boost10x;
                boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_5M);
                break;
            case ExpeditionRewardType.Booost10x10m:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = "10x " + MultiLanguage.GetLanguageStringById(258) + " 10m";
                UISuccessful.type = UISuccessfullType.Boost10x;
                boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_10X, 1, BOOSTER_TIME.BOOSTER_TIME_10M);
                break;
            case ExpeditionRewardType.Booost20x5m:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = "20x " + MultiLanguage.GetLanguageStringById(258) + " 5m";
                UISuccessful.type = UISuccessfullType.Boost20x;
                boosterDataManager.ChangeBooster(BOOSTER_TYPE.BOOSTER_20X, 1, BOOSTER_TIME.BOOSTER_TIME_5M);
                break;
            case ExpeditionRewardType.UpTo20Coins:
                // The integer Range excludes 20, so this grants 10..19 coins; the next case grants
                // 15..29.
                int coinsAmount = Random.Range(10, 20);
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = coinsAmount + " " + MultiLanguage.GetLanguageStringById(19);
                UISuccessful.type = UISuccessfullType.Coin;
                DataManager.Instance.ChangeCoinsCount(coinsAmount);
                break;
            case ExpeditionRewardType.UpTo30Coins:
                int coinsAmountUp = Random.Range(15, 30);
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = coinsAmountUp + " " + MultiLanguage.GetLanguageStringById(19);
                UISuccessful.type = UISuccessfullType.Coin;
                DataManager.Instance.ChangeCoinsCount(coinsAmountUp);
                break;
            case ExpeditionRewardType.GearGreen:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = "1 " + MultiLanguage.GetLanguageStringById(117);
                UISuccessful.type = UISuccessfullType.GearGreen;
                BaseSingleton<ResearchModel>.Instance.ChangeResearchGear(ResearchType.Green, 1);
                break;
            case ExpeditionRewardType.GearBlue:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = "1 " + MultiLanguage.GetLanguageStringById(118);
                UISuccessful.type = UISuccessfullType.GearBlue;
                BaseSingleton<ResearchModel>.Instance.ChangeResearchGear(ResearchType.Blue, 1);
                break;
            case ExpeditionRewardType.GeerRed:
                UISuccessful.title = MultiLanguage.GetLanguageStringById(255);
                UISuccessful.content = "1 " + MultiLanguage.GetLanguageStringById(119);
                UISuccessful.type = UISuccessfullType.GearRed;
                BaseSingleton<ResearchModel>.Instance.ChangeResearchGear(ResearchType.Red, 1);
                break;
            case ExpeditionRewardType.RandomCoins:
            case ExpeditionRewardType.RandomCash:
            case ExpeditionRewardType.RandomBoost:
            case ExpeditionRewardType.RandomAll:
                // 随机对应的物品
                ExpeditionRewardType randRewardType = ExpeditionItem.GetRandItemType(rewardItem);
                // Recurses with the concrete kind and grants and shows it once.
                ShowSuccessfull(randRewardType);
                isShowUISuccessful = false;
                break;
            default:
                break;
        }

        if (isShowUISuccessful)
        {
            UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
        }

    }

    /// <summary>
    /// 协调函数实现一个个的奖励物品并收取
    /// </summary>
    /// <param name="current">Current.</param>
    IEnumerator RewardItems(ExpeditionItem current)
    {
        // 领取中,不允许多次领取
        expeditionItemController.buttonCollect.gameObject.SetActive(false);

        // Iterates the in-memory copy read at tap time, while each step trims the freshly read
        // saved copy.
        for (int i = 0; i < current.rewardItemList.Count; i++)
        {
            ExpeditionRewardType rewardItem = (ExpeditionRewardType)current.rewardItemList[i];
            ShowSuccessfull(rewardItem);
            // The reward given is taken off the saved expedition at once, so leaving the panel or
            // the app during the wait can't give it again.
            ExpeditionItem left = ExpeditionModel.Instance.GetCurrentExpedition();
            // Drops the front entry. With three rewards, the file holds 2, then 1, then 0 entries,
            // matching the loop's progress.
            left.rewardItemList.RemoveAt(0);
            ExpeditionModel.Instance.ExpeditionItemSerialize(left);
            // Three rewards take 9 seconds before the expedition is collected.
            yield return new WaitForSeconds(3f);
        }

        // 全部奖励展示完后收取远征,避免返回时倒计时为0但道具仍未收取
        ExpeditionModel.Instance.CollectExpedition();
        // The refresh after collecting finds no file and shows the select prompt again.
        RefreshContent();

        // Restores the button hidden at the coroutine's start; RefreshContent has already
        // deactivated the item controller.
        expeditionItemController.buttonCollect.gameObject.SetActive(true);
    }
}
