/*
 * Runs the elevator shaft animation and its cash transport loop. While the room is open,
 * RoomCoroutine loops forever. On each trigger (auto-collect from a manager, or a tap) it rises
 * one floor at a time, takes each floor store's cash up to the remaining capacity, then comes back
 * down and hands everything to ElevatorController.PutCash. The cash in the car is kept in
 * PlayerPrefs per cash type, building and prestige. Trip timings come from the controller's
 * LevelData and the manager boost effects. The loop starts half a second after Start when the room
 * is already open, or from SetRoomOpen.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ElevatorRoom : MonoSingleton<ElevatorRoom>
{
    public FloorStoreOpenMananger floorStoreOpenMananger;
    public ElevatorController elevatorController;
    private StoreController[] storeControllers;
    public Text textCash;
    public GameObject goUpgrade;
    public GameObject goElevatorCash;
    public RectTransform elevatorCashTransform;
    public Animator animatorMoney;
    public SkeletonGraphic skeletonGraphic;

    private bool isAutoCollect = false;
    public bool IsAutoCollect
    {
        get{
            return isAutoCollect;
        }
        set{
            isAutoCollect = value;
        }
    }

    public void RefreshElevatorOperator()
    {
        int active = CollectibleModel.Instance.GetActive(0);
        Worker w = CollectibleModel.Instance.GetWorker (0, active);
        // The animation name uses active + 1, so worker 0 plays standy_1.
        skeletonGraphic.AnimationState.SetAnimation(0, "standy_" + (active+1), true);
    }

    private void Start()
    {
        storeControllers = floorStoreOpenMananger.storeControllers;

        textCash.text = GetCash();
        animatorMoney.gameObject.SetActive(false);
        // -151 is the local Y where the cash bar rests when the car is empty. The loop moves it
        // toward 0 as the car fills.
        elevatorCashTransform.localPosition = new Vector3(0, -151, 0);

        StartCoroutine(WaitOtherDataReady());

        if (IsLevelUpShow()) {
            goUpgrade.SetActive(true);
        } else {
            goUpgrade.SetActive(false);
        }

        // Deactivating the object here also stops the coroutine started above, since Unity stops
        // coroutines on inactive objects.
        if (IsRoomOpen()) {
            gameObject.SetActive(true);
            elevatorController.Show();
            goElevatorCash.SetActive(true);
        } else {
            gameObject.SetActive(false);
            elevatorController.Hide();
            goElevatorCash.SetActive(false);
        }

        RefreshElevatorOperator();
    }

    IEnumerator WaitOtherDataReady()
    {
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(RoomCoroutine());
    }

    public bool IsRoomOpen()
    {
        return PlayerPrefs.GetInt("elevator_room_open", 0) == 1;
    }

    public void SetRoomOpen()
    {
        PlayerPrefs.SetInt("elevator_room_open", 1);
        gameObject.SetActive(true);
        elevatorController.Show();
        goElevatorCash.SetActive(true);

        StartCoroutine(RoomCoroutine());
    }

    public bool IsLevelUpShow()
    {
        return PlayerPrefs.GetInt("elevator_level_up_show", 0) == 1;
    }

    public void SetLevelUpShow()
    {
        PlayerPrefs.SetInt("elevator_level_up_show", 1);
        goUpgrade.SetActive(true);
    }

    private bool doCollect = false;
    IEnumerator RoomCoroutine()
    {
        while (true) {
            // Checked once per frame. doCollect is a one-shot request cleared as the trip starts,
            // while isAutoCollect keeps starting trips back to back.
            if (isAutoCollect || doCollect) {
                doCollect = false;
                // Read once per trip, so a level-up takes effect from the next trip.
                ElevatorLevelData levelData = elevatorController.LevelData;
                int openLayerCount = FloorStoreOpenMananger.openLayerCount;

                float initDistance = 2;
                // Distance is 2 plus one per open floor. For example, 3 floors at speed 1 give a
                // moveTime of 5, a 0.1 s pause at each end, and 1 s per floor.
                float totalDistance = initDistance + openLayerCount;
                float speed = float.Parse(levelData.movementSpeed.GetRealString());
                speed *= ElevatorManagerModel.Instance.GetWalkingBoostEffect(0);
                float moveTime = totalDistance / speed;
                float delayTimeAtInitPos = 0.5f / totalDistance;
                float moveToNextPosTime = 1f / totalDistance * moveTime;
                float storeHeight = 314;

                elevatorCashTransform.localPosition = new Vector3(0, -151, 0);
                yield return new WaitForSeconds(delayTimeAtInitPos);

                int moveLayer = 0;
                for (int i = 0; i < openLayerCount; i++) {
                    // Capacity is load times the loading-expansion effect. current is re-read at
                    // every floor, so earlier pickups shrink leftRoom.
                    BigNum capacity = levelData.load * ElevatorManagerModel.Instance.GetLoadingExpansionBoostEffect(0);
                    BigNum current = new BigNum(GetCash());
                    BigNum leftRoom = capacity - current;

                    // Once the car is full, continue skips both the move and the moveLayer count
                    // for this and all later floors, so moveLayer counts only the floors the car
                    // actually rose past.
                    if (leftRoom > new BigNum(0)) {
                        transform.DOLocalMoveY(transform.localPosition.y + storeHeight, moveToNextPosTime).SetEase(Ease.Linear);
                        yield return new WaitForSeconds(moveToNextPosTime);

                        if (storeControllers[i].leftCash != null && storeControllers[i].leftCash > new BigNum(0)) {
                            BigNum storeAccumulatedCash = storeControllers[i].leftCash;
                            BigNum takeCash = storeAccumulatedCash;
                            // Takes the smaller of store cash and room left: 500 stored with 200
                            // room takes 200.
                            if (leftRoom < storeAccumulatedCash) {
                                takeCash = leftRoom;
                            }
                            BigNum loadSpeed = levelData.loadingSpeed * ElevatorManagerModel.Instance.GetLoadingSpeedBoostEffect(0);
                            // Loading lasts takeCash divided by the boosted loading speed. per is
                            // the fill fraction after loading, which moves the cash bar from -151
                            // toward 0.
                            BigNum stayTimeBigNum = takeCash / loadSpeed;
                            float per = ((current + takeCash) / capacity).GetNum();
                            float stayTime = stayTimeBigNum.GetNum();

                            elevatorCashTransform.DOLocalMoveY(-151 * (1 - per), stayTime).SetEase(Ease.Linear);
                            // The money animation shows only for loads longer than 0.5 s, and is
                            // sped up to fit stays under 1 s; for example, 0.8 s plays at 1.25×.
                            if (stayTime > 0.5) {
                                animatorMoney.gameObject.SetActive(true);
                                if (stayTime < 1) {
                                    animatorMoney.speed = 1f / stayTime;
                                } else {
                                    animatorMoney.speed = 1f;
                                }
                                animatorMoney.SetBool("send", false);
                            }
                            yield return new WaitForSeconds(stayTime);
                            animatorMoney.gameObject.SetActive(false);
                            // Cash goes into the car only if the store accepted the withdrawal.
                            if (storeControllers[i].TakeCash(takeCash)) {
                                ChangeCash(takeCash);
                                textCash.text = GetCash();
                            }
                        }
                    } else {
                        continue;
                    }
                    moveLayer++;
                }

                
                // Goes back down the same number of floors it rose.
                for (int i = 0; i < moveLayer; i++) {
                    transform.DOLocalMoveY(transform.localPosition.y - storeHeight, moveToNextPosTime).SetEase(Ease.Linear);
                    yield return new WaitForSeconds(moveToNextPosTime);
                }

                BigNum cashInElevator = new BigNum(GetCash());
                if (cashInElevator > new BigNum(0)) {
                    BigNum loadSpeed = levelData.loadingSpeed * ElevatorManagerModel.Instance.GetLoadingSpeedBoostEffect(0);
                    BigNum stayTimeBigNum = cashInElevator / loadSpeed;
                    float stayTime = stayTimeBigNum.GetNum();

                    elevatorCashTransform.DOLocalMoveY(-151, stayTime).SetEase(Ease.Linear);
                    if (stayTime > 0.5) {
                        animatorMoney.gameObject.SetActive(true);
                        if (stayTime < 1) {
                            animatorMoney.speed = 1f / stayTime;
                        } else {
                            animatorMoney.speed = 1f;
                        }
                        animatorMoney.SetBool("send", true);
                    }
                    yield return new WaitForSeconds(stayTime);
                    animatorMoney.gameObject.SetActive(false);
                    // The car is emptied by exactly the amount handed over. The first delivery
                    // also opens the warehouse.
                    elevatorController.PutCash(cashInElevator);
                    ChangeCash(new BigNum(0) - cashInElevator);
                    textCash.text = GetCash();
                    if (!MonoSingleton<WarehouseController>.Instance.IsWarehouseOpen()) {
                        MonoSingleton<WarehouseController>.Instance.SetWarehousOpen();
                    }
                }

                yield return new WaitForSeconds(delayTimeAtInitPos);
            }

            // Yields one frame between checks so the endless loop does not block.
            yield return 0;
        }
    }

    void Update()
    {
        
    }

    private string GetPrefsAddString()
    {
        int building = DataManager.Instance.GetCurrentBuilding();
        int prestige = DataManager.Instance.GetCurrentPrestige();
        int cashType = DataManager.Instance.GetCurrentCashType();
        return cashType + "_" + building + "_" + prestige;
    }

    public string GetCash()
    {
		return PlayerPrefs.GetString("elevator_room_cash_" + GetPrefsAddString(), "0");
    }

    public void SetCash(string money)
    {
		PlayerPrefs.SetString("elevator_room_cash_" + GetPrefsAddString(), money);
    }

    public bool ChangeCash(BigNum changeAmount)
    {
        bool res = false;

        BigNum cash = new BigNum(GetCash());
        if (cash + changeAmount >= new BigNum(0)) {
            // Saved with GetStringForShow and parsed back through new BigNum on every read.
            SetCash((cash + changeAmount).GetStringForShow());
            res = true;
        }

        return res;
    }

    public void OnButtonDoCollectTaped()
    {
        // Requests one trip at the coroutine's next check. Several taps before that still give a
        // single trip.
        doCollect = true;

        GuideElevator.Instance.SetFinish();

		SystemPorting.SendProgress("2_1");
    }
}
