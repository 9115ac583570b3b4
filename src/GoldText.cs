using UnityEngine;
using UnityEngine.UI;

public class GoldText : MonoBehaviour {
    public Text text;
	// Use this for initialization
	void Start () {
        // Subscribe first, then show the current count, so the label is right before any change
        // event.
        DataManager.Instance.goldChangeAction += GoldHasChanged;
        GoldHasChanged();
    }
	
    void GoldHasChanged()
    {
        text.text = string.Empty + DataManager.Instance.GetCoinsCount();
    }

	// Update is called once per frame
	void Update () {
		
	}
}
