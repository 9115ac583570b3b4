/*
 * Sells one chest per tap: the button's index picks price, chest type, message and success type,
 * and ChangeCoinsCount's result picks the success panel or a not-enough-coins tip.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UIChestConfirmPurchase : BasePanel {

	private int[] prices = {400, 800, 2300, 4800};
	public void OnButtonBuyTaped(int index) {
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		// Index must be 0 to 3; chest types run one above it.
		int needCoins = prices[index];
		if (DataManager.Instance.ChangeCoinsCount(-needCoins)) {
			BaseSingleton<ChestModel>.Instance.AddChests((ChestType)(index + 1),1);
			UISuccessful.title = MultiLanguage.GetLanguageStringById(199);
			UISuccessful.content = MultiLanguage.GetLanguageStringById(284+index);
			UISuccessful.type = UISuccessfullType.CommonChest + index;
			UIManager.Instance.OpenPanel(UIPanelType.UISuccessful);
		}
		else {
			UITips.contentString = MultiLanguage.GetLanguageStringById(206);
			UIManager.Instance.OpenPanel(UIPanelType.UITips);
		}
		
	}
	
	void Start () {
		
	}
	
	
	void Update () {
		
	}
}
