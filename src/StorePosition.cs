/*
 * Places a floor above the bottom anchor by its index. For indices below 31 it also sets its Store
 * child's layer and floor sprite for the current building.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorePosition : MonoBehaviour
{
    public RectTransform rectThis;
    public RectTransform rectBottom;
    public int index;

    // Use this for initialization
    void Start()
    {
        int buildingIndex = DataManager.Instance.GetCurrentBuilding();
        if (rectThis != null && rectBottom != null)
        {
            // Floors are 314 units apart: index 1 sits on rectBottom, and index 3 sits 628 above
            // it.
            rectThis.localPosition = new Vector3(rectBottom.localPosition.x,
                        rectBottom.localPosition.y + 314 * (index - 1), rectBottom.localPosition.z);
        }
        if (index < 31)
        {
            GameObject storeGo = transform.Find("Store").gameObject;
            // Layer is zero-based while index starts at 1.
            storeGo.GetComponent<StoreController>().layer = index - 1;
            storeGo.GetComponent<Image>().sprite = Resources.Load("Images/game/bg" + buildingIndex + "/img_floor" + index, typeof(Sprite)) as Sprite;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
