/*
 * Bottom tip panel that shows the static contentString when entered and closes itself two seconds
 * later.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class UITipsBottom : BasePanel
{
    public Text textContent;

    public static string contentString = string.Empty;

    public override void OnEnter()
    {
        base.OnEnter();
        RefreshContent();
        // The timed close uses Invoke by method name, so renaming Close silently stops it.
        Invoke("Close", 2.0f);
    }
    
    private void Close()
    {
        OnCloseAnimationFinshied();
        Debug.Log("UITips CloseDDD");
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        textContent.text = contentString;
    }

    /// <summary>
    /// Alternative coroutine close: 20 waits of 0.1 s, about two seconds, then the same close call.
    /// </summary>
    public IEnumerator ClosePanel()
    {
        for(int i = 0; i < 20; i++)
        {
            yield return new WaitForSeconds(0.1f);
        }
        OnCloseAnimationFinshied();
        Debug.Log("UITips ClosePanel");
    }
}
