/*
 * Shows the sprite for the current cash type once, at Start, so spritesCash needs an entry for
 * every cash type in use.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElevatorCashImage : MonoBehaviour
{
    // 两个已经赋值的图片
    public Sprite[] spritesCash ;

    void Start()
    {
        int cashType = DataManager.Instance.GetCurrentCashType();
        gameObject.GetComponent<Image>().sprite = spritesCash[cashType];
    }

    void Update()
    {

    }
}
