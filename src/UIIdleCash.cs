/*
 * Shows the idle cash earned while away and pays it out with a coin animation. Collecting, or the
 * doubled video path, splits the shown amount into 20 coin shares. ShowGold spawns and scatters
 * the coins, each AddGold flies one coin to the cash counter, and the coin with index 19 credits
 * the whole sum. ClosePanel shuts the panel about 1.2 s after the tap.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class UIIdleCash : BasePanel
{
	public static UIIdleCash Instance  
	{  
		get  
		{  
			return m_instance;  
		}  
	} 
	public Text textIdleCash;
	public Text textTime;
	public GameObject[] videoButtonStatuses;
	public Button buttonVideo;
	private static UIIdleCash m_instance;
	public bool hasCollect=false;
	private int goldGoCount = 5;
	private float interval = 0.2f;
	private BigNum goldAddTimes;
	public GameObject goldPrefab;
	private GameObject goldPos;
	public GameObject goldAddEffect;
	public Transform startPos;

	protected virtual void Awake()  
	{  
		m_instance = this;  
	}  

	public override void OnEnter()
	{
		base.OnEnter();

		hasCollect = false;
		RefreshContent();
	}

	/// <summary>
	/// Waits 0.1 s per pass and breaks after the pass where i is 11, so the panel closes after 12
	/// waits, about 1.2 s.
	/// </summary>
	public IEnumerator ClosePanel()
	{
		for(int i = 0; i < 30; i++)
		{
			yield return new WaitForSeconds(0.1f);
			if(i > 10)
			{
				break;
			}
		}
		OnCloseButtonTaped();
	}

	public override void RefreshContent()
	{
		base.RefreshContent();
		int cashType = DataManager.Instance.GetCurrentCashType();
		int building = DataManager.Instance.GetCurrentBuilding();
		float deltaTime = TimeManager.Instance.GetLeftBuidingDeltaTime(cashType, building);
		if (deltaTime > 0)
		{
			BigNum idleCash=WareHouseBoosters.GetIdleCashByTime(deltaTime, cashType, building);
			textIdleCash.text = idleCash.GetString();
		}
		else
		{
			textIdleCash.text = new BigNum(0).GetString();
		}
		textTime.text = Utility.GetTimeSting(deltaTime, false);
		if (deltaTime == 604800)
		{
			textTime.text += "(" + MultiLanguage.GetLanguageStringById(26) + ")";
		}
		// Entry 0 shows when a video is ready and entry 2 when it is not; entry 1 is hidden in
		// both cases, so the array needs at least three entries.
		if (SystemNotify.isVideoReady)
		{
			videoButtonStatuses[0].SetActive(true);
			videoButtonStatuses[1].SetActive(false);
			videoButtonStatuses[2].SetActive(false);
			buttonVideo.interactable = true;
		}
		else
		{
			videoButtonStatuses[0].SetActive(false);
			videoButtonStatuses[1].SetActive(false);
			videoButtonStatuses[2].SetActive(true);
			buttonVideo.interactable = false;
		}
	}

	public void OnButtonCollectTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		
		if(!hasCollect){
			goldGoCount = 20;
			// The share is parsed back from the displayed text, so the payout matches what the
			// panel shows; with 100 shown, each coin carries 5 and 100 is credited.
			goldAddTimes = new BigNum(textIdleCash.text)/20f;
			StartCoroutine(ShowGold());
			StartCoroutine(ClosePanel());
			hasCollect=true;
		}
		
	}

	public void OnButtonVideoTaped()
	{
		buttonVideo.interactable = false;
		SystemPorting.OpenVideoAd(9);
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
	}

	public void DoVideoDuble()
	{
		if(!hasCollect){
			goldGoCount = 20;
			// Dividing by 10 instead of 20 doubles the total: with 100 shown, each coin carries 10
			// and 200 is credited.
			goldAddTimes = new BigNum(textIdleCash.text) / 10f;
			StartCoroutine(ShowGold());
			StartCoroutine(ClosePanel());
			hasCollect=true;
		}
	}

	public IEnumerator ShowGold(){
		yield return new WaitForSeconds(0.25f);
		goldPos=GameUIController.currentInstance.cashPos;
		MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_show");
		GameObject[] golds=new GameObject[goldGoCount];
		for (int i = 0; i < goldGoCount; i++)
		{
			golds[i]=GameObject.Instantiate(goldPrefab);
			golds[i].transform.SetParent(startPos.parent);
			golds[i].transform.localPosition = startPos.localPosition + new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), -30);
	        golds[i].transform.localScale = Vector3.one * 0.39f;
	        golds[i].transform.SetParent(goldPos.transform.parent);
			
			float y = golds[i].transform.localPosition.y + Random.Range(-190, 190);
			float x = golds[i].transform.localPosition.x + Random.Range(-190, 190);
			float z = golds[i].transform.localPosition.z;
			
			golds[i].transform.DOLocalMove(new Vector3(x, y, z), 0.5f).Play();
	         
			golds[i].transform.DOLocalRotate(new Vector3(360f, 0f, 0f), Random.Range(0.4f, 0.3f), RotateMode.LocalAxisAdd).SetLoops(-1,LoopType.Incremental).Play();
		}
		for (int j=golds.Length-1;j>=0;j--)
		{
			// The coroutines run on GameUIController rather than on this panel, which ClosePanel
			// closes before the last coin lands.
			GameUIController.currentInstance.StartCoroutine(AddGold(golds[j],j));
		}
		yield return new WaitForSeconds(1f+goldGoCount*interval);
	}
	
	
	private IEnumerator AddGold(GameObject goldTemp,int index){
		// The delay grows by 0.02 s per index: index 0 starts at 0.5 s and index 19 at 0.88 s, so
		// index 19 lands last.
		yield return new WaitForSeconds(index*interval/10f+0.5f);
		goldTemp.transform.DOKill();
		// Each coin makes a hop of 1.01 units away from the target over 0.2 s, then an eased 1.0 s
		// flight to the target offset by -5 on z.
		Vector3 offset = (goldPos.transform.position-goldTemp.transform.position).normalized* 1.01f;
		goldTemp.transform.DOMove(goldTemp.transform.position-offset,interval).Play();
		goldTemp.transform.DOMove(goldPos.transform.position+new Vector3(0,0,-5),interval*5).SetEase(Ease.InQuad).SetDelay(interval).Play();
		goldTemp.transform.DOLocalRotate(new Vector3(360f, 0f, 0f), Random.Range(0.4f, 0.8f), RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental).Play();
		yield return new WaitForSeconds(interval*6);
			
			
		Destroy(goldTemp);
		MonoSingleton<AudioManager>.Instance.PlayEffect("gold_coin_collect");
		GameObject effect = GameObject.Instantiate(goldAddEffect);
		effect.transform.position = goldPos.transform.position;
		Destroy(effect,0.5f);
		// Only the coin with index 19 credits cash, so the full total depends on goldGoCount being
		// 20.
		if(index==19){
			DataManager.Instance.ChangeCash(DataManager.Instance.GetCurrentCashType(), goldAddTimes*20f);
		}
	}
	
	
}
