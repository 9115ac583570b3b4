/*
 * Drives one chest button for the chest type held in type. RefreshContent shows how many chests of
 * that type are stored and hides the object when there are none. Tapping starts OpenChest, which
 * plays the open animation, then passes the first chest to the panel and removes it from the
 * model. The end tap resets the animation and recounts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;

public class ChestOpenItem : MonoBehaviour
{
    public Text textCount;
    public int type; //chest color type
    public UIChestOpen chestOpen;

    public SkeletonAnimation saChest;

    // Use this for initialization
    void Start()
    {
        RefreshContent();
    }

    IEnumerator OpenChest()
    {
        List<Chest> chests = BaseSingleton<ChestModel>.Instance.GetChestList((ChestType)type);
        if (chests != null)
        {
            if (chests.Count > 0)
            {
                gameObject.SetActive(true);
                // The label drops by one while the chest opens; for example, 3 chests show "2" at
                // once.
                textCount.text = "" + (chests.Count - 1);
            }
        }

        saChest.AnimationState.SetAnimation(0, "open", false);
        // The chest is handed over only after this 1.133 second wait, and the animation still
        // plays when the list is empty.
        yield return new WaitForSeconds(1.133f);
        saChest.AnimationState.SetAnimation(0, "standing", true);
        if (chests != null)
        {
            if (chests.Count > 0)
            {
                chestOpen.AddChestItems(chests[0]);
                BaseSingleton<ChestModel>.Instance.RemoveChestFromList((ChestType)type, 0);
            }
        }
    }

    public void OnButtonOpenEndTaped()
    {
        saChest.AnimationState.SetAnimation(0, "ready", false);
        // After the last chest is opened, this hides the button, because the count is now 0.
        RefreshContent();
    }

    public void OnButtonOpenTaped()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        StartCoroutine("OpenChest");
    }

    public void RefreshContent()
    {
        List<Chest> chests = BaseSingleton<ChestModel>.Instance.GetChestList((ChestType)type);
        if (chests != null)
        {
            if (chests.Count > 0)
            {
                gameObject.SetActive(true);
                textCount.text = "" + chests.Count;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
