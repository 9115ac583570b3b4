/*
 * Research screen with three gear types (0, 1 and 2, shown as green, blue and red), each a row of
 * ResearchItem upgrades. RefreshContent reads gear counts and item levels from ResearchModel and
 * marks, per type, the first item still at level 0 as openable. It then flags the selected item
 * and calls RefreshBottom for the detail strip and RefreshLock for the cash-priced lock overlay.
 * Selection lives in selectType and selectIndex, and the upgrade button spends gears of the
 * selected type before refreshing. The string builders turn an item index and a percentage into
 * localized description text.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class UIResearch : BasePanel
{

    public Text[] textsGearCount;
    public ResearchItem[] greenItems;
    public ResearchItem[] blueItems;
    public ResearchItem[] redItems;
    public GameObject objBottomInfo;
    public Image imageBottomCircle;
    public Image imageBottomRing;
    public Image imageBottomContent;
    public GameObject objBottomNext;
    public Text textBottomNextPer;
    public Text textBottomContent;
    public Text textBottomGearCount;
    public Text textBottomButtonText;
    public GameObject objBottomButton;
    public Image ImageBottomGear;
    public Sprite[] spriteGears;
    public Color[] colorsBottom;
    public Sprite[] spritesBottomRing;
    public Sprite[] spritesGreenContent;
    public Sprite[] spritesBlueContent;
    public Sprite[] spritesRedContent;
    public GameObject objLock;
    public Text textLockOpenCash;
    public SkeletonGraphic skeletonGraphicLock;
    public Button buttonLockUnlock;


    /// <summary>
    /// Per type, the array position of the first item still at level 0, or -1 when every item has a
    /// level; rebuilt on each RefreshContent and read by RefreshBottom.
    /// </summary>
    int[] currentOpens = new int[3]{-1,-1,-1};

    /// <summary>
    /// Selected gear type and item index; both at -1 means no selection, which hides the detail
    /// strip.
    /// </summary>
    int selectType = -1;
    int selectIndex = -1;
    public override void OnEnter()
    {
        base.OnEnter();
        // Builds the whole view each time the panel is entered.
        RefreshContent();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    /// <summary>
    /// The lock overlay shows until research is unlocked. The unlock button is only enabled when
    /// cash slot 0 reaches the same price that OnButtonUnlockTaped spends.
    /// </summary>
    public void RefreshLock()
    {
        if (ResearchModel.Instance.IsResearchUnlocked())
        {
            objLock.SetActive(false);
        }
        else
        {
            objLock.SetActive(true);
            BigNum ownCash = DataManager.Instance.GetCash(0);
            // At or above the price: white text, enabled button and a looping "ready" animation.
            // Below it: red text, disabled button and a looping "lock" animation.
            if (ownCash >= new BigNum("2.8ab"))
            {
                textLockOpenCash.color = new Color(1, 1, 1);
                buttonLockUnlock.interactable = true;
                skeletonGraphicLock.AnimationState.SetAnimation(0, "ready", true);
            }
            else
            {
                textLockOpenCash.color = new Color(1, 0, 0);
                buttonLockUnlock.interactable = false;
                skeletonGraphicLock.AnimationState.SetAnimation(0, "lock", true);
            }
        }
    }


    /// <summary>
    /// Fills the detail strip for the current selection; selectIndex must be a valid position in
    /// the sprite array for selectType.
    /// </summary>
    public void RefreshBottom()
    {
        if (selectType >= 0)
        {
            ImageBottomGear.sprite = spriteGears[selectType];
            objBottomInfo.SetActive(true);
            imageBottomCircle.color = colorsBottom[selectType];
            imageBottomRing.sprite = spritesBottomRing[selectType];
            switch (selectType)
            {
                case 0:
                    // The content sprite comes from the selected type's array, indexed by
                    // selectIndex.
                    imageBottomContent.sprite = spritesGreenContent[selectIndex];
                    break;
                case 1:
                    imageBottomContent.sprite = spritesBlueContent[selectIndex];
                    break;
                case 2:
                    imageBottomContent.sprite = spritesRedContent[selectIndex];
                    break;
            }
            // Resizes the image to the chosen sprite, which varies by item.
            imageBottomContent.SetNativeSize();

            int level = ResearchModel.Instance.GetUpgradeItemLevel(selectType, selectIndex);
            float per = ResearchModel.Instance.GetUpgradePercentage(selectType, selectIndex, level);
            // Gear cost at the current level, the same value OnButtonUnlockLevelUpTaped spends.
            int count = ResearchModel.Instance.GetUpgradeGears(selectType, selectIndex, level);
            textBottomGearCount.text = "" + count;

            // A zero percentage falls back to the next level's, so an item whose current level
            // yields 0 shows its level+1 value in the description.
            if (per == 0)
            {
                per = ResearchModel.Instance.GetUpgradePercentage(selectType, selectIndex, level + 1);
            }


            switch (selectType)
            {
                case 0:
                    textBottomContent.text = GetGreenItemContentString(selectIndex,per);
                    break;
                case 1:
                    textBottomContent.text = GetBlueItemContentString(selectIndex, per);
                    break;
                case 2:
                    textBottomContent.text = GetRedItemContentString(selectIndex, per);
                    break;
                default:
                    break;
            }
            // The next-level text is only rewritten below level 10; at level 10 and above,
            // objBottomNext is hidden anyway.
            if (level < 10)
            {
                
                float perNext = ResearchModel.Instance.GetUpgradePercentage(selectType, selectIndex, level + 1);
                textBottomNextPer.text = " " + perNext + "%";
            }
            // Level 0 shows button text 53 and offers the button only on the item currentOpens
            // marks for this type. Levels 1-9 show text 246 with the next-level value, and level
            // 10 and up hide both.
            if (level == 0)
            {
                textBottomButtonText.text = MultiLanguage.GetLanguageStringById(53);
                objBottomNext.SetActive(false);
                if (currentOpens[selectType] == selectIndex)
                {
                    objBottomButton.SetActive(true);
                }
                else
                {
                    objBottomButton.SetActive(false);
                }
            }
            else if (level < 10)
            {
                textBottomButtonText.text = MultiLanguage.GetLanguageStringById(246);
                objBottomButton.SetActive(true);
                objBottomNext.SetActive(true);
            }
            else
            {
                objBottomButton.SetActive(false);
                objBottomNext.SetActive(false);
            }

        }
        else
        {
            objBottomInfo.SetActive(false);
        }
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        int[] counts = new int[3];

        for (int i = 0; i < 3; i++)
        {
            counts[i] = ResearchModel.Instance.GetResearchGearCount((ResearchType)i);
            // Counts are shown in ResearchType order 0, 1, 2, which matches the order of
            // textsGearCount.
            textsGearCount[i].text = "" + counts[i];
        }

        // green gear
        {
            currentOpens[0] = -1;
            for (int i = 0; i < greenItems.Length; i++)
            {
                ResearchItem item = greenItems[i];
                // The level is looked up by the item's own type and index, while openability and
                // selection use the array position i.
                int level = ResearchModel.Instance.GetUpgradeItemLevel(item.type, item.index);
                item.level = level;
                item.isCurrentCanOpen = false;
                // Only the first level-0 item is openable: levels 3, 0, 0 set currentOpens[0] to 1
                // and flag item 1.
                if (level == 0 && currentOpens[0] == -1)
                {
                    currentOpens[0] = i;
                    item.isCurrentCanOpen = true;
                }
                if (selectType == 0 && selectIndex == i)
                {
                    item.isSelect = true;
                }
                else
                {
                    item.isSelect = false;
                }
                item.RefreshContent();

            }
        }


        // blue gear
        {
            currentOpens[1] = -1;
            for (int i = 0; i < blueItems.Length; i++)
            {
                ResearchItem item = blueItems[i];
                int level = ResearchModel.Instance.GetUpgradeItemLevel(item.type, item.index);
                item.level = level;
                item.isCurrentCanOpen = false;
                if (level == 0 && currentOpens[1] == -1)
                {
                    currentOpens[1] = i;
                    item.isCurrentCanOpen = true;
                }
                if (selectType == 1 && selectIndex == i)
                {
                    item.isSelect = true;
                }
                else
                {
                    item.isSelect = false;
                }

                item.RefreshContent();
            }
        }
        // red gear
        {
            currentOpens[2] = -1;
            for (int i = 0; i < redItems.Length; i++)
            {
                ResearchItem item = redItems[i];
                int level = ResearchModel.Instance.GetUpgradeItemLevel(item.type, item.index);
                item.level = level;
                item.isCurrentCanOpen = false;
                if (level == 0 && currentOpens[2] == -1)
                {
                    currentOpens[2] = i;
                    item.isCurrentCanOpen = true;
                }
                if (selectType == 2 && selectIndex == i)
                {
                    item.isSelect = true;
                }
                else
                {
                    item.isSelect = false;
                }
                item.RefreshContent();
            }
        }

        // Runs after the loops because it reads currentOpens for the selected type.
        RefreshBottom();

        RefreshLock();
    }

    public void OnButtonUnlockLevelUpTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Spends the cost for the current level by passing a negative count to ChangeResearchGear.
        // The level only rises when that call returns true; otherwise a tip with string 261 opens.
        int level = ResearchModel.Instance.GetUpgradeItemLevel(selectType, selectIndex);
        int count = ResearchModel.Instance.GetUpgradeGears(selectType, selectIndex, level);
        if (ResearchModel.Instance.ChangeResearchGear((ResearchType)selectType, -count))
        {
            ResearchModel.Instance.UpgradeItemLevel(selectType, selectIndex);
            RefreshContent();
        }
        else
        {
            UITips.contentString = MultiLanguage.GetLanguageStringById(261);
            UIManager.Instance.OpenPanel(UIPanelType.UITips);
        }

    }


    public void OnButtonItemTaped(ResearchItem item)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // The selection comes from the item itself, so selectIndex is item.index, which the
        // RefreshContent loops compare with array position.
        selectIndex = item.index;
        selectType = item.type;
        // RefreshContent then recomputes isSelect for every item from the new selection.
        item.isSelect = true;
        RefreshContent();
    }

    public void OnButtonUnselectTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Clearing both fields hides the detail strip on the next refresh.
        selectIndex = -1;
        selectType = -1;
        RefreshContent();
    }
    public void OnButtonAddGearTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Gears are topped up through the coin shop panel, which opens on top of this one.
        UIManager.Instance.OpenPanel(UIPanelType.UIShopCoins);
    }

    public void OnButtonUnlockTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // On success the unlock button hides, the "unlock" animation plays once, and
        // RefreshContent runs one second later through Invoke by name. Renaming RefreshContent
        // would break that call without a compile error.
        if(DataManager.Instance.SpendCash(0,new BigNum("2.8ab")))
        {
            ResearchModel.Instance.SetResearchUnlocked();
            buttonLockUnlock.gameObject.SetActive(false);
            skeletonGraphicLock.AnimationState.SetAnimation(0, "unlock", false);
            Invoke("RefreshContent", 1);
        }
    }


    /// <summary>
    /// Green text is string 208+index, then the percentage, then string 220: index 2 with 5 gives
    /// string 210, " 5% " and string 220.
    /// </summary>
    public string GetGreenItemContentString(int index, float per)
    {
        return MultiLanguage.GetLanguageStringById(208 + index) + " " + per + "% " + MultiLanguage.GetLanguageStringById(220);
    }


    /// <summary>
    /// Cases 6-10 reuse the ids of cases 0-4, cases 3 and 9 have no trailing string, and any index
    /// outside 0-11 returns an empty string.
    /// </summary>
    public string GetBlueItemContentString(int index, float per)
    {
        string content = string.Empty;
        switch (index)
        {
            case 0:
                content = MultiLanguage.GetLanguageStringById(221) + " " + per + "% " + MultiLanguage.GetLanguageStringById(222);
                break;
            case 1:
                content = MultiLanguage.GetLanguageStringById(223) + " " + per + "% " + MultiLanguage.GetLanguageStringById(224);
                break;
            case 2:
                content = MultiLanguage.GetLanguageStringById(225) + " " + per + "% " + MultiLanguage.GetLanguageStringById(226);
                break;
            case 3:
                content = MultiLanguage.GetLanguageStringById(227) + " " +per + "%";
                break;
            case 4:
                content = MultiLanguage.GetLanguageStringById(228) + " " + per + "% " + MultiLanguage.GetLanguageStringById(226);
                break;
            case 5:
                content = MultiLanguage.GetLanguageStringById(229) + " " + per + "% " + MultiLanguage.GetLanguageStringById(220);
                break;
            case 6:
                content = MultiLanguage.GetLanguageStringById(221) + " " + per + "% " + MultiLanguage.GetLanguageStringById(222);
                break;
            case 7:
                content = MultiLanguage.GetLanguageStringById(223) + " " + per + "% " + MultiLanguage.GetLanguageStringById(224);
                break;
            case 8:
                content = MultiLanguage.GetLanguageStringById(225) + " " + per + "% " + MultiLanguage.GetLanguageStringById(226);
                break;
            case 9:
                content = MultiLanguage.GetLanguageStringById(227) + " " + per + "% " ;
                break;
            case 10:
                content = MultiLanguage.GetLanguageStringById(228) + " " + per + "% " + MultiLanguage.GetLanguageStringById(226);
                break;
            case 11:
                content = MultiLanguage.GetLanguageStringById(230) + " " + per + "% " + MultiLanguage.GetLanguageStringById(231);
                break;
            default:
                break;
        }

        return content;
    }

    /// <summary>
    /// Prefix ids run from 232 to 245, skipping 233 and 244, which serve as suffixes; indexes
    /// outside 0-11 return an empty string.
    /// </summary>
    public string GetRedItemContentString(int index, float per)
    {
        string content = string.Empty;
        switch (index)
        {
            case 0:
                content = MultiLanguage.GetLanguageStringById(232) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 1:
                content = MultiLanguage.GetLanguageStringById(234) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 2:
                content = MultiLanguage.GetLanguageStringById(235) + " " + per + "% " + MultiLanguage.GetLanguageStringById(226);
                break;
            case 3:
                content = MultiLanguage.GetLanguageStringById(236) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 4:
                content = MultiLanguage.GetLanguageStringById(237) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 5:
                content = MultiLanguage.GetLanguageStringById(238) + " " + per + "% " + MultiLanguage.GetLanguageStringById(224);
                break;
            case 6:
                content = MultiLanguage.GetLanguageStringById(239) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 7:
                content = MultiLanguage.GetLanguageStringById(240) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 8:
                content = MultiLanguage.GetLanguageStringById(241) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 9:
                content = MultiLanguage.GetLanguageStringById(242) + " " + per + "% " + MultiLanguage.GetLanguageStringById(233);
                break;
            case 10:
                content = MultiLanguage.GetLanguageStringById(243) + " " + per + "% " + MultiLanguage.GetLanguageStringById(244);
                break;
            case 11:
                content = MultiLanguage.GetLanguageStringById(245) + " " + per + "% " + MultiLanguage.GetLanguageStringById(224);
                break;
            default:
                break;
        }

        return content;
    }


}
