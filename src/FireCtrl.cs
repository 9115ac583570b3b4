using UnityEngine;

public class FireCtrl : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Checked once at Start, so a later change of cash type does not toggle this object.
        if (DataManager.Instance.GetCurrentCashType() == 2)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
