/*
 * Displays one expedition slot and keeps it in step with ExpeditionItem.GetLeftTime.
 * SetExpeditionItem stores the data and runs RefreshContent, which shows one of three states: not
 * started (start button and full duration), running (disabled collect button and progress) or
 * finished (enabled collect button). Update redraws the countdown each frame and calls
 * RefreshContent once when the timer reaches 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpeditionItemController : MonoBehaviour
{
    public Text textTitle;
    public Text textTime;
    public Button buttonStart;
    public Button buttonCollect;
    public GameObject[] objContentItems;
    public Slider sliderTime;
    public Image imageTop;

    public ExpeditionItem itemData;
    // Use this for initialization
    void Start()
    {

    }

    void OnDestroy()
    {

    }

    public void SetExpeditionItem(ExpeditionItem item)
    {
        itemData = item;
        RefreshContent();
    }

    public void RefreshContent()
    {
        // Title strings use consecutive language ids, one per expedition type, starting at 252.
        textTitle.text = MultiLanguage.GetLanguageStringById(252 + itemData.type);
        float leftTime = itemData.GetLeftTime();
        if(leftTime == 0 )
        {
            buttonStart.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(true);
            buttonCollect.interactable = true;
            textTime.text = MultiLanguage.GetLanguageStringById(2);
            sliderTime.value = 1f;
        }else if( leftTime == -1)
        {
            buttonStart.gameObject.SetActive(true);
            buttonCollect.gameObject.SetActive(false);
            textTime.text = Utility.GetTimeSting(itemData.time, false);
            sliderTime.value = 0f;
        }
        else if (leftTime > 0)
        {
            buttonStart.gameObject.SetActive(false);
            buttonCollect.gameObject.SetActive(true);
            buttonCollect.interactable = false;
            textTime.text = Utility.GetTimeSting(leftTime, false);
            // Fraction of time passed, from 0 at the start to 1 when ready: 200 s left of 600 gives
            // 0.67.
            sliderTime.value = 1f - (leftTime)/ itemData.time;
        }

        // rewardItemList holds indices into objContentItems; only the listed rewards are shown.
        for(int i = 0; i <objContentItems.Length; i++)
        {
            if(itemData.rewardItemList.Contains(i))
            {
                objContentItems[i].SetActive(true);
            }else
            {
                objContentItems[i].SetActive(false);
            }
        }

        // Types outside 0 to 2 leave the banner color unchanged.
        switch(itemData.type)
        {
            case 0:
                imageTop.color = new Color(1, 1, 1);
                break;
            case 1:
                imageTop.color = new Color(0.2784314f, 0.69411767f, 1);
                break;
            case 2:
                imageTop.color = new Color(1, 0.2784314f, 0.7882353f);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        float leftTime = itemData.GetLeftTime();
        if (leftTime > 0)
        {
            textTime.text = Utility.GetTimeSting(leftTime, false);
            sliderTime.value = 1f - (leftTime) / itemData.time;
        }else if(leftTime == 0 && !buttonCollect.interactable)
        {
            // The interactable check makes this run only once: RefreshContent enables the collect
            // button for a finished item, so later frames skip this branch.
            RefreshContent();
        }
    }
}
