/*
 * A lazily created singleton that keeps a stack of open panels and a cache of panel instances
 * loaded from Resources. OpenPanel pauses the current top panel, shows a mask that fades to
 * half-opaque black over 0.3 seconds, then enters and pushes the new panel. ClosePanel pops, exits
 * and hides the top panel, resumes the next one, and hides the mask once the stack is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIManager{

	static UIManager _instance;
	Transform rootTransform;
	Image maskImage;
	GameObject mask;
	Dictionary<UIPanelType, BasePanel> panelDict;
	Stack<BasePanel> panelStack;

	private UIManager()
	{
	}

	public static UIManager Instance
    {
		get{
			if (_instance==null)
            {
				_instance=new UIManager();
			}
			return _instance;
		}
	}

	Transform RootTransform
	{
		get{
			if (rootTransform==null)
            {
				rootTransform=GameObject.Find("UIRootView").transform;
			}
			return rootTransform;
		}
	}

	GameObject Mask
	{
		get{
			if (mask==null)
            {
                // Also caches maskImage, which OpenPanel uses right after reading Mask.
                mask = RootTransform.Find("PanelMask").gameObject;
                maskImage = mask.GetComponent<Image>();
			}
			return mask;
		}
	}
	public void OpenPanel(UIPanelType panelType){
		if (panelStack==null)
        {
			panelStack=new Stack<BasePanel>();
		}
		if(panelStack.Count>0){
			BasePanel requested= GetPanel(panelType);
			// A panel already anywhere in the stack is not opened again; the call returns without
			// pausing anything.
			if (panelStack.Contains(requested))
            {
				return;
			}
			BasePanel topPanel = panelStack.Peek();
			topPanel.OnPause();
		}
		Mask.SetActive (true);
		maskImage.color = new Color (0, 0, 0, 0);
		maskImage.DOColor (new Color(0,0,0,0.5f),0.3f);
        int count = Mask.transform.parent.childCount;
        // With 6 children the mask goes to index 4, and the new panel's OnEnter then moves it to
        // index 5, just above the mask.
        mask.transform.SetSiblingIndex(count-2);

        if(panelType == UIPanelType.UIShopCoins)
        {
            MonoSingleton<AudioManager>.Instance.PlayEffect("coins_shop_open");
        }
        BasePanel panel = GetPanel (panelType);
		panel.Init ();
		panel.OnEnter ();
		panelStack.Push (panel);

        Debug.Log("###############enter "+panelStack.Count);
	}

	public void ClosePanel(){
		if (panelStack==null)
        {
			panelStack=new Stack<BasePanel>();
		}
		if (panelStack.Count>0)
        {
			BasePanel panel = panelStack.Pop ();
			panel.OnExit ();
			panel.InactivePanel ();
			if (panelStack.Count>0)
            {
				BasePanel topPanel = panelStack.Peek();
				topPanel.OnResume ();
                int count = Mask.transform.parent.childCount;
                Mask.transform.SetSiblingIndex(count - 2);
                topPanel.gameObject.transform.SetSiblingIndex(count - 1);
                
            }
		}
		if(panelStack.Count==0){
			Mask.SetActive (false);
		}
        Debug.Log("$$$$$$$exit " + panelStack.Count);
    }

	public void CleanUp(){
		if (panelDict!=null)
        {
			panelDict.Clear ();
		}
		// Closes panels one at a time, so each panel below is resumed in turn until the mask is
		// hidden.
		while (panelStack!=null&&panelStack.Count>0)
        {
			ClosePanel ();
		}

	}

	BasePanel GetPanel(UIPanelType panelType){
		if (panelDict==null)
        {
			panelDict=new Dictionary<UIPanelType, BasePanel>();
		}
		BasePanel panel = panelDict.TryGet (panelType);
		if (panel==null) {
			// The prefab path comes from the enum name, so UIPanelType.UITips loads
			// UIPanel/UITips; the instance gets the same name and is cached for reuse.
			GameObject panelGo=GameObject.Instantiate(Resources.Load("UIPanel/" + panelType.ToString())) as GameObject;
			panelGo.transform.SetParent (RootTransform,false);
			panelGo.name = panelType.ToString ();
			panelDict.Add (panelType, panelGo.GetComponent<BasePanel> ());
			return panelGo.GetComponent<BasePanel> ();
		} else {
			return panel;
		}
	}
}    
