/*
 * Panel for the video booster. Each second it refreshes the remaining boost time, the progress
 * sliders and the offer text for the current cash type and building. Its watch button requests a
 * type 0 video ad. Research levels scale both the multiplier and the hours each video adds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIAdBoost : BasePanel
{
	public Slider slider;
	public Slider sliderNext;

	public Text textRemain;
	public Text textTime;
	public Text textWatch;
	public Text textWatchMore;
	public Text textContent;
	public Text textTitle;

	void Start()
	{
		RefreshContent ();
		// Repeats every second, so the countdown stays current. RefreshContent does nothing while
		// isActive is false.
		InvokeRepeating ("RefreshContent", 0f, 1f);

		if(DataManager.Instance.IsGuideReady(GUIDE_TYPE.GUIDE_OPEN_VIDIO_BOOST))
		{
			DataManager.Instance.SetGuideFinish(GUIDE_TYPE.GUIDE_OPEN_VIDIO_BOOST);
		}
	}

	public override void RefreshContent()
	{
		if(isActive)
		{
			int cashType = DataManager.Instance.GetCurrentCashType ();
			int building = DataManager.Instance.GetCurrentBuilding ();
			double time = TimeManager.Instance.GetVideoBoosterTimeLeftSeconds (cashType, building);

			// Example: 7384 seconds gives hour 2, min (7384 - 7200) / 60 = 3 and sec 4, shown as
			// "2h 3m 4s".
			int hour = (int)(time / 3600);
			int min = (int)((time - hour * 60 * 60) / 60);
			int sec = (int)(time % 60);

			textTime.text = hour + "h " + min + "m " + sec + "s";

			// The bar spans 32 hours. sliderNext adds 0.125 of that span, which is 4 hours, the
			// same base amount shown in the text.
			slider.value = (float)time / (32 * 3600);
			sliderNext.value = 0.125f + slider.value;

			int researchVideoBoostLevel = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel (1, 1);
			float videoBoostMaxTimePlus = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage (1, 1, researchVideoBoostLevel) / 100.0f;

			int researchVideoBoostTimeLevel = BaseSingleton<ResearchModel>.Instance.GetUpgradeItemLevel (1, 5); // facility video boost time
			float videoBoostTimePlus = BaseSingleton<ResearchModel>.Instance.GetUpgradePercentage (1, 5, researchVideoBoostTimeLevel) / 100.0f;

			// A research percentage of 50 gives videoBoostTimePlus 0.5 and a title of x3.
			textTitle.text = "x" + (2 * (1.0f + videoBoostTimePlus)) + " " + MultiLanguage.GetLanguageStringById (4);

			if (time > 0) {
				textContent.text = "x" + (2 * (1.0f + videoBoostTimePlus)) + " " + MultiLanguage.GetLanguageStringById (5) + " " + 
					(4 * (1.0f + videoBoostMaxTimePlus)) + " " + MultiLanguage.GetLanguageStringById (338);
				
			} else {
				textContent.text = "x" + (2 * (1.0f + videoBoostTimePlus)) + " " + MultiLanguage.GetLanguageStringById (337) + " " + 
					(4 * (1.0f + videoBoostMaxTimePlus)) + " " + MultiLanguage.GetLanguageStringById (338);
			}

			// With time left, the remaining-time labels and the watch-more label show. Otherwise
			// only the plain watch label shows.
			if(time > 0)
			{
				textRemain.gameObject.SetActive (true);
				textTime.gameObject.SetActive (true);
				textWatch.gameObject.SetActive (false);
				textWatchMore.gameObject.SetActive (true);
			}
			else
			{
				textRemain.gameObject.SetActive (false);
				textTime.gameObject.SetActive (false);
				textWatch.gameObject.SetActive (true);
				textWatchMore.gameObject.SetActive (false);
			}
		}
	}

	void Update()
	{
	}

	public void OnButtonWatchTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect ("button_taped");

		SystemPorting.OpenVideoAd (0);
		RefreshContent ();
	}
}
