/*
 * Keeps a row of toggles in step with a ScrollPage and lets a tap on the row change the page.
 * RefreshContent turns on only the toggle whose position equals scrollPage.index, and it runs on
 * every indexChangedAction after Start subscribes it. Update hit-tests each mouse release in local
 * space and then calls UserTapedToggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageIndex : MonoBehaviour {
	
	public Toggle[] toggles;
	public ScrollPage scrollPage;

	public void UserTapedToggle()
	{
		// The loop does not stop at the first match, so if several toggles are on, MoveToPage runs
		// for each in order.
		for (int i = 0; i < toggles.Length; i++) {
			if (toggles [i].isOn) {
				if (scrollPage != null) {
					scrollPage.MoveToPage (i);
				}
			}
		}
	}

	public void RefreshContent()
	{
		for (int i = 0; i < toggles.Length; i++)
		{
			if (scrollPage != null) 
			{
				if (i == scrollPage.index) {
					toggles [i].isOn = true;
				} else {
					toggles [i].isOn = false;
				}
			}
		}
	}

	void Start () {
		if (scrollPage != null) {
			scrollPage.indexChangedAction += RefreshContent;
		}
		RefreshContent ();
	}

	void OnDestroy()
	{
		if (scrollPage != null) 
		{
			scrollPage.indexChangedAction -= RefreshContent;
		}
	}

	// Update is called once per frame
	void Update () {
	
		if (Input.GetMouseButtonUp (0)) {
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			Vector2 localPosition = transform.InverseTransformPoint (worldPosition);

			// Tap box is 126 by 32 local units centred on this transform; a release at local (70,
			// 0) falls outside and is ignored.
			if (localPosition.x > -63f && localPosition.x < 63f && localPosition.y > -16f && localPosition.y < 16f) {
				UserTapedToggle ();
			}
		}
	
	}
}
