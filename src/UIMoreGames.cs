/*
 * Shows five cross-promoted games and badges the ones the player has not opened. A game counts as
 * unopened while the PlayerPrefs integer stored under its download link is 0. PlayerPrefs also
 * returns 0 for a key never written, so every game starts marked. OnEnter and the static
 * UpdateMoreCount rebuild the shared showMark flags and AdManager.moreGameCount, and ShowIcon
 * draws them. A tap opens the link, stores 1 under it and clears its mark.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIMoreGames : BasePanel
{
	public Image[] iconImage;
	public GameObject[] mark;
	/// <summary>
	/// Static so UpdateMoreCount can fill it without a panel instance. The flags keep their last
	/// values when the games are not loaded.
	/// </summary>
	public static bool[] showMark = { true, true, true, true, true };
	public Text count;
	public GameObject[] downloadButton;

	public static void UpdateMoreCount()
	{
		// The count is zeroed even when the games are not loaded, while the flags are left
		// unchanged.
		AdManager.moreGameCount = 0;
		if (AdManager.isMoreGamesLoaded)
		{
			// Update
			for (int i = 0; i < 5; i++)
			{
				showMark[i] = false;
				if (PlayerPrefs.GetInt(AdManager.Instance.downloadPath[i]) == 0)
				{
					AdManager.moreGameCount++;
					showMark[i] = true;
				}
			}
		}
	}

	public override void OnEnter()
	{
		base.OnEnter();
		AdManager.moreGameCount = 0;
		if (AdManager.isMoreGamesLoaded)
		{
			// Update
			for (int i = 0; i < 5; i++)
			{
				showMark[i] = false;
				if (PlayerPrefs.GetInt(AdManager.Instance.downloadPath[i]) == 0)
				{
					AdManager.moreGameCount++;
					showMark[i] = true;
				}
			}
		}
		ShowIcon();
	}

	public void ShowIcon()
	{
		// mark and downloadButton share index i, and showMark has five entries. So mark may hold
		// at most five items, and downloadButton at least as many as mark.
		for (int i = 0; i < mark.Length; i++)
		{
			mark[i].SetActive(showMark[i]);
		}
		for (int j = 0; j < iconImage.Length; j++)
		{
			iconImage[j].sprite = AdManager.Instance.iconSprite[j];
		}
		count.text = AdManager.moreGameCount.ToString();
		// The count badge hides when every game has been opened.
		count.transform.parent.gameObject.SetActive(AdManager.moreGameCount > 0);

		AnimateDownloadButton();
	}

	/// <summary>
	/// Kills earlier tweens and resets scales first, so repeated calls do not stack animations.
	/// Then only the first marked button pulses, slot 0 around scale 1 and the others around their
	/// resting 0.7.
	/// </summary>
	void AnimateDownloadButton()
	{
		for (int i = 0; i < mark.Length; i++)
		{
			downloadButton[i].transform.DOKill();
			if (i == 0)
			{
				downloadButton[i].transform.localScale = Vector3.one;
			}
			else
			{
				downloadButton[i].transform.localScale = Vector3.one * 0.7f;
			}
		}

		for (int i = 0; i < mark.Length; i++)
		{
			if (mark[i].activeSelf)
			{
				if (i == 0)
				{
					downloadButton[i].transform.DOScale(new Vector3(1.05f, 0.95f, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo).Play();
				}
				else
				{
					downloadButton[i].transform.DOScale(new Vector3(0.75f, 0.65f, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo).Play();
				}
				break;
			}
		}
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnButtonMoreGamesTaped(int index)
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		// Clearing the mark guards the decrement, so tapping the same game again leaves the count
		// unchanged.
		if (showMark[index])
		{
			showMark[index] = false;
			AdManager.moreGameCount--;
		}

		ShowIcon();

		Application.OpenURL(AdManager.Instance.downloadPath[index]);

		// Storing 1 under the link keeps the game unmarked in later sessions.
		PlayerPrefs.SetInt(AdManager.Instance.downloadPath[index], 1);

		// Optional listeners are notified after the link has been opened and stored.
		if (AdManager.OndownLoad != null)
		{
			AdManager.OndownLoad();
		}

		if (SystemPorting.onOpenMore != null)
		{
			SystemPorting.onOpenMore();
		}
	}
}
