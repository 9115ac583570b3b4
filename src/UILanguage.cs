/*
 * Lets the player pick a language with toggles whose index is the 1-based language number minus
 * one; any toggle that is on becomes the current language and fires languageChangeAction.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILanguage : BasePanel {
	[SerializeField]
	public Toggle[] toggles;

	public override void OnEnter() {
		base.OnEnter();
		toggles[Language.currentLanguage-1].isOn=true;
	}

	public void OnToggleValueChanged(bool value){
		for(int i=0;i<toggles.Length;i++){
			if(toggles[i].isOn){
				Language.SetCurrentLangugae(i+1);
				if(Language.languageChangeAction!=null){
					Language.languageChangeAction();
				}
			}
		}
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
}
