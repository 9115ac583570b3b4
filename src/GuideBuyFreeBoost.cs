using UnityEngine;
using UnityEngine.UI;

public class GuideBuyFreeBoost : MonoBehaviour {

    public Text text;
    public GameObject objSG;
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        // Polled every frame. The guide object shows only while the label reads exactly "0".
        if(text.text == "0")
        {
            objSG.SetActive(true);
        }
        else
        {
            objSG.SetActive(false);
        }
	}
}
