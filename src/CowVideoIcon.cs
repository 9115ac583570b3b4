/*
 * Sends a cow along a path through scene nodes as a tween, first two minutes after Start and then
 * every six minutes. Each run needs a ready video and openLayerCount above 2. Tapping it opens the
 * cow video panel.
 */
using UnityEngine;
using DG.Tweening;

public class CowVideoIcon : MonoBehaviour {
	public GameObject objCow;
	public Transform[] pathNodes;
	public void OnButtonCowTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		UIManager.Instance.OpenPanel(UIPanelType.UICowVideo);
	}

	private void DoMove()
	{
		if (SystemNotify.isVideoReady && FloorStoreOpenMananger.openLayerCount > 2) {
				// DOKill stops any running tween before the cow snaps back to the first node.
				objCow.transform.DOKill();
				objCow.transform.position = pathNodes[0].transform.position;
				Vector3[] path = new Vector3[pathNodes.Length];
		
				for (int i = 0; i < path.Length; i++) {
					path [i] = pathNodes [i].transform.position;
				}
		
				// One pass takes 30 seconds along a CatmullRom curve through every node.
				objCow.transform.DOPath (path, 30f, PathType.CatmullRom, PathMode.Full3D).Play();
		}
	}

	void Start () {
		objCow.transform.position = pathNodes [0].transform.position;
		InvokeRepeating ("DoMove", 2f*60f,6f*60f);
	}

	void OnDestroy()
	{
		// Stops the repeating timer.
		CancelInvoke("DoMove");
	}

	void Update () {
	
	}
}
