/*
 * Shows this icon only when openLayerCount is at least 3 and the starter_pack_bought preference is
 * not 1. SetStaterPackBought only writes the flag, so RefreshContent must run again to hide the
 * icon.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StarterPackIcon : MonoSingleton<StarterPackIcon>
{
	void Start()
	{
		RefreshContent ();
	}

	public static void SetStaterPackBought()
	{
		PlayerPrefs.SetInt("starter_pack_bought", 1);
	}

	public void RefreshContent()
	{
		if(FloorStoreOpenMananger.openLayerCount >= 3)
		{
			if(PlayerPrefs.GetInt("starter_pack_bought", 0) != 1)
			{
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	void Update()
	{
	}
}
