/*
 * Shows idle earnings for three currencies, each with five buildings, and lets the player collect
 * them through a video ad. RefreshContent runs on entry and then every second until OnExit cancels
 * it, so unlock states, boost timers and earnings stay current. Every per-building array uses the
 * flat index currency * 5 + building. Collecting goes through SystemPorting.OpenVideoAd, and
 * DoVideoDuble then doubles the shown total and hands it to UICollectSuccessful.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 收集离线金币的UI
/// </summary>
public class UICollectMenu : PanelSingleton<UICollectMenu> {

	/// <summary>
	/// 15 entries indexed currency * 5 + building, each shown only while its building's status is
	/// Open or higher.
	/// </summary>
	public GameObject[] normalItems;
	public Text[] textNormalIdles;//普通建筑的收入

	public UnityEngine.UI.Text[] textNormalCurrentMall;//【无显示】

	public Text[] textNormalBoostStatus;//剩余时间
	public Text[] textNormalTotals;//每种货币的总收入

	public GameObject[] totals;//每个总计框


	public override void OnEnter()
	{
		base.OnEnter ();
		RefreshContent ();
		// Starts one second after entry and repeats every second until OnExit cancels it by method
		// name.
		InvokeRepeating("RefreshContent", 1, 1);
	}

	public override void OnExit()
	{
		base.OnExit ();
		CancelInvoke("RefreshContent");
	}

    //刷新普通建筑的页面 
	public override void RefreshContent()
	{

		base.RefreshContent ();

        //有几种货币，就循环几次
        for (int i = 0; i < 3; i++)
        {
            BigNum cashTotal = new BigNum(0f);

            bool bBuilding = false;

            //五种建筑
            for (int building = 0; building < 5; building++)
            {
                //检测建筑是否解锁
                BuildingStatus status = DuildingDataManager.GetDuildingStatus(i, building, 0);
                //建筑已经解锁
                if (status >= BuildingStatus.Open)
                {
                    normalItems[i * 5 + building].SetActive(true);
                    bBuilding = true;
                }
                else
                {
                    normalItems[i * 5 + building].SetActive(false); //关闭某个建筑
                }

                //变量 v 设置
                float boostLeft = (float)TimeManager.Instance.GetVideoBoosterTimeLeftSeconds(i, building);
                if (boostLeft > 0)
                {
                    // A positive remaining video-boost time shows label 84 followed by the
                    // formatted time; otherwise label 40 is shown.
                    textNormalBoostStatus[i * 5 + building].text = MultiLanguage.GetLanguageStringById(84) + " " + Utility.GetTimeSting(boostLeft, false);
                }
                else
                {
                    textNormalBoostStatus[i * 5 + building].text = MultiLanguage.GetLanguageStringById(40); // "x1"
                }

                //获取离线时间
                //游戏进入在此方法设置时间管理器的时间点（最开始获取），进入主界面的时候显示收益会直接设置新的收取点（不再具有意义）
                float leaveTime = TimeManager.Instance.GetLeftBuidingDeltaTime(i, building);


                Debug.Log("cash " + i + " i " +building +" LeaveTime " + leaveTime) ;


                //时间小于2f ，收益显示0
                if (leaveTime > 2)
                {
                    //显示收入 WareHouseBoosters.GetIdleCashByTime(leaveTime, i, building) 使用Coin和道具得到建筑收益  ( i 代表货币 ,  building 代表建筑)
                    BigNum idleCash = WareHouseBoosters.GetIdleCashByTime(leaveTime, i, building);
                    //子项建筑收益
                    cashTotal += idleCash;

                    //显示收入
                    textNormalIdles[(i * 5) + building].text = idleCash.GetStringForShow();

                }
                else
                {
                    // A leave time of 2 or less counts as nothing: the label shows 0 and adds no
                    // share to the currency total.
                    textNormalIdles[(i * 5) + building].text = "0";
                }
            }

            //显示离线出来的钱
            textNormalTotals[i].text = cashTotal.GetStringForShow();

            // The currency's total box shows only if at least one of its five buildings is
            // unlocked.
            if (bBuilding)
            {
                totals[i].SetActive(true);
            }
            else
            {
                totals[i].SetActive(false);
            }
        }
		
	}

	//领取 Button事件
	public void OnButtonCollectTaped(int i)
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        // The ad id is 12 plus the button's index.
        SystemPorting.OpenVideoAd(12 + i);
	}

	//实际领取
	public void DoVideoDuble(int cashType)
	{
		//cashToAdd
		BigNum cashToAdd = new BigNum(textNormalTotals[cashType].text) * 2f;

        //设置普通建筑的离线时间起点(为了收益最新时间为障收益显示正确)
        for (int i = 0; i < 5; i++)
        {
            // The amount is read back from the shown total text and doubled (a shown 300 becomes
            // 600), so it reflects the last refresh. The leave time of all five buildings is reset
            // before the success panel opens.
            TimeManager.Instance.SetLeftBuidingDeltaTime(cashType, i);
        }
        

		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		// UICollectSuccessful reads these statics in OnEnter, so they must be set before
		// OpenPanel.
		UICollectSuccessful.cashType = cashType;

		UICollectSuccessful.cashToAdd = cashToAdd;
		UIManager.Instance.OpenPanel(UIPanelType.UICollectSuccessful);
	}


	//加速Panel的状态按钮的处理
	public void OnButtonBoostTaped(int i)
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

		//若果已经可以使用 Pet Boost
		if (DuildingDataManager.GetDuildingStatus(0, 4, 0) >= BuildingStatus.Open)
		{
             // Boost ads are only offered once building 4 of currency 0 is unlocked. The ad id is
             // 15 plus the button's index.
             SystemPorting.OpenVideoAd(15 + i);
		}
		else
		{
			//弹出未解锁面板
			UITips.contentString = MultiLanguage.GetLanguageStringById(85);
			UIManager.Instance.OpenPanel(UIPanelType.UITips );
		}
	}

	// Update is called once per frame
	void Update () {
		
	}
}
