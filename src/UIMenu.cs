/*
 * Drives the building-selection menu. It has fifteen building slots, laid out as three cash types
 * of five buildings each, and redraws them from the building status store every second while the
 * panel is open. A slot index i maps to cash type i / 5 and building i % 5, so index 7 is cash
 * type 1, building 2, and every handler uses the same split. Taps move a slot through its status
 * values and then redraw, and RefreshContent collapses every slot that is not the current
 * selection. Unlocking spends cash, marks the following slot as the next to buy and loads the
 * chosen building, and the menu also shows the current expedition's state.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIMenu : BasePanel
{
	/// <summary>
	/// Slot roots ordered by index. Each needs children named Lock, ImageBottom, ButtonEnter,
	/// ButtonUnlock and ImageFrame, and ImageBottom needs Horizontal/TextCost and
	/// Horizontal/TextCash, because RefreshContent reaches through these lookups without null
	/// checks.
	/// </summary>
	public Transform[] normalBuidingItems;
	/// <summary>
	/// Shown only while building 1 of cash type 0 has reached can_unlock or any status declared
	/// after it.
	/// </summary>
	public GameObject objCollect;
	
	/// <summary>
	/// objPSEndIn and objPSDone share a parent, and RefreshPandaStudio hides that parent when there
	/// is no expedition or no data.
	/// </summary>
	public Text textPSTimeLeft;
	public GameObject objPSEndIn;
	public GameObject objPSDone;
	
	/// <summary>
	/// Tips marker, shown when an expedition is finished or has no data, or when none is running
	/// once six floors are open.
	/// </summary>
	public SkeletonGraphic sgPSTips;
	
	
	/// <summary>
	/// Per-slot child lookups. RefreshContent fills them again on every pass, so they always hold
	/// the latest lookup.
	/// </summary>
	Transform[] normalTransformLocks = new Transform[15];
	Transform[] normalTransformBottoms = new Transform[15];
	Transform[] normalTransformButtonEnters = new Transform[15];
	Transform[] normalTransformButtonUnlocks = new Transform[15];
	Text[] normalTextCosts = new Text[15];
	Text[] normalTextCashs = new Text[15];
	Transform[] normalSelectFrames = new Transform[15];



	/// <summary>
	/// Index of the last tapped slot, or -1 before any tap. Only this slot can stay in the expanded
	/// unlocked or enter status, because RefreshContent collapses the rest.
	/// </summary>
	int normalSelect = -1;

	public override void OnEnter()
	{
		base.OnEnter();
		RefreshContent();
		// Redraws once a second, starting one second after entry, so cash earned while the menu is
		// open can promote a slot from no_enough_cash to can_unlock.
		InvokeRepeating("RefreshContent", 1f, 1f);
	}

	public override void RefreshContent()
	{
		BuildingStatus buildingStatus = DuildingDataManager.GetDuildingStatus(0, 1, 0);

		// Relies on the declaration order of BuildingStatus, so every status declared after
		// can_unlock also shows the collect button.
		if (buildingStatus >= BuildingStatus.can_unlock)
		{
			objCollect.SetActive(true);
		}
		else
		{
			objCollect.SetActive(false);

		}

		// The first pass re-finds each slot's children and writes its idle-cash text. The status
		// switch below replaces that text with the unlock price for locked, no_enough_cash and
		// can_unlock slots, so the idle value stays visible only on slots already bought.
		for (int i = 0; i < 15; i++)
		{
			normalTransformLocks[i] = normalBuidingItems[i].Find("Lock");
			normalTransformBottoms[i] = normalBuidingItems[i].Find("ImageBottom");
			normalTransformButtonEnters[i] = normalBuidingItems[i].Find("ButtonEnter");
			normalTransformButtonUnlocks[i] = normalBuidingItems[i].Find("ButtonUnlock");
			normalTextCosts[i] = normalTransformBottoms[i].Find("Horizontal/TextCost").gameObject.GetComponent<Text>();
			normalTextCashs[i] = normalTransformBottoms[i].Find("Horizontal/TextCash").gameObject.GetComponent<Text>();
			normalSelectFrames[i] = normalBuidingItems[i].Find("ImageFrame");
			// For IdleCash
			float leftTime = TimeManager.Instance.GetLeftBuidingDeltaTime(i / 5, i % 5);
			// With two seconds or less the label shows 0. Above that it shows the idle cash
			// computed from leftTime for this slot's cash type and building.
			if (leftTime > 2)
			{
				normalTextCashs[i].text = WareHouseBoosters.GetIdleCashByTime(leftTime, i / 5, i % 5).GetStringForShow();
			}
			else
			{
				normalTextCashs[i].text = "0";
			}
		}

		// Update building item.
		for (int machineType = 0; machineType < 15; machineType++)
		{
			int cashType = machineType / 5;
			int building = machineType % 5;
			// Only the selected slot shows its highlight frame.
			if (machineType == normalSelect)
			{
				normalSelectFrames[machineType].gameObject.SetActive(true);
			}
			else
			{
				normalSelectFrames[machineType].gameObject.SetActive(false);
			}
			BuildingStatus status = DuildingDataManager.GetDuildingStatus(cashType, building, 0);
			// cash is the balance of this slot's cash type and openCash is its unlock price.
			BigNum cash = DataManager.Instance.GetCash(cashType);
			BigNum openCash = DuildingDataManager.GetDuildingOpenCash(cashType, building, 0);
			int currentCashType = DataManager.Instance.GetCurrentCashType();
			int currentBuilding = DataManager.Instance.GetCurrentBuilding();
			// Each status decides which of lock, bottom bar, enter button and unlock button are
			// shown. Three branches write a new status and call RefreshContent again. Each write
			// moves the slot to a status whose branch does not write again, so the recursion ends
			// after one extra pass per changed slot.
			switch (status)
			{
				case BuildingStatus.locked:
					normalTransformLocks[machineType].gameObject.SetActive(true);
					normalTransformBottoms[machineType].gameObject.SetActive(false);
					normalTransformButtonEnters[machineType].gameObject.SetActive(false);
					normalTransformButtonUnlocks[machineType].gameObject.SetActive(false);
					normalTextCashs[machineType].text = openCash.GetString();
					break;
				case BuildingStatus.no_enough_cash:
					normalTransformLocks[machineType].gameObject.SetActive(false);
					normalTransformBottoms[machineType].gameObject.SetActive(true);
					normalTransformButtonEnters[machineType].gameObject.SetActive(false);
					normalTransformButtonUnlocks[machineType].gameObject.SetActive(false);
					// Red cost and price text marks a slot the player cannot afford yet.
					normalTextCosts[machineType].color = new Color(1, 0, 0, 1);
					normalTextCashs[machineType].color = new Color(1, 0, 0, 1);
					normalTextCashs[machineType].text = openCash.GetString();
					// The comparison is strictly greater, so with cash exactly equal to the price
					// the slot stays in no_enough_cash. Once affordable, the slot is promoted and
					// the whole menu is redrawn.
					if (cash > openCash)
					{
						DuildingDataManager.SetDuildingStatus(cashType, building, 0, BuildingStatus.can_unlock);
						RefreshContent();
					}
					break;
				case BuildingStatus.can_unlock:
					normalTransformLocks[machineType].gameObject.SetActive(false);
					normalTransformBottoms[machineType].gameObject.SetActive(true);
					normalTransformButtonEnters[machineType].gameObject.SetActive(false);
					normalTransformButtonUnlocks[machineType].gameObject.SetActive(false);

					normalTextCosts[machineType].color = new Color(1, 1, 1, 1);
					normalTextCashs[machineType].color = new Color(1, 1, 1, 1);
					normalTextCashs[machineType].text = openCash.GetString();

					break;
				// unlocked is the expanded form of can_unlock that reveals the unlock button. Only
				// the selected slot keeps it, so selecting another slot collapses this one on the
				// next redraw.
				case BuildingStatus.unlocked:
					normalTransformLocks[machineType].gameObject.SetActive(false);
					normalTransformBottoms[machineType].gameObject.SetActive(true);
					normalTransformButtonEnters[machineType].gameObject.SetActive(false);
					normalTransformButtonUnlocks[machineType].gameObject.SetActive(true);
					normalTextCosts[machineType].color = new Color(1, 1, 1, 1);
					normalTextCashs[machineType].color = new Color(1, 1, 1, 1);
					if (machineType != normalSelect)
					{
						DuildingDataManager.SetDuildingStatus(cashType, building, 0, BuildingStatus.can_unlock);
						RefreshContent();
					}
					break;
				// can_enter marks a bought building. Its cost label is hidden, leaving the
				// idle-cash text written in the first pass.
				case BuildingStatus.can_enter:
					normalTransformLocks[machineType].gameObject.SetActive(false);
					normalTransformBottoms[machineType].gameObject.SetActive(true);
					normalTransformButtonEnters[machineType].gameObject.SetActive(false);
					normalTransformButtonUnlocks[machineType].gameObject.SetActive(false);
					normalTextCosts[machineType].color = new Color(1, 1, 1, 1);
					normalTextCosts[machineType].gameObject.SetActive(false);
					normalTextCashs[machineType].color = new Color(1, 1, 1, 1);
					// The bottom bar hides for the building being played.
					if (currentCashType == cashType && currentBuilding == building)
					{
						normalTransformBottoms[machineType].gameObject.SetActive(false);
					}
					break;
				// enter is the expanded form of can_enter that reveals the enter button. Like
				// unlocked, only the selected slot keeps it.
				case BuildingStatus.enter:
					normalTransformLocks[machineType].gameObject.SetActive(false);
					normalTransformBottoms[machineType].gameObject.SetActive(true);
					normalTransformButtonEnters[machineType].gameObject.SetActive(true);
					normalTransformButtonUnlocks[machineType].gameObject.SetActive(false);
					normalTextCosts[machineType].color = new Color(1, 1, 1, 1);
					normalTextCosts[machineType].gameObject.SetActive(false);
					normalTextCashs[machineType].color = new Color(1, 1, 1, 1);
					// As in can_enter, the building currently being played hides its bottom bar.
					if (currentCashType == cashType && currentBuilding == building)
					{
						normalTransformBottoms[machineType].gameObject.SetActive(false);
					}
					if (machineType != normalSelect)
					{
						DuildingDataManager.SetDuildingStatus(cashType, building, 0, BuildingStatus.can_enter);
						RefreshContent();
					}
					break;
			}
		}

		// Runs at the end of every pass, including the nested passes started by status writes.
		RefreshPandaStudio();

	}


	/// <summary>
	/// Reads the current expedition's remaining time: 0 means finished, -1 means no data, and a
	/// positive value is shown as the time left.
	/// </summary>
	public void RefreshPandaStudio()
	{
		ExpeditionItem currentExpedition = ExpeditionModel.Instance.GetCurrentExpedition();
		if (currentExpedition == null)
		{
			objPSEndIn.transform.parent.gameObject.SetActive(false);
				// Below six open floors, the tips marker keeps whatever state it already had.
				if(FloorStoreOpenMananger.openLayerCount>=6)
				{
					sgPSTips.gameObject.SetActive(true);
				}
			return;
		}

		objPSEndIn.transform.parent.gameObject.SetActive(true);

		float time = currentExpedition.GetLeftTime();
		// These are exact comparisons, so a negative value other than -1 matches no branch and
		// leaves the widgets as they were.
		if (time == 0)
		{
			// Time Out
			textPSTimeLeft.text = Utility.GetTimeSting(time);
			sgPSTips.gameObject.SetActive(true);
			objPSEndIn.SetActive(false);
			objPSDone.SetActive(true);
		}
		else if (time == -1)
		{
			// no data
			objPSEndIn.transform.parent.gameObject.SetActive(false);
			sgPSTips.gameObject.SetActive(true);
		}
		else if (time > 0)
		{
			sgPSTips.gameObject.SetActive(false);
			objPSEndIn.SetActive(true);
			textPSTimeLeft.text = Utility.GetTimeSting(time);
			objPSDone.SetActive(false);
		}
	}

	/// <summary>
	/// Records the tapped slot as the selection, then advances it one step. can_unlock expands to
	/// unlocked, can_enter and enter toggle the enter button, and no_enough_cash shows tip string
	/// 100. locked and unlocked only change the selection. The final redraw collapses the
	/// previously selected slot.
	/// </summary>
	public void OnButtonBuildingTaped(int index)
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

		BuildingStatus status = DuildingDataManager.GetDuildingStatus(index / 5, index % 5, 0);

		normalSelect = index;

		switch (status)
		{
			case BuildingStatus.locked:
				break;
			case BuildingStatus.no_enough_cash:
				UITips.contentString = MultiLanguage.GetLanguageStringById(100);
				UIManager.Instance.OpenPanel(UIPanelType.UITips);
				break;
			case BuildingStatus.can_unlock:
				DuildingDataManager.SetDuildingStatus(index / 5, index % 5, 0, BuildingStatus.unlocked);
				break;
			case BuildingStatus.unlocked:
				break;
			case BuildingStatus.can_enter:
				DuildingDataManager.SetDuildingStatus(index / 5, index % 5, 0, BuildingStatus.enter);
				break;
			case BuildingStatus.enter:
				DuildingDataManager.SetDuildingStatus(index / 5, index % 5, 0, BuildingStatus.can_enter);
				break;
		}
		RefreshContent();
	}

	public void OnButtonEnterTaped(int index)
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		// If the tapped slot is already being played, only the menu closes. Otherwise the slot
		// becomes current and the game is cleaned up and reloaded through scene_loading.
		if (DataManager.Instance.GetCurrentBuilding() == index % 5 && DataManager.Instance.GetCurrentCashType() == index / 5)
		{
			OnCloseButtonTaped();
			return;
		}
		DataManager.Instance.SetCurrentBuilding(index % 5);
		DataManager.Instance.SetCurrentCashType(index / 5);

		GameManager.CleanUp();
		SceneManager.LoadScene("scene_loading");
	}

	public void OnButtonUnlockTaped(int index)
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		BigNum cashNeed = DuildingDataManager.GetDuildingOpenCash(index / 5, index % 5, 0);
		// Subtracts the price by passing its negation to ChangeCash. If that call reports failure,
		// no status changes.
		if (DataManager.Instance.ChangeCash(index / 5, new BigNum(0) - cashNeed))
		{
			// The bought slot becomes enterable and the next index becomes the next to buy. For
			// the last building of a cash type (index % 5 == 4), the next index starts a new cash
			// type, so it becomes enterable at once and the one after it is next to buy. Example:
			// index 4 makes index 5 (cash type 1, building 0) enterable and index 6 next to buy.
			DuildingDataManager.SetDuildingStatus(index / 5, index % 5, 0, BuildingStatus.can_enter);
			DuildingDataManager.SetDuildingStatus((index + 1) / 5, (index + 1) % 5, 0, BuildingStatus.no_enough_cash);
			if (index % 5 == 4)
			{
				DuildingDataManager.SetDuildingStatus((index + 1) / 5, (index + 1) % 5, 0, BuildingStatus.can_enter);
				DuildingDataManager.SetDuildingStatus((index + 2) / 5, (index + 2) % 5, 0, BuildingStatus.no_enough_cash);
			}
			// Enters the bought building straight away, which reloads the scene.
			OnButtonEnterTaped(index);
		}
	}

	/// <summary>
	/// This handler and the four below each play the tap sound and open one panel through
	/// UIManager.
	/// </summary>
	public void OnButtonPrestigeTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		UIManager.Instance.OpenPanel(UIPanelType.UIPrestigeMenu);
	}

	public void OnButtonCollectTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		UIManager.Instance.OpenPanel(UIPanelType.UICollectMenu);
	}

	public void OnButtonExpeditionsTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		UIManager.Instance.OpenPanel(UIPanelType.UIExpeditions);
	}

	public void OnButtonResearchTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		UIManager.Instance.OpenPanel(UIPanelType.UIResearch);
	}

	public void OnButtonCollectiblesTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		UIManager.Instance.OpenPanel(UIPanelType.UIChestResult);
	}

	public static void InitPageIndex()
	{
		// Stores 1 under the last_index_menu preference key.
		PlayerPrefs.SetInt("last_index_menu", 1);
	}
}
