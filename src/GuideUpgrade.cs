/*
 * Shows an upgrade hint whenever cash exceeds 10, until SetFinish stores 1 under "guide_finish"
 * plus guideName; after that it stays hidden. There is no ready state: it rechecks on every cash
 * change and on every finish call.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.Events;

public class GuideUpgrade : MonoBehaviour {
	static string guideName = "upgrade";
	public  static bool IsFinish()
	{
		return PlayerPrefs.GetInt("guide_finish"+guideName, 0) == 1;
	}
	
	public  static void SetFinish()
	{
		if (!IsFinish())
		{
			PlayerPrefs.SetInt("guide_finish"+guideName, 1);
			if (finishAction != null)
			{
				finishAction();
			}
		}
	}

	/// <summary>
	/// Set in the inspector, unlike the other guides, which fetch theirs with GetComponent.
	/// </summary>
	public SkeletonGraphic skeletonGraphic;
	/// <summary>
	/// Static, so a finish call refreshes every live instance.
	/// </summary>
	static UnityAction finishAction;
	void Start()
	{

		finishAction += RefreshContent;
		// The hint follows the cash, so it shows once the cash passes 10.
		DataManager.Instance.cashChangeAction += RefreshContent;
		RefreshContent();
	}

	void OnDestroy()
	{
		finishAction -= RefreshContent;
		DataManager.Instance.cashChangeAction -= RefreshContent;
		
	}
	
	void RefreshContent()
	{
		if (!IsFinish() && DataManager.Instance.GetCurrentCash() > new BigNum(10f))
		{
			skeletonGraphic.gameObject.SetActive(true);
		}
		else
		{
			skeletonGraphic.gameObject.SetActive(false);
		}
	}
}
