using UnityEngine;

public class SnowCtrl : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Checked once at Start: shown only for cash type 1, hidden otherwise.
		if (DataManager.Instance.GetCurrentCashType() == 1)
		{
			gameObject.SetActive(true);
		}
		else {
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
