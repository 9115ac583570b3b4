/*
 * Shows a hint once current cash exceeds 100, keeping state in PlayerPrefs under "guide_finish"
 * plus guideName: 1 ready, 2 finished. Ready is never cleared by this code; SetFinish hides the
 * hint for good.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.Events;

public class GuideOpenHireManager : MonoBehaviour {
	SkeletonGraphic skeletonGraphic;

	static string guideName = "open_hire_manager";
	public  static bool IsFinish()
	{
		return PlayerPrefs.GetInt("guide_finish"+guideName, 0) == 2;
	}

	public static  bool IsReady()
	{
		return PlayerPrefs.GetInt("guide_finish"+guideName, 0) == 1;
	}

	public static  void SetFinish()
	{
		if (!IsFinish())
		{
			PlayerPrefs.SetInt("guide_finish"+guideName, 2);
			if (finishAction != null)
			{
				finishAction();
			}
		}
	}

	public static void SetReady()
	{
		// IsFinish is not checked here; RefreshContent only calls it while not finished.
		if (!IsReady())
		{
			PlayerPrefs.SetInt("guide_finish"+guideName, 1);
			if (finishAction != null)
			{
				finishAction();
			}
		}
	}

	static UnityAction finishAction;
	void Start()
	{
		skeletonGraphic = GetComponent<SkeletonGraphic>();
		finishAction += RefreshContent;
		// The cash listener is added only while not yet ready; once ready, cash no longer changes
		// the outcome. Removing it in OnDestroy does nothing if it was never added.
		if (!IsReady())
		{
			DataManager.Instance.cashChangeAction += RefreshContent;
		}
		RefreshContent();
	}

	void OnDestroy()
	{
		finishAction -= RefreshContent;
		DataManager.Instance.cashChangeAction -= RefreshContent;
	}

	void RefreshContent()
	{
		// Both sides are BigNum values, so cash is compared with 100.
		if (!IsFinish() && DataManager.Instance.GetCurrentCash() > new BigNum(100f))
		{
			SetReady();
		}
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
