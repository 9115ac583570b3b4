/*
 * Shows a badge for saved chests: it displays the count and sprite of the highest-index chest type
 * that has any chests, and hides itself when there are none. Start registers RefreshContent as the
 * static hook ChestModel calls after each change, and OnDestroy clears it. A Spine hint animation
 * stays visible until the first tap stores a PlayerPrefs flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestTips : MonoBehaviour {

    public Text textLeftChest;
    public Image imageChestImage;
    public Sprite[] spritesChest;
    public Spine.Unity.SkeletonGraphic skeletonGraphic;

    public static UnityEngine.Events.UnityAction actionOpenFloor10;

    // Use this for initialization
    void Start()
    {
        RefreshContent();

        actionOpenFloor10 = RefreshContent;
    }

    void OnDestroy()
    {
        actionOpenFloor10 = null;
    }

    public void RefreshContent()
    {
        if (HasGuideFinish())
        {
            skeletonGraphic.gameObject.SetActive(false);
        }
        else
        {
            skeletonGraphic.gameObject.SetActive(true);
        }
        gameObject.SetActive(false);

        // Scans from index 4 down so the highest type with chests wins; spritesChest needs five
        // entries.
        for (int i = 4; i>=0; --i)
        {
            var chests = ChestModel.Instance.GetChestList((ChestType)i);
            if (chests != null && chests.Count > 0)
            {
                gameObject.SetActive(true);
                textLeftChest.text = "" + chests.Count;
                imageChestImage.sprite = spritesChest[i];
                break;
            }
        }
    }

    public void OnButtonTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIChestResult);
        SetGuideFinish();
        RefreshContent();
    }

    public bool HasGuideFinish()
    {
        return PlayerPrefs.GetInt("chest_tips_guide", 0) == 1;
    }

    public void SetGuideFinish()
    {
        PlayerPrefs.SetInt("chest_tips_guide", 1);
    }
}
