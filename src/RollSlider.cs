/*
 * Scrolls two transforms left at speed units per second and moves each one right when it passes a
 * left edge, so the pair loops endlessly.
 */
using UnityEngine;

public class RollSlider : MonoBehaviour {
	public Transform transform1;
	public Transform transform2;
	public int speed = 100;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		float x1 = transform1.localPosition.x - Time.deltaTime * speed;
		// Once x falls below -683 it jumps right by 1790. Example: -684 becomes 1106.
		if (x1 < -683)
		{
			x1 += 1790;
		}
		transform1.localPosition = new Vector3(x1, 
		                                       transform1.localPosition.y, 
		                                       transform1.localPosition.z);

		float x2 = transform2.localPosition.x - Time.deltaTime * speed;
		if (x2 < -683)
		{
			x2 += 1790;
		}
		transform2.localPosition = new Vector3(x2, 
		                                       transform2.localPosition.y, 
		                                       transform2.localPosition.z);
	}
}
