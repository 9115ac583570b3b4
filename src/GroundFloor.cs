/*
 * Picks the road and ground floor sprites for the current cash type and building, with five
 * buildings per cash type. For example, cash type 1 and building 2 use index 7.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroundFloor : MonoBehaviour {

    public Image imgRoad;
    public Image imgGroundFloor;

    public Sprite[] spriteRoads;
    public Sprite[] spriteGroundFloor;
	// Use this for initialization
	void Start () {
        int cashType = DataManager.Instance.GetCurrentCashType();
        int building = DataManager.Instance.GetCurrentBuilding();
        imgRoad.sprite = spriteRoads[cashType*5 + building];
        imgGroundFloor.sprite = spriteGroundFloor[cashType * 5 + building];
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
