/*
 * Base for one-time guide hints stored in PlayerPrefs under "guide_" plus GetGuideName(): 0 unset,
 * 1 ready, 2 finished. The SkeletonGraphic's object is shown only while ready and not finished.
 * Starting an instance marks its guide ready.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.Events;

public class GuideOneTime : MonoBehaviour {
	SkeletonGraphic skeletonGraphic;

	public virtual string GetGuideName()
	{
		return string.Empty;
	}

	public bool IsFinish()
	{
		return PlayerPrefs.GetInt("guide_"+ GetGuideName(), 0) == 2;
	}

	public bool IsReady()
	{
		return PlayerPrefs.GetInt("guide_"+GetGuideName(), 0) == 1;
	}

	public void SetFinish()
	{
		if (!IsFinish())
		{
			PlayerPrefs.SetInt("guide_"+GetGuideName(), 2);
			if (finishAction != null)
			{
				finishAction();
			}
		}
	}

	public void SetReady()
	{
		// A finished guide never returns to ready, so its hint stays hidden.
		if (!IsReady() && !IsFinish())
		{
			PlayerPrefs.SetInt("guide_"+GetGuideName(), 1);
			if (finishAction != null)
			{
				finishAction();
			}
		}
	}

	/// <summary>
	/// Static, so shared by every instance and subclass: a state change in any guide refreshes all
	/// live guides.
	/// </summary>
	static UnityAction finishAction;
	void Start()
	{
		skeletonGraphic = GetComponent<SkeletonGraphic>();
		finishAction += RefreshContent;
		// Ready is set before the first refresh so the hint shows at once.
		SetReady();
		RefreshContent();
	}

	void OnDestroy()
	{
		finishAction -= RefreshContent;
		
	}

	void RefreshContent()
	{
		if (IsReady() && !IsFinish())
		{
			skeletonGraphic.gameObject.SetActive(true);
		}
		else
		{
			skeletonGraphic.gameObject.SetActive(false);
		}
	}
}
