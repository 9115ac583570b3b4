/*
 * Tracks a one-time purchase flag in PlayerPrefs and keeps this object visible only until that
 * flag is set. SetBought grants the booster on the first call only, then invokes the shared static
 * actionChange so every live instance hides itself, and opens a bottom tip panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NextPurchase : MonoBehaviour {

	/// <summary>
	/// Shared by all instances: each adds RefreshContent in Start and removes it in OnDestroy, so a
	/// destroyed object is never called.
	/// </summary>
	private static UnityEngine.Events.UnityAction actionChange;

	public static bool HasBought()
	{
		return PlayerPrefs.GetInt("next_purchase", 0) == 1;
	}

	public static void SetBought()
	{
		if (!HasBought()) {
			PlayerPrefs.SetInt("next_purchase", 1);

			BoosterDataManager.Instance.ChangeBooster (BOOSTER_TYPE.BOOSTER_50X, 1, BOOSTER_TIME.BOOSTER_TIME_5M);
			if (actionChange != null) {
				actionChange ();
			}

			UITipsBottom.contentString = MultiLanguage.GetLanguageStringById(316) + " 50x 5m";
			UIManager.Instance.OpenPanel (UIPanelType.UITipsBottom);
		}
	}

	void Start ()
	{
		RefreshContent ();
		actionChange += RefreshContent;
	}

	void OnDestroy()
	{
		actionChange -= RefreshContent;
	}

	void RefreshContent()
	{
		if (HasBought ()) {
			gameObject.SetActive (false);
		} else {
			gameObject.SetActive (true);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
