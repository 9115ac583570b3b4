/*
 * Same one-time guide as its base, keyed "warehouse_guide", with Instance set to the last copy
 * that ran Awake.
 */
using UnityEngine;

public class GuideWareHouse : GuideOneTime {
	private static GuideWareHouse _instance;
	public static GuideWareHouse Instance {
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
		return "warehouse_guide";
	}
}
