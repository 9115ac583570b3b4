/*
 * Guide keyed "elevator_guide" in PlayerPrefs; Instance points at the last copy that ran Awake.
 */
using UnityEngine;

public class GuideElevator : GuideOneTime {
	private static GuideElevator _instance;
	public static GuideElevator Instance {
		get {
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	public override string GetGuideName ()
	{
		return "elevator_guide";
	}
}
