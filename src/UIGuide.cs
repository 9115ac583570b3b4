using UnityEngine;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// Places a single Spine pointer over the last ready, unfinished guide step, so the step of a panel
/// opened on top gets it. The index into guideTransforms is cast to GUIDE_TYPE, so the array order
/// must match that enum.
/// </summary>
public class UIGuide : MonoSingleton<UIGuide>
{
    public RectTransform[] guideTransforms;
    public SkeletonGraphic skeletonGraphic;

    void Start()
    {
        RefreshGuide();
        // This is re-run whenever a guide step finishes, so the pointer moves on to the next step.
        DataManager.Instance.guideFinishAction += RefreshGuide;
    }

    private void RefreshGuide()
    {	
        bool isShow = false;
        for (int i = 0; i < guideTransforms.Length; i++)
		{
            if (!DataManager.Instance.IsGuideFinish((GUIDE_TYPE)i))
            {
                if(DataManager.Instance.IsGuideReady((GUIDE_TYPE)i)){
                    if(guideTransforms[i]!=null){
                        // The one-shot "guide_big" is queued and then immediately replaced on
                        // track 0 by the looping "guide".
                        skeletonGraphic.AnimationState.SetAnimation(0, "guide_big", false);
                        skeletonGraphic.AnimationState.SetAnimation(0, "guide", true);
                        skeletonGraphic.transform.localScale = new Vector3(1, 1, 1);
                        // The pointer is parented to the target's parent first so that
                        // localPosition is in the same space as the target's position. It is then
                        // placed half the target's height above it, and finally reparented onto
                        // the target so it follows it.
                        skeletonGraphic.transform.SetParent(guideTransforms[i].transform.parent);
                        skeletonGraphic.transform.localPosition = new Vector3(guideTransforms[i].transform.localPosition.x, guideTransforms[i].transform.localPosition.y + guideTransforms[i].sizeDelta.y / 2, guideTransforms[i].transform.localPosition.z);
                        skeletonGraphic.transform.SetParent(guideTransforms[i]);
                        skeletonGraphic.transform.localScale = new Vector3(1, 1, 1);
                        isShow = true;
                    }
                }
            }
		}
        // With no ready step, the pointer is hidden.
        if (!isShow)
        {
            skeletonGraphic.gameObject.SetActive(false);
        }
        else
        {
            skeletonGraphic.gameObject.SetActive(true);
        }
    }

    void Update()
    {

    }

    void OnDestroy()
    {
        DataManager.Instance.guideFinishAction -= RefreshGuide;

    }

}
