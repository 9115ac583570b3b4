/*
 * Shows one of three pages (currentIndex 0 to 2), each with ten collectible worker slots, a chest
 * counter, a detail strip for the selected worker and an activate button. Button handlers change
 * currentIndex or currentSelect, save any model change through CollectibleModel and then call
 * RefreshContent. RefreshContent rebuilds the view and ends with RefreshMainContent, which fills
 * the slots. GetColor and GetIndex turn a slot number into a tier and position for each model
 * lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIChestResult : BasePanel
{
    public GameObject objLeftChest;
    public Text textLeftChest;
    public Image imageChestImage;
    public Sprite[] spritesChest;
    public GameObject objArrowLeftChest;
    public GameObject objGuide;
    public Text textTitle;
    public Button buttonLeft;
    public Button buttonRight;
    public GameObject objBottom;
    public Text textBottomLevel;
    public WorkerItem[] itemContents;
    public WorkerItem bottomItem;
    public Canvas canvasMask;
    public GameObject objPartical;
    public Button buttonActive;
    public GameObject objLocked;

    /// <summary>
    /// Page shown, kept within 0..2 by the left and right buttons; it also picks the title string
    /// id.
    /// </summary>
    public int currentIndex = 0;
    /// <summary>
    /// Selected slot in itemContents, or -1 for none; set back to -1 on page change, on unselect
    /// and on exit.
    /// </summary>
    public int currentSelect = -1;


    /// <summary>
    /// Maps slot 0-9 to a tier: slots 0-3 give 0, 4-6 give 1, 7-8 give 2 and 9 gives 3, so slot 5
    /// gives 1.
    /// </summary>
    private int GetColor(int index)
    {
        if (index < 4)
        {
            return 0;
        }
        else if (index < 7)
        {
            return 1;
        }
        else if (index < 9)
        {
            return 2;
        }
        else
            return 3;
    }

    /// <summary>
    /// Position of the slot within its GetColor tier: slot 5 gives 1, slot 8 gives 1 and slot 9
    /// gives 0. With currentIndex, this pair addresses one worker.
    /// </summary>
    private int GetIndex(int index)
    {
        if (index < 4)
        {
            return index;
        }
        else if (index < 7)
        {
            return index - 4;
        }
        else if (index < 9)
        {
            return index - 7;
        }
        else
            return 0;
    }

    public void RefreshMainContent()
    {
        int activeIndex = CollectibleModel.Instance.GetActive(currentIndex);

        // Walks exactly ten slots, so itemContents needs at least ten entries; only the slot equal
        // to activeIndex gets isActive.
        for (int i = 0; i < 10; i++)
        {
            var worker = CollectibleModel.Instance.GetWorker(currentIndex, GetColor(i), GetIndex(i));
            if (activeIndex == i)
            {
                itemContents[i].isActive = true;
            }
            else
            {
                itemContents[i].isActive = false;
            }
            itemContents[i].SetWorker(worker);
        }
    }

    public void OnButtonOpenChestTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIChestOpen);
        // Opening the chest marks the guide as done, so later refreshes hide objGuide.
        SetGuideFinish();
        RefreshContent();
    }
    public void OnButtonBuyChestTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIShopCoins);
    }
    public void OnButtonInfoTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIChestInfo);
    }
    public void OnButtonActivateTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // Stores the selected slot as this page's active one; the Activate button only shows for a
        // selected worker with a nonzero level.
        CollectibleModel.Instance.SetActive(currentIndex, currentSelect);

        RefreshContent();
    }
    /// <summary>
    /// Clears isNew on all ten workers of the current page and saves each one; it runs before the
    /// page changes.
    /// </summary>
    private void ClearNewTag()
    {
        for (int i = 0; i < 10; i++)
        {
            var worker = CollectibleModel.Instance.GetWorker(currentIndex, GetColor(i), GetIndex(i));
            worker.isNew = false;
            CollectibleModel.WorkManSerialize(worker, currentIndex, GetColor(i), GetIndex(i));
        }
    }

    public void OnButtonLeftTape()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        if (currentIndex > 0)
        {
            ClearNewTag();
            currentSelect = -1;
            currentIndex--;
        }

        RefreshContent();


    }
    public void OnButtonRightTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        if (currentIndex < 2)
        {
            ClearNewTag();
            currentSelect = -1;
            currentIndex++;
        }
        RefreshContent();
    }

    public void OnButtonItemTaped(int index)
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        currentSelect = index;
        var worker = CollectibleModel.Instance.GetWorker(currentIndex, GetColor(index), GetIndex(index));
        worker.isNew = false;
        CollectibleModel.WorkManSerialize(worker, currentIndex, GetColor(index), GetIndex(index));

        RefreshContent();

    }
    public void OnButtonUnselectTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        currentSelect = -1;
        RefreshContent();
    }



    public override void OnEnter()
    {
        base.OnEnter();
        RefreshContent();
    }
    public override void OnExit()
    {
        base.OnExit();
        currentSelect = -1;
    }

    public override void OnPause()
    {
        base.OnPause();
        // While another panel is on top, the mask canvas stops overriding sort order and the
        // particles are hidden; OnResume restores both before refreshing.
        canvasMask.overrideSorting = false;
        objPartical.SetActive(false);
    }

    public override void OnResume()
    {
        canvasMask.overrideSorting = true;
        objPartical.SetActive(true);
        RefreshContent();
        base.OnResume();
    }

    public bool HasGuideFinish()
    {
        return PlayerPrefs.GetInt("chest_resutl_guide", 0) == 1;
    }

    public void SetGuideFinish()
    {
        PlayerPrefs.SetInt("chest_resutl_guide", 1);
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        // The lock overlay stays until openLayerCount reaches 10.
        if(FloorStoreOpenMananger.openLayerCount < 10)
        {
            objLocked.SetActive(true);
        }
        else
        {
            objLocked.SetActive(false);
        }

        objLeftChest.SetActive(false);
        objArrowLeftChest.SetActive(false);

        // Scans chest types from 4 down to 0 and shows only the first nonempty list. If types 1
        // and 3 both hold chests, type 3's count and spritesChest[3] are shown. If none do, the
        // counter and arrow stay hidden.
        for (int i = 4; i >=0; i--)
        {
            List<Chest> chestList = ChestModel.Instance.GetChestList((ChestType)i);
            if (chestList != null && chestList.Count > 0)
            {
                objLeftChest.SetActive(true);
                objArrowLeftChest.SetActive(true);
                if (HasGuideFinish())
                {
                    objGuide.SetActive(false);
                }
                else
                {
                    objGuide.SetActive(true);
                }
                textLeftChest.text = "" + chestList.Count;
                imageChestImage.sprite = spritesChest[i];
                break;
            }
        }

        // Title id is 280 plus the page, so pages 0, 1 and 2 use ids 280, 281 and 282.
        textTitle.text = MultiLanguage.GetLanguageStringById(280 + currentIndex);

        if (currentIndex == 0)
        {
            buttonLeft.interactable = false;
        }
        else
        {
            buttonLeft.interactable = true;
        }

        if (currentIndex == 2)
        {
            buttonRight.interactable = false;
        }
        else
        {
            buttonRight.interactable = true;
        }
        for (int i = 0; i < itemContents.Length; i++)
        {
            if (currentSelect == i)
            {
                itemContents[i].isSelect = true;
            }
            else
            {
                itemContents[i].isSelect = false;
            }
        }
        if (currentSelect >= 0)
        {

            objBottom.SetActive(true);
            // Takes the worker that the previous RefreshMainContent put in that slot, because this
            // call refreshes the slots only at its end.
            bottomItem.SetWorker(itemContents[currentSelect].worker);
            // A level-0 worker gets no level text and no Activate button; otherwise the button is
            // disabled when this slot is already the active one.
            if (bottomItem.worker.level != 0)
            {
                textBottomLevel.gameObject.SetActive(true);
                textBottomLevel.text = MultiLanguage.GetLanguageStringById(83) + " " + bottomItem.worker.level;

                buttonActive.gameObject.SetActive(true);
                int activeIndex = CollectibleModel.Instance.GetActive(currentIndex);
                if (activeIndex == currentSelect)
                {
                    buttonActive.interactable = false;
                }
                else
                {
                    buttonActive.interactable = true;
                }
            }
            else
            {
                textBottomLevel.gameObject.SetActive(false);
                buttonActive.gameObject.SetActive(false);
            }
        }
        else
        {
            objBottom.SetActive(false);
        }

        RefreshMainContent();

    }

    void Start()
    {

    }

    void Update()
    {

    }
}
