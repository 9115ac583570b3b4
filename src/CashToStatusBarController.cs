/*
 * Plays a status-bar animation that shows an amount of cash, then credits that amount, scaled by
 * the warehouse booster, to the current cash type. The animator's "status" integer is 1 while the
 * amount is shown and 0 otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CashToStatusBarController : MonoBehaviour
{
	public GameObject gameObjectCashToStatusBar;
	public Animator animatorCashToStatusBar;
	public Text textCash;

	void Start()
	{
		Init ();
	}

	public void Init()
	{
		animatorCashToStatusBar.SetInteger ("status", 0);
	}

	private IEnumerator AnimationCoroutine(BigNum cashToAdd)
	{
		// Max keeps the factor at least 1: an amount of 100 stays 100 when totalTimes is 0.5, and
		// becomes 300 when totalTimes is 3.
		BigNum cash = cashToAdd * (Mathf.Max (1f, WareHouseBoosters.totalTimes));
		textCash.text = cash.GetString ();
		animatorCashToStatusBar.SetInteger ("status", 1);

		yield return new WaitForSeconds (1.8f);

		animatorCashToStatusBar.SetInteger ("status", 0);
		DataManager.Instance.ChangeCash (DataManager.Instance.GetCurrentCashType (), cash);
	}

	public void ShowAnimation(BigNum cashToAdd)
	{
		StartCoroutine (AnimationCoroutine(cashToAdd));
	}
		
	void Update()
	{
	}
}
