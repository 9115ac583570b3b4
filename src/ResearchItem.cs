using UnityEngine;

public class ResearchItem : MonoBehaviour {
	public GameObject objMask;
	public GameObject objCurrentOpen;
	public GameObject objSelect;
	public GameObject objUpgradeArrow;
	public ResearchStars researchStars;

	public int type = 0; //0 green, 1 blue, 2 red
	public int index = 0;

	public bool isCurrentCanOpen = false;
	public bool isSelect = false;

	public int level = 0;

	/// <summary>
	/// Rebuilds the cell from stored state; gears is the cost of the step from the current level.
	/// </summary>
	public void RefreshContent () 
	{
		level = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel(type, index);
		int gears = BaseSingleton<ResearchModel>.Instance.GetUpgradeGears(type, index, level);

		if (level == 0)
		{
			objMask.SetActive(true);
		}
		else
		{
			objMask.SetActive(false);
		}

		if (isCurrentCanOpen)
		{
			objCurrentOpen.SetActive(true);
		}
		else
		{
			objCurrentOpen.SetActive(false);
		}

		if (isSelect)
		{
			objSelect.SetActive(true);
		}
		else
		{
			objSelect.SetActive(false);
		}

		researchStars.Level = level;

		int gearsCount = BaseSingleton<ResearchModel>.Instance.GetResearchGearCount((ResearchType)type);
		// Arrow shows only if the stored gears cover this step and the level is below the cap of 10.
		// Example: green level 3 needs 3 gears.
		if (gears <= gearsCount && level < 10)
		{
			objUpgradeArrow.SetActive(true);
		}
		else
		{
			objUpgradeArrow.SetActive(false);
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
