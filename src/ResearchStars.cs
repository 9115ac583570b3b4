/*
 * Shows an item's level as a row of star objects plus a localised label, and hides itself entirely
 * at level 0.
 */
using UnityEngine;

public class ResearchStars : MonoBehaviour {
	int level = 0;
	public GameObject[] objStars;
	public UnityEngine.UI.Text textLevel;

	// Use this for initialization
	void Start () {
		
	}
	void Update () {
		
	}

	public int Level
	{
		set
		{
			level = value;

			// Level 0 deactivates this whole object, so the stars and label are not updated.
			if (level == 0)
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
				for (int i = 0; i < objStars.Length; ++i)
				{
					// Turns on the first level stars and turns the rest off. Example: level 3 with
					// five stars shows stars 0 to 2; a level above the star count shows them all.
					if (i < level )
					{
						objStars[i].SetActive(true);
					}
					else
					{
						objStars[i].SetActive(false);
					}
				}

				textLevel.text = MultiLanguage.GetLanguageStringById(83) + ":" + level;
			}
		}

		get
		{
			return level;
		}
	}
}
