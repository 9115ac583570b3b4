/*
 * Labels a floor with its number and, when both rects are set, stacks it above the bottom rect at
 * 314 units per floor.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloorNum : MonoBehaviour {

    public RectTransform rectThis;
    public RectTransform rectBottom;

    public int index;
    public Text text;

	// Use this for initialization
	void Start () {
        if(rectThis != null && rectBottom != null)
        {
            // Floor 1 sits level with the bottom rect, and floor 3 sits 628 units above it.
            rectThis.localPosition = new Vector3(rectBottom.localPosition.x, rectBottom.localPosition.y + 314 * (index-1), rectBottom.localPosition.z);
        }
        
        text.text = string.Empty+ index;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
