/*
 * Shows a lock overlay until its unlock is bought, and records the purchase in a PlayerPrefs flag
 * keyed by dataSuffix. The price is parsed from the label's own text and compared with the
 * player's cash of the given type. That comparison sets the price color and the lock animation.
 * Buying also needs the building at 4, slot 0 to be at least Open; otherwise a tip string chosen
 * by tipsIndex is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class IceLock : MonoBehaviour {

    public Text textLockOpenCash;
    public SkeletonGraphic skeletonGraphicLock;
    public Button buttonLockUnlock;
    public int cashType;
    public int tipsIndex;
    public string dataSuffix;
	// Use this for initialization
	void Start () {
        RefreshContent();
	}

    public void RefreshContent()
    {
        // Once the flag is 1, the whole object hides itself.
        if (PlayerPrefs.GetInt("big_locked"+dataSuffix, 0) == 1)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            BigNum cash = DataManager.Instance.GetCash(cashType);
            BuildingStatus status = DuildingDataManager.GetDuildingStatus(cashType, 4, 0);
            // The price turns white when affordable and red otherwise. The "ready" animation needs
            // both enough cash and an open building.
            if (cash >= new BigNum(textLockOpenCash.text))
            {
                textLockOpenCash.color = new Color(1, 1, 1);
                buttonLockUnlock.interactable = true;
                if(status >= BuildingStatus.Open)
                {
                    skeletonGraphicLock.AnimationState.SetAnimation(0, "ready", true);
                }
                else
                {
                    skeletonGraphicLock.AnimationState.SetAnimation(0, "lock", true);
                }
            }else
            {
                textLockOpenCash.color = new Color(1, 0, 0);
                buttonLockUnlock.interactable = true;
                skeletonGraphicLock.AnimationState.SetAnimation(0, "lock", true);
            }
        }
    }

    public void OnButtonUnlockIceTapde()
    {
        AudioManager.Instance.PlayEffect("button_taped");
        BuildingStatus status = DuildingDataManager.GetDuildingStatus(cashType, 4, 0);
        if(status < BuildingStatus.Open)
        {
            UITips.contentString = MultiLanguage.GetLanguageStringById(tipsIndex);
            UIManager.Instance.OpenPanel(UIPanelType.UITips);
        }
        else
        {
            // ChangeCash receives the negated price. The flag is written and the button hidden
            // only when it returns true.
            if(DataManager.Instance.ChangeCash(cashType, new BigNum(0f) - new BigNum(textLockOpenCash.text)))
            {
                buttonLockUnlock.gameObject.SetActive(false);

                PlayerPrefs.SetInt("big_locked" + dataSuffix, 1);

                //播放解锁动画
                skeletonGraphicLock.AnimationState.SetAnimation(0, "unlock", false);
                // RefreshContent runs one second later, so the unlock animation plays before the
                // newly set flag hides the object.
                Invoke("RefreshContent", 1);
            }
        }
        
    }
	// Update is called once per frame
	void Update () {
		
	}
}
