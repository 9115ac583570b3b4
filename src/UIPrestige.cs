/*
 * Shows the prestige offer for one building, chosen through the static cashType and building
 * fields that the prestige menu sets before opening this panel. RefreshContent reads the current
 * and next multiplier and the price. A building with no next level shows the coming-soon view
 * instead. Tapping prestige spends the price, raises the building's prestige count, makes it the
 * current building and reloads the game. GetTitleString is shared with the success panel to build
 * the heading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIPrestige : BasePanel
{
	public GameObject prestige;
	public GameObject comingSoon;
	public Text textTitel;
	public Text textFromTimes;
	public Text textToTimes;
	public Text textCashNeeded;
	public Button buttonPrestige;
	public static int cashType = 0;
	public static int building;

	public Image[] imageBigCashes;
	/// <summary>
	/// Price from the last refresh that found a next level. The tap handler spends this value.
	/// </summary>
	BigNum cashNeed = new BigNum (0);

	public override void OnEnter()
	{
		base.OnEnter();
		RefreshContent();
	}

	public override void RefreshContent()
	{
		base.RefreshContent();

		// Every big cash icon shows the sprite of the selected cash type.
		for (int i = 0; i < imageBigCashes.Length; i++) {
			imageBigCashes [i].sprite = CashBigIcon.GetCashSprite(cashType);
		}
		int prevTimes = DataManager.Instance.GetBuidingPrestigeTimes(cashType, building);
		int toTimes = DataManager.Instance.GetBuidingNextPrestigeTimes(cashType, building);

		textTitel.text = GetTitleString(cashType, building);
		if (toTimes > 0)
		{
			// The cost table has a column only for prestiges that have a next level.
			string prestigeCash = DataManager.Instance.GetBuidingPrestigeCashString(cashType, building);
			cashNeed = new BigNum(prestigeCash);
			prestige.SetActive(true);
			comingSoon.SetActive(false);
			textFromTimes.text = prevTimes + "X";
			textToTimes.text = toTimes + "X";
			textCashNeeded.text = prestigeCash;
			// Red price text marks a short balance. The button stays interactable in both cases,
			// and SpendCash in the tap handler decides.
			if (cashNeed > DataManager.Instance.GetCash(cashType))
			{
				textCashNeeded.color = new Color(1, 0, 0, 1);
				buttonPrestige.interactable = true;
			}
			else
			{
				textCashNeeded.color = new Color(1, 1, 1, 1);
				buttonPrestige.interactable = true;
			}
		}
		else
		{
			prestige.SetActive(false);
			comingSoon.SetActive(true);
		}
	}

	public void OnButtonPrestigeTaped()
	{
		// If SpendCash fails, nothing changes and the not-enough-cash tip, string 100, is shown.
		if (DataManager.Instance.SpendCash(cashType, cashNeed))
		{
			OnCloseAnimationFinshied();
			MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
			// The raised count is stored and also set as the current prestige before the reload
			// through scene_loading.
			int times = DataManager.Instance.GetBuidingPrestige(cashType, building);
			DataManager.Instance.SetBuidingPrestige(cashType, building, times + 1);

			DataManager.Instance.SetCurrentBuilding(building);
			DataManager.Instance.SetCurrentCashType(cashType);
			DataManager.Instance.SetCurrentPrestige(times + 1);
			GameManager.CleanUp();
			SceneManager.LoadScene("scene_loading");
		}
		else
		{
			UITips.contentString = MultiLanguage.GetLanguageStringById(100);
			UIManager.Instance.OpenPanel(UIPanelType.UITips);
		}
	}

	/// <summary>
	/// Builds building name, optional cash name and suffix. Buildings 0 to 4 pick strings 47 to 51,
	/// any other value falls back to 47, and string 54 ends every title. cashString starts as one
	/// space, and a cash type c above 0 adds string 323 + c - 1 and another space. Example: cash
	/// type 2, building 1 gives string 48, a space, string 324, a space, string 54.
	/// </summary>
	public static string GetTitleString(int cashType, int building)
	{
		string cashString = " ";
		if (cashType > 0)
		{
			cashString += MultiLanguage.GetLanguageStringById(323 + cashType - 1) + " ";
		}
		switch (building)
		{
			case 0:
				return MultiLanguage.GetLanguageStringById(47) + cashString + MultiLanguage.GetLanguageStringById(54);
			case 1:
				return MultiLanguage.GetLanguageStringById(48) + cashString + MultiLanguage.GetLanguageStringById(54);
			case 2:
				return MultiLanguage.GetLanguageStringById(49) + cashString + MultiLanguage.GetLanguageStringById(54);
			case 3:
				return MultiLanguage.GetLanguageStringById(50) + cashString + MultiLanguage.GetLanguageStringById(54);
			case 4:
				return MultiLanguage.GetLanguageStringById(51) + cashString + MultiLanguage.GetLanguageStringById(54);
			default:
				return MultiLanguage.GetLanguageStringById(47) + cashString + MultiLanguage.GetLanguageStringById(54);
		}
	}
}
