/*
 * Lists the prestige state of all fifteen buildings, using the same index split as the building
 * menu: index i is cash type i / 5 and building i % 5. RefreshContent shows a row only for
 * buildings at unlocked or a later status, each with its prestige count, multiplier and boosted
 * idle rate. A tap hands the index to UIPrestige and opens it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPrestigeMenu : BasePanel
{
	public GameObject[] normalItems;
	public Text[] textNormalTimes;
	public Text[] textNormalIdles;
	public Text[] textNormalPrestige;
	public override void OnEnter()
	{
		base.OnEnter();
		RefreshContent();
	}

	public override void RefreshContent()
	{
		base.RefreshContent();
		for (int i = 0; i < 15; i++)
		{
			int cashType = i / 5;
			int building = i % 5;
			BuildingStatus status = DuildingDataManager.GetDuildingStatus(cashType, building, 0);
			if (status >= BuildingStatus.unlocked)
			{
				normalItems[i].SetActive(true);
			}
			else
			{
				normalItems[i].SetActive(false);
			}

			int prestigeTime = DataManager.Instance.GetBuidingPrestige(cashType, building);

			textNormalPrestige[i].text = "" + prestigeTime;
			// A building that has never prestiged shows no count badge.
			if (prestigeTime == 0)
			{
				textNormalPrestige[i].gameObject.SetActive(false);
			}
			else
			{
				textNormalPrestige[i].gameObject.SetActive(true);
			}
			int times = DataManager.Instance.GetBuidingPrestigeTimes(cashType, building);
			textNormalTimes[i].text = times + "x";
			BigNum idlecash = DataManager.Instance.GetIdleCash(cashType, building);
			// The base idle cash is multiplied by the warehouse booster total and shown per
			// second.
			textNormalIdles[i].text = (idlecash * WareHouseBoosters.totalTimes).GetString() + "/s";

		}
	}

	public void OnButtonPrestigeTaped(int index)
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		// UIPrestige reads these statics in its RefreshContent, so they are set before the panel
		// opens.
		UIPrestige.cashType = index / 5;
		UIPrestige.building = index % 5;
		UIManager.Instance.OpenPanel(UIPanelType.UIPrestige);
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
