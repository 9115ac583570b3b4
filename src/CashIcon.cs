/*
 * Follows the same pattern as the large icon, with its own static cache of the three normal-size
 * cash sprites. They are loaded on first use and applied to this GameObject's Image in Start, then
 * again on every cashChangeAction until OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashIcon : MonoBehaviour
{
    static Sprite[] spritesCash = new Sprite[3];
    static bool isInit = false;

    public static Sprite GetCashSprite(int cash)
    {
        Init();
        // Init runs first, so a static caller gets loaded sprites even before any icon's Start has
        // run; cash must be 0, 1 or 2.
        return spritesCash[cash];
    }

    static void Init()
    {
        if (!isInit)
        {
            spritesCash[0] = Resources.Load("Images/game/img_cash_normal", typeof(Sprite)) as Sprite;
            spritesCash[1] = Resources.Load("Images/game/img_cash_blue", typeof(Sprite)) as Sprite;
            spritesCash[2] = Resources.Load("Images/game/img_cash_red", typeof(Sprite)) as Sprite;
            isInit = true;
        }
    }

    // Use this for initialization
    void Start()
    {

        Init();

        DataManager.Instance.cashChangeAction += RefreshContent;

        RefreshContent();
    }

    void RefreshContent()
    {
        int cash = DataManager.Instance.GetCurrentCashType();

        gameObject.GetComponent<Image>().sprite = spritesCash[cash];
    }

    void OnDestroy()
    {
        DataManager.Instance.cashChangeAction -= RefreshContent;
    }
}
