/*
 * Sets this GameObject's Image to the large icon of the current cash type and swaps it whenever
 * DataManager raises cashChangeAction. The three sprites are loaded once into a static cache
 * shared by every instance and by the static GetCashSprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashBigIcon : MonoBehaviour
{
    static Sprite[] spritesCash = new Sprite[3];
    static bool isInit = false;

    public static Sprite GetCashSprite(int cash)
    {
        Init();
        // Indexes 0 to 2 map to the three loaded sprites; any other cash value throws.
        return spritesCash[cash];
    }

    static void Init()
    {
        if (!isInit)
        {
            spritesCash[0] = Resources.Load("Images/game/img_big_cash", typeof(Sprite)) as Sprite;
            spritesCash[1] = Resources.Load("Images/game/img_big_cash_blue", typeof(Sprite)) as Sprite;
            spritesCash[2] = Resources.Load("Images/game/img_big_cash_red", typeof(Sprite)) as Sprite;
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
        // Removes the handler added in Start, so the destroyed component is not called on later
        // cash changes.
        DataManager.Instance.cashChangeAction -= RefreshContent;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
