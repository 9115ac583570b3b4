/*
 * Purchase confirmation panel. Entering it renames its GameObject to UIPurchaseSuccessful.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPurchaseSuccessful : BasePanel
{

	public override void OnEnter()
	{
		base.OnEnter();
		name = "UIPurchaseSuccessful";
	}

	void Start()
	{

	}

	void Update()
	{

	}

	public void OnButtonBuyCoinsTaped(int index)
	{
	}
}
