/*
 * Drives the expedition offer list by filling a fixed set of slot objects from ExpeditionModel's
 * current list. Show creates the list on first use and binds one item to each slot. Slots past the
 * end of the list are hidden.
 */
using UnityEngine;

public class ExpeditionListController : MonoBehaviour
{
    /// <summary>
    /// 保存远征对象数组
    /// </summary>
    public GameObject[] objExpeditions;

    /// <summary>
    /// 刷新页面内容
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        // The list is generated only when it is null, so repeated Show calls keep the same offer
        // until CollectExpedition clears it.
        if (ExpeditionModel.Instance.currentList == null)
        {
            // 在展示时生成内容
            ExpeditionModel.Instance.GenerateExpeditionItemList();
        }
        System.Collections.Generic.List<ExpeditionItem> list = ExpeditionModel.Instance.currentList;
        int itemCount = list.Count;
        for (int i = 0; i < objExpeditions.Length; i++)
        {
            // The first offer has one item, so only slot 0 shows. Items beyond the number of slots
            // are never shown.
            if (i < itemCount)
            {
                objExpeditions[i].SetActive(true);
                objExpeditions[i].GetComponent<ExpeditionItemController>().SetExpeditionItem(list[i]);
            }
            else
            {
                objExpeditions[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// 隐藏页面内容
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
