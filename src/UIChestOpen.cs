/*
 * Runs the chest-opening panel. Entering or resuming refreshes the chest entries and scroll page.
 * AddChestItems animates one spawned item per card of an opened chest. The end button clears those
 * items and closes the panel once no chest of any type is left. listChestItems, created in
 * OnEnter, holds the spawned items between those calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using DG.Tweening;


public class UIChestOpen : BasePanel {
	public ScrollPage scrollPage;
	public ChestOpenItem[] chestOpenItems;
	public Transform transformItemParent;
	public Transform transformStart;
	public Transform[] transformPoses;


	List<GameObject> listChestItems;
	public override void OnEnter() {
		base.OnEnter();
		for (int i = 0; i < chestOpenItems.Length; i++) {
			chestOpenItems[i].RefreshContent();
		}
		scrollPage.RefreshContent();
		transformItemParent.gameObject.SetActive(false);
		listChestItems = new List<GameObject>();
	}

	public override void OnResume() {
		base.OnResume();
		for (int i = 0; i < chestOpenItems.Length; i++) {
			chestOpenItems[i].RefreshContent();
		}
		scrollPage.RefreshContent();
	}

	public void AddChestItems(Chest chest) {
		transformItemParent.gameObject.SetActive(true);
		
		for (int i = 0; i < chest.ListCards.Count; i++) {
			Cards card = chest.ListCards[i];
			// Each card gets its own item from Resources, starting at transformStart at zero
			// scale; transformPoses needs at least as many entries as the chest has cards.
			GameObject itemObject = Instantiate(Resources.Load("UIPanel/ChestItem")) as GameObject;
			ChestItem chestItem = itemObject.GetComponent<ChestItem>();
			chestItem.SetCards(card);
			itemObject.transform.SetParent(transformItemParent , false);
			itemObject.name = "ChestItem";
			itemObject.transform.localPosition = transformStart.localPosition;
			itemObject.transform.localScale = new Vector3(0f,0f,0f);
			Sequence sequence = DOTween.Sequence ();
			// Item i waits i*0.2 s before growing, then moves vertically and then horizontally to
			// its slot, so items arrive 0.2 s apart.
			sequence.Append(itemObject.transform.DOScale(1f,0.1f).SetDelay(i*0.2f));//放大
			sequence.Append(itemObject.transform.DOLocalMoveY(transformPoses[i].localPosition.y, 0.5f));
			sequence.Append(itemObject.transform.DOLocalMoveX(transformPoses[i].localPosition.x, 0.5f));
			listChestItems.Add(itemObject);
		}
		
	}

	public void OnButtonOpenEndTaped() {
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		transformItemParent.gameObject.SetActive(false);
		foreach (GameObject go in listChestItems) {
			Destroy(go);
		}
		listChestItems.RemoveRange(0 , listChestItems.Count);
		//所有宝箱都开完了,退出开箱页面
		int totalCount = 0;
		// Counts chests over types 0 to 4.
		for (int j = 0; j < 5; j++) {
			List<Chest> chestList = BaseSingleton<ChestModel>.Instance.GetChestList((ChestType)j);
			if (chestList != null && chestList.Count > 0) {
				totalCount += chestList.Count;
			}
		}
		if (totalCount == 0) {
			OnCloseButtonTaped();
		}
	}

	public void OnScrollValueChange(Vector2 v) {
		
	}

	void Start() {
		
	}
}
