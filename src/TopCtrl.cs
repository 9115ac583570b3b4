/*
 * Sets this object's Image sprite to a room-top sprite picked by the current cash type. The three
 * sprites are loaded from Resources once into a static array that every instance shares.
 */
using UnityEngine;

public class TopCtrl : MonoBehaviour
{
	static Sprite[] spritesCash = new Sprite[3];
	static bool isInit = false;

	static void Init()
	{
		if (!isInit) {
			spritesCash[0] = Resources.Load ("Images/game/img_room_top", typeof(Sprite)) as Sprite;
			spritesCash[1] = Resources.Load ("Images/game/img_room_top_ice", typeof(Sprite)) as Sprite;			
			spritesCash[2] = Resources.Load ("Images/game/img_room_top_fire", typeof(Sprite)) as Sprite;
			isInit = true;
		}
	}

	void Start()
	{
		Init ();
		RefreshContent ();
	}

	void RefreshContent()
	{
		int currentCashType = DataManager.Instance.GetCurrentCashType ();
        // The cash type must be 0–2 to index the array.
        gameObject.GetComponent<UnityEngine.UI.Image>().sprite = spritesCash[currentCashType];
	}
}
