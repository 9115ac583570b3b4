/*
 * Shows contentString, which callers such as UIShopCoins set before opening, as a two-second
 * message that closes itself through Invoke. ClosePanel is a coroutine alternative that closes
 * after twenty 0.1 s waits.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITips : BasePanel {

    public static string contentString = string.Empty;

    public Text textContent;

    public override void OnEnter()
    {
        base.OnEnter();
        RefreshContent();
        Invoke("Close", 2.0f);
    }

    void Close()
    {
        OnCloseAnimationFinshied();
        Debug.Log("UITips CloseDDD");
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        textContent.text = contentString;
    }

    public IEnumerator ClosePanel()
    {
        for (int i = 0; i < 20; i++)
        {
            yield return new WaitForSeconds(0.1f);
           
        }

        OnCloseAnimationFinshied();
        Debug.Log("UITips ClosePanel");
    }

    void Update () {
	
	}
}
