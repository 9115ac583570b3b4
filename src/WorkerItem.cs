/*
 * Displays one Worker as a UI cell. SetWorker stores the worker and redraws, and Start redraws as
 * well. A level 0 worker shows the locked view. Any other level shows fragment progress, level,
 * the new badge, the active check mark, the multiplier and sprites picked by color. Spine
 * skeletons whose slot matches the worker type are shown, each playing an animation named from the
 * worker's flat UI index.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class WorkerItem : MonoBehaviour
{
    public GameObject objNormal;
    public GameObject objLocked;
    public SkeletonGraphic[] sgWorkers;
    public Slider slider;
    public Text textPhase;
    public Text textLevel;
    public GameObject ojbNew;
    public GameObject objSelectFrame;
    public GameObject ojbCherkMark;
    public Text textTimes;
    public Image[] imageBackFrames;
    public Image imageSliderBack;
    public Image imageSliderFill;
    public Image imageQuestionMark;
    public Image imageLockFrame;
    public Text textType;
    public Text textContent;
    public Worker worker;
    public Sprite[] spriteBackFrames;
    public SkeletonDataAsset[] skeletonDataAssets;
    public Color[] colorsQuestionMark;
    public Color[] colorsLockFrame;
    public Sprite[] spSliderBack;
    public Sprite[] spSliderFill;
    public GameObject objTimes;
    public GameObject objUpTips;
    public Image imageBottom;
    public Sprite[] spBottom;

    /// <summary>
    /// Read only inside RefreshContent, so set them before SetWorker or call RefreshContent again
    /// after changing them.
    /// </summary>
    public bool isActive;
    public bool isSelect;

    public void SetWorker(Worker w)
    {
        worker = w;
        RefreshContent();
    }

    /// <summary>
    /// Reverse of CollectibleModel's GetColor/GetIndex mapping; color 1 idx 2 gives 6, and color 3
    /// gives 9 for any idx.
    /// </summary>
    private int GetUIIndex(int color, int idx)
    {
        int uiIndex = 0;
        if (color == 0)
        {
            uiIndex = idx;
        }
        else if (color == 1)
        {
            uiIndex = idx + 4;
        }
        else if (color == 2)
        {
            uiIndex = idx + 7;
        }
        else
        {
            uiIndex = 9;
        }
        return uiIndex;
    }

    public void RefreshContent()
    {
        if (worker != null)
        {
            if (worker.level == 0)
            {
                objNormal.SetActive(false);
                objLocked.SetActive(true);
            }
            else
            {
                objNormal.SetActive(true);
                objLocked.SetActive(false);
                // The cast avoids integer division; 3 of 8 fragments fills the slider to 0.375.
                slider.value = (float)worker.currentFragmentCount / worker.totalFragmentCount;
                textPhase.text = worker.currentFragmentCount + "/" + worker.totalFragmentCount;
                textLevel.text = MultiLanguage.GetLanguageStringById(83) + " " + worker.level;

                if (worker.isNew)
                {
                    ojbNew.SetActive(true);
                }
                else
                {
                    ojbNew.SetActive(false);
                }

                if (isActive)
                {
                    ojbCherkMark.SetActive(true);
                }
                else
                {
                    ojbCherkMark.SetActive(false);
                }
                
                textTimes.text = "x" + worker.times;
                for (var n = 0; n < imageBackFrames.Length; n++)
                {
                    // Sprite and color arrays are indexed by worker.color, so each one needs an
                    // entry for every color that is used.
                    imageBackFrames[n].sprite = spriteBackFrames[worker.color];
                }
                imageSliderBack.sprite = spSliderBack[worker.color];
                imageSliderFill.sprite = spSliderFill[worker.color];

                imageBottom.sprite = spBottom[worker.color];
            }

            // These two colors are applied in both the locked and unlocked states.
            imageQuestionMark.color = colorsQuestionMark[worker.color];
            imageLockFrame.color = colorsLockFrame[worker.color];

            if (isSelect)
            {
                objSelectFrame.SetActive(true);
            }
            else
            {
                objSelectFrame.SetActive(false);
            }

            // Skeletons are grouped in threes by worker type: slot i%3 must equal worker.type for
            // the skeleton to be shown. Its animation uses a per-slot prefix and the UI index plus
            // one, so color 0 index 2 in slot 0 plays "standy_3".
            for (var i = 0; i < sgWorkers.Length; i++)
            {
                int uiIndex = GetUIIndex(worker.color, worker.index);
                if (worker.type == i % 3)
                {
                    sgWorkers[i].gameObject.SetActive(true);
                }
                else
                {
                    sgWorkers[i].gameObject.SetActive(false);
                }
                sgWorkers[i].freeze = false;
                // The animation is set only when the skeleton's parent is active in itself and the
                // skeleton has an AnimationState.
                if (sgWorkers[i].transform.parent.gameObject.activeSelf )
                {
                    if (sgWorkers[i].AnimationState != null)
                    {
                        switch (i % 3)
                        {
                            case 0:
                                sgWorkers[i].AnimationState.SetAnimation(0, "standy_" + (uiIndex + 1), true);
                                break;
                            case 1:
                                sgWorkers[i].AnimationState.SetAnimation(0, "cash_ready_" + (uiIndex + 1), true);
                                break;
                            case 2:
                                sgWorkers[i].AnimationState.SetAnimation(0, "idle_r2_" + (uiIndex + 1), true);
                                break;
                        }
                    }
                }
            }

            // textType is optional; when it is assigned, textContent, objTimes and objUpTips are
            // used without null checks.
            if (textType != null)
            {
                // Localized string ids are offset by color from 267 and by type from 272.
                textType.text = MultiLanguage.GetLanguageStringById(267+worker.color) +" ";
                textType.color = colorsLockFrame[worker.color];

                if (worker.level == 0)
                {
                    textContent.text = MultiLanguage.GetLanguageStringById(271) + " " + MultiLanguage.GetLanguageStringById(272 + worker.type);
                }
                else
                {
                    textContent.text = "x" + worker.times + " " + MultiLanguage.GetLanguageStringById(272 + worker.type);
                }

                if (worker.level == 0)
                {
                    objTimes.SetActive(false);
                    objUpTips.SetActive(true);
                }
                else
                {
                    objTimes.SetActive(true);
                    objUpTips.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Redraws on start so that a worker assigned before the object became active is shown.
    /// </summary>
    void Start()
    {
        RefreshContent();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
