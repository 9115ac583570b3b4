/*
 * Keeps a label showing the current cash, filling it at start and again on every cash change
 * event.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashText : MonoBehaviour {
    public Text text;

	// Use this for initialization
	void Start () {
        DataManager.Instance.cashChangeAction += CashHasChanged;
        CashHasChanged();
	}

    void CashHasChanged()
    {
        text.text = DataManager.Instance.GetCurrentCash().GetStringForShow();
    }
}
