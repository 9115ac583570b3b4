/*
 * Runs one transporter worker's loop. StartWorking starts ClerkCoroutine, which repeatedly plays a
 * walk, takes up to one load of cash from ElevatorController, plays the walk back, and passes the
 * amount to CashToStatusBarController. A trip runs only when IsAutoCollect is true or
 * onCollectTaped has set the one-shot doCollect flag; otherwise the worker idles. Walking and
 * loading times are recomputed on each trip from WarehouseController.LevelData and
 * WarehouseManagerModel boost factors, and Update keeps the cash label pinned above bone "1".
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Porter : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;

    bool isAutoCollect;
    /// <summary>
    /// A one-shot request, cleared as soon as a trip starts, so each tap buys a single trip.
    /// </summary>
    public bool doCollect = false;
    public Text textCash;
    public GameObject gameObjectCash;
    public Button buttonCollect;

    /// <summary>
    /// Staggers the start by 0.7 seconds per index, and index 0 also starts each warehouse working
    /// round.
    /// </summary>
    public int index;//bonues 哪个工人
    bool isWorking;
    public ElevatorController elevatorController;
    public WarehouseController warehouseController;
    public CashToStatusBarController cashToStatusBarController;

    /// <summary>
    /// 1 means the idle animation is already playing, so the idle branch does not restart it on
    /// every frame; a trip resets it to 0.
    /// </summary>
    private int status = 0;

    /// <summary>
    /// Indexed by the cash type read once in ClerkCoroutine and appended to the carrying animation
    /// names.
    /// </summary>
    private static string[] cashSuffix = new string[] { "", "_ice", "_fire" };

    public int boosterTimes = 2;

    private int animatorIndex = 1;

    /// <summary>
    /// Deactivating the GameObject also stops coroutines running on it, so setting false ends
    /// ClerkCoroutine.
    /// </summary>
    public bool IsWorking
    {
        get
        {
            return isWorking;
        }

        set
        {
            isWorking = value;
            if (isWorking)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
    public bool IsAutoCollect
    {
        get
        {
            return isAutoCollect;
        }

        set
        {
            isAutoCollect = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        RefreshWorker();
        skeletonAnimation.AnimationState.SetAnimation(0, "idle_r2_" + animatorIndex, true);
    }

    /// <summary>
    /// 开始工作
    /// </summary>
    public void StartWorking()
    {
        StartCoroutine(ClerkCoroutine());
    }

    public void RefreshWorker()
    {
        // The animation set number is the active collectible index plus one: index 0 selects names
        // ending in _1.
        animatorIndex = CollectibleModel.Instance.GetActive((int)CollectibleItem.TransporterType1) + 1;
        CollectibleModel.Instance.GetWorker((int)CollectibleItem.TransporterType1, (animatorIndex - 1));
    }

    void Update()
    {
        // The bone is looked up by name every frame, and the label sits 90 units above it.
        Vector3 vector3 = skeletonAnimation.skeleton.FindBone("1").GetLocalPosition();
        gameObjectCash.transform.localPosition = new Vector3(vector3.x, vector3.y + 90f, vector3.z);
    }

    IEnumerator ClerkCoroutine()
    {
        // Kept at scale zero during the stagger: index 2 stays invisible for 1.4 seconds.
        transform.localScale = new Vector3(0f, 0f, 0f);
        yield return new WaitForSeconds(index * 0.7f);
        transform.localScale = new Vector3(1, 1, 1);

        // Read only once, so a later change of cash type does not affect the animation names until
        // the coroutine restarts.
        int cashType = DataManager.Instance.GetCurrentCashType();
        while (true)
        {
            if (index == 0)
            {
                //第一个流程
                warehouseController.FirstPorterBeginWorkingRound();
            }
            float totalDistance = 10;
            float walkingBoostEffect = WarehouseManagerModel.Instance.GetWalkingBoostEffect(0);
            float speed = float.Parse(warehouseController.LevelData.walkingSpeed.GetString());
            speed *= walkingBoostEffect;

            // With a speed of 2, moveTime is 5 seconds and the TimeScale of 5 / moveTime is 1; a
            // speed of 4 gives 2.5 seconds and a TimeScale of 2.
            float moveTime = totalDistance / speed;

            gameObjectCash.SetActive(false);

            if (isAutoCollect || doCollect)
            {

                doCollect = false;
                status = 0;
                skeletonAnimation.AnimationState.SetAnimation(0, "walking_l_" + animatorIndex, false);
                skeletonAnimation.AnimationState.TimeScale = 5f / moveTime;

                yield return new WaitForSeconds(moveTime);


                //调用另外脚本
                BigNum elevatorLeftCash = elevatorController.leftCash;
                BigNum capacity = warehouseController.LevelData.loadPerTansporter * WarehouseManagerModel.Instance.GetLoadingExpansionBoostEffect(0);
                BigNum takeCash = capacity;//ready to take
                // The worker takes the smaller of its capacity and what the elevator holds.
                if (elevatorLeftCash < capacity)
                {
                    takeCash = elevatorLeftCash;
                }

                //按照参数设置用的时间
                float effectLoading = WarehouseManagerModel.Instance.GetLoadingSpeedBoostEffect(0);
                BigNum loadingSpeed = warehouseController.LevelData.loadingSpeed * effectLoading;
                // The loading wait is the load divided by the loading speed: 50 at a speed of 10
                // takes 5 seconds, and the same wait is used again to unload.
                BigNum stayTimeBigNum = takeCash / loadingSpeed;
                float stayTime = stayTimeBigNum.GetNum();
                if (elevatorLeftCash > new BigNum(0))
                {
                    skeletonAnimation.AnimationState.SetAnimation(0, "idle_l_" + animatorIndex + cashSuffix[cashType], true);
                    skeletonAnimation.AnimationState.TimeScale = effectLoading;
                    // Cash is taken before the wait, and the result only decides whether the label
                    // and the elevator display are updated.
                    bool hasTake = elevatorController.TakeCash(takeCash);
                    yield return new WaitForSeconds(stayTime);//stay 等待拿取时间

                    if (hasTake)
                    {
                        elevatorController.RefreshContent();
                        textCash.text = takeCash.GetString();
                    }

                    gameObjectCash.SetActive(true);
                    skeletonAnimation.AnimationState.SetAnimation(0, "walking_r_" + animatorIndex + cashSuffix[cashType], false);
                    skeletonAnimation.AnimationState.TimeScale = 5f / moveTime;
                    yield return new WaitForSeconds(moveTime);//走回去的时间

                    skeletonAnimation.AnimationState.SetAnimation(0, "idle_r_" + animatorIndex + cashSuffix[cashType], true);
                    skeletonAnimation.AnimationState.TimeScale = effectLoading;

                }
                else
                {
                    takeCash = new BigNum(0);
                    skeletonAnimation.AnimationState.SetAnimation(0, "walking_r2_" + animatorIndex, false);
                    skeletonAnimation.AnimationState.TimeScale = 5f / moveTime;
                    yield return new WaitForSeconds(moveTime);//走回去的时间

                    skeletonAnimation.AnimationState.SetAnimation(0, "idle_r2_" + animatorIndex, true);
                    skeletonAnimation.AnimationState.TimeScale = effectLoading;
                }

                yield return new WaitForSeconds(stayTime);//卸货停留时间
                // The status-bar animation is skipped for empty trips or when the worker is not
                // working.
                if (takeCash > new BigNum(0) && isWorking)
                {
                    cashToStatusBarController.ShowAnimation(takeCash);
                }

                gameObjectCash.SetActive(false);
            }
            else
            {
                if (status != 1)
                {
                    float effectLoading = WarehouseManagerModel.Instance.GetLoadingSpeedBoostEffect(0);
                    skeletonAnimation.AnimationState.SetAnimation(0, "idle_r2_" + animatorIndex, true);
                    skeletonAnimation.AnimationState.TimeScale = effectLoading;
                    status = 1;
                }
            }
            // Waits one frame so that the idle branch does not spin within a single frame.
            yield return 0;
        }
    }

    public void onCollectTaped()
    {
        // Read at the top of the coroutine's next pass, so the trip starts there rather than here.
        doCollect = true;
        Debug.Log("onCollectTaped " + index);

    }
}
