/*
 * Drives two side buttons from a refresh that runs once per second. The refresh shows the prestige
 * button when some building's prestige cost is below the player's cash. It shows the holiday offer
 * once at least four floors are open and the pack has not been bought. Tapping prestige hands the
 * found cash type and building to UIPrestige before opening its panel.
 */
using UnityEngine;

public class LeftButtons : MonoSingleton<LeftButtons>
{
    public GameObject objHolidayOffer;

    public GameObject objPrestigeButton;
    private int cashType = 0;
    /// <summary>
    /// -1 means no building qualifies; it is reset at the start of each refresh.
    /// </summary>
    private int buildingIndex = -1;

    public void OnButtonHolidayOfferTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        UIManager.Instance.OpenPanel(UIPanelType.UIHolidayOffer);
    }

    public void OnButtonPrestigeTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // These values come from the latest RefreshContent run, at most about a second old.
        UIPrestige.cashType = cashType;
        UIPrestige.building = buildingIndex;
        UIManager.Instance.OpenPanel(UIPanelType.UIPrestige);
    }

	void Start()
    {
        RefreshContent();
        InvokeRepeating("RefreshContent", 1, 1);
    }

	void OnDestroy()
	{
		// Stops the repeating refresh so it no longer targets the destroyed object.
		CancelInvoke ("RefreshContent");
	}

    public static void SetHolidayPackBought()
    {
        PlayerPrefs.SetInt("holiday_pack_bought", 1);
    }

    /// <summary>
    /// Picks the first cash type and building, scanning cash types in order, that has a next prestige
    /// level whose cost is below the player's cash; -1 means none qualifies.
    /// </summary>
    public void RefreshContent()
    {
        buildingIndex = -1;
        // Scans 3 cash types by 5 buildings; the inner break only leaves one cash type, so the
        // check below ends the outer loop.
        for (int i = 0; i < 3; i++) {
            for (int j = 0; j < 5; j++)
            {
                // A building with no next prestige level has no cost to compare.
                if (DataManager.Instance.GetBuidingNextPrestigeTimes(i, j) <= 0)
                {
                    continue;
                }
                string prestigeCash = DataManager.Instance.GetBuidingPrestigeCashString(i, j);
                BigNum needPrestige = new BigNum(prestigeCash);
                // Strictly below: cash equal to the cost does not qualify.
                if (needPrestige < DataManager.Instance.GetCash(i))
                {
                    buildingIndex = j;
                    cashType = i;
                    break;
                }
            }
            if (buildingIndex != -1)
            {
                break;
            }
        }
        
        if (buildingIndex >= 0)
        {
            objPrestigeButton.SetActive(true);
        }
        else {
            objPrestigeButton.SetActive(false);
        }
        
        if (FloorStoreOpenMananger.openLayerCount >= 4){
            if (PlayerPrefs.GetInt("holiday_pack_bought", 0) != 1)
            {
                objHolidayOffer.SetActive(true);

            }
            else
            {
                objHolidayOffer.SetActive(false);
            }
            
        }else {
            objHolidayOffer.SetActive(false);
        }
        
    }

    void Update()
    {
    }
}
