/*
 * Keeps a Text showing the formatted amount of the cash kind selected by type, refreshed on every
 * cashChangeAction.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashTextType : MonoBehaviour
{

    public Text text;

    public int type = 0;

    // Use this for initialization
    void Start()
    {
        DataManager.Instance.cashChangeAction += CashHasChanged;

        CashHasChanged();
    }

    void CashHasChanged()
    {
        text.text = DataManager.Instance.GetCash(type).GetStringForShow();
    }
}
