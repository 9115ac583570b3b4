/*
 * Shows one card reward from a chest: the card count, up to three worker previews, and an arrow
 * when the worker's level rises. SetCards stores the cards and renders them at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestItem : MonoBehaviour
{
    public WorkerItem[] workerItems;
    public Text textCount;
    public GameObject ojbArrow;

    private Cards cards;

    public void SetCards(Cards c)
    {
        cards = c;
        RefreshContent();
    }

    public void RefreshContent()
    {
        if (cards != null)
        {
            // A single card shows only the first preview, and a count of 2 or more shows all
            // three; for example, count 1 gives "+1" and one preview.
            if (cards.count < 2)
            {
                workerItems[1].gameObject.SetActive(false);
                workerItems[2].gameObject.SetActive(false);
            }
            else
            {
                workerItems[1].gameObject.SetActive(true);
                workerItems[2].gameObject.SetActive(true);
            }

            textCount.text = "+" + cards.count;

            Worker worker = BaseSingleton<CollectibleModel>.Instance.GetWorker(cards.type, cards.color, cards.index);
            Worker curWorker = BaseSingleton<CollectibleModel>.Instance.WorkerAddFragment(cards.type, cards.color, cards.index, cards.count);
            curWorker.isNew = false;
            // The arrow compares the level returned by GetWorker, read first, with the level of
            // the worker that WorkerAddFragment returns for this card count.
            if (curWorker.level > worker.level)
            {
                ojbArrow.SetActive(true);
            }
            else
            {
                ojbArrow.SetActive(false);
            }


            for (int i = 0; i < workerItems.Length; i++)
            {
                workerItems[i].SetWorker(curWorker);
            }
        }
    }
}
