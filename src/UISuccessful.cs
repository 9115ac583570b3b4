/*
 * Shows a short success notice. Callers set the static type, title and content, then open the
 * panel. On entry it writes them out, shows the one child matching type, plays a sound and closes
 * itself two seconds later. ShowGold scatters coin objects around startPos, then AddGold flies
 * each one to the game UI's goldPos and credits its share of coins as it lands.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class UISuccessful : BasePanel
{

    /// <summary>
    /// Static so callers can set them before opening the panel; they keep their values after it
    /// closes.
    /// </summary>
    public static UISuccessfullType type;
    public static string title;
    public static string content;

    bool bExit;
    

    public Text textTitel;
    public Text textBottom;
    public GameObject[] ojbContents;

    public GameObject goldPrefab;
    private GameObject goldPos;
    public GameObject goldAddEffect;
    public Transform startPos;

    /// <summary>
    /// Defaults only: ShowGold recomputes the first two, and interval is the time unit for every
    /// AddGold step.
    /// </summary>
    int goldAddTimes = 10;
    int goldGoCount = 5;
    float interval = 0.2f;

    public override void OnEnter()
    {
        base.OnEnter();
        RefreshContent();

        AudioManager.Instance.PlayEffect("successful");

            // Invoke finds Close by name, so renaming that method would stop the automatic close
            // without a compile error.
            Invoke("Close", 2.0f);
    }

    void Close()
    {
        OnCloseAnimationFinshied();
        Debug.Log("UISuccessful CloseDDD");
    }

    public IEnumerator ClosePanel()
    {
        // Up to 20 checks 0.1 s apart: the panel closes 2 s after start, or at the first check
        // after the exit button sets bExit.
        for (int i = 0; i < 20; i++)
        {
            yield return new WaitForSeconds(0.1f);
            if (bExit)
            {
                break;
            }
        }

        Debug.Log("UISuccessful ClosePanel");
        OnCloseAnimationFinshied();
    }

    public void OnButtonShouldExitTaped()
    {
        bExit = true;
    }

    /// <summary>
    /// An index outside the array hides every child.
    /// </summary>
    public void ShowContent(int index) {
        for (int i = 0; i < ojbContents.Length; i++)
        {
            if (i == index)
            {
                ojbContents[i].SetActive(true);
            }
            else
            {
                ojbContents[i].SetActive(false);
            }
        }
    }

    public override void RefreshContent()
    {
        base.RefreshContent();
        textTitel.text = title;
        textBottom.text = content;

        // ojbContents must be ordered like the UISuccessfullType values.
        ShowContent((int)type);
    }

    void Update () {
	
	}

    public IEnumerator ShowGold(int coins)
    {
        yield return new WaitForSeconds(0.25f);

        goldPos = GameUIController.currentInstance.goldPos;

        // Up to 20 coins fly, each adding coins / 20, and the first to land adds the rest too: 200
        // coins give 20 flights of 10.
        goldGoCount = Mathf.Min(coins, 20);
        // Max guards the division: with 0 coins no coin is spawned and nothing is credited.
        goldAddTimes = coins / Mathf.Max(goldGoCount, 1);
        AudioManager.Instance.PlayEffect("gold_coin_show");
        GameObject[] golds = new GameObject[goldGoCount];

        for (int i = 0; i < goldGoCount; i++)
        {
            golds[i] = Instantiate(goldPrefab);
            // The coin is placed within 50 units of startPos in that parent's space, then
            // reparented. SetParent keeps the world position by default, so later local moves
            // happen in goldPos's parent space.
            golds[i].transform.SetParent(startPos.parent);
            golds[i].transform.localPosition = startPos.localPosition + new Vector3(
                Random.Range(-50, 50), 
                Random.Range(-50, 50),
                -30);
            golds[i].transform.localScale = Vector3.one * 1.3f;

            golds[i].transform.SetParent(goldPos.transform.parent);

            float itemY = golds[i].transform.localPosition.y + UnityEngine.Random.Range(-190, 190);
            float itemX = golds[i].transform.localPosition.x + UnityEngine.Random.Range(-190, 190);
            float itemZ = golds[i].transform.localPosition.z;

            golds[i].transform.DOLocalMove(new Vector3(itemX, itemY, itemZ), 0.5f).Play();
            golds[i].transform.DOLocalRotate(new Vector3(360, 0, 0), UnityEngine.Random.Range(0.4f, 0.3f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        }

        for (int i = golds.Length - 1; i >= 0; i--)
        {
            // The coroutines run on GameUIController, so they do not stop when this object is
            // deactivated. With 45 coins each flight adds 2 and coin 0 adds 2 + 45 % 20 = 7,
            // totalling 19 × 2 + 7 = 45.
            GameUIController.currentInstance.StartCoroutine(AddGold(golds[i], i, i == 0 ? goldAddTimes + coins % goldGoCount : goldAddTimes));
        }
        yield return new WaitForSeconds(1.0f + goldGoCount * interval);
    }

    IEnumerator AddGold(GameObject goldTemp, int index, int coins)
    {
        // Coin 19 waits 19 × 0.02 + 0.5 = 0.88 s, so every coin starts after the 0.5 s scatter.
        yield return new WaitForSeconds(index * (interval / 10.0f) + 0.5f);
         
        // Stops the scatter move and the endless spin before the new tweens are added.
        goldTemp.transform.DOKill(false);
        
        // The coin steps away from goldPos for one interval, then flies there over 1 s; the 1.2 s
        // wait below matches that total before the destroy.
        Vector3 offset = (goldPos.transform.position - goldTemp.transform.position).normalized * 1.01f;

        goldTemp.transform.DOMove(goldTemp.transform.position - offset, interval).Play();
        goldTemp.transform.DOMove(goldPos.transform.position + new Vector3(0, 0, -5), interval * 5.0f).SetEase(Ease.InCubic).Play().SetDelay(interval);
        
        goldTemp.transform.DOLocalRotate(new Vector3(360, 0, 0), UnityEngine.Random.Range(0.4f, 0.8f), RotateMode.LocalAxisAdd).Play().SetLoops(-1, LoopType.Incremental);
        yield return new WaitForSeconds(interval * 6.0f);
        Destroy(goldTemp);

        DataManager.Instance.ChangeCoinsCount(coins);
        AudioManager.Instance.PlayEffect("gold_coin_collect");

        GameObject effect = Instantiate(goldAddEffect);
        effect.transform.position = goldPos.transform.position;
        Destroy(effect, 0.5f);
    }
}
