/*
 * Shows one booster's icon, multiplier label and remaining time, redrawing itself once a second
 * from the booster data manager. SetType switches the booster and redraws at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ActiveBoosterItem : MonoBehaviour {

    public Sprite[] spritesBoosters;

    public Text textContent;
    public Text textTime;

    public Image imageIcon;

    string[] stringX = new string[] { "2x","4x","5x","10x","20x","50x","100x","500x"};
    
    public BOOSTER_TYPE boosterType;
	// Use this for initialization
	void Start () {
        RefreshContent();
        InvokeRepeating("RefreshContent", 1, 1);
    }

    void RefreshContent(){
        // The sprite array holds two entries per booster type, and this takes the first of each
        // pair, so type 3 uses sprite 6.
        imageIcon.sprite = spritesBoosters[(int)boosterType * 2];
        textContent.text = stringX[(int)boosterType];
        float totalSecond = (float)BoosterDataManager.Instance.GetBoosterLeftTime(boosterType);

        if(totalSecond > 0) {
            string strLeft = string.Empty;
            int index = 0;
            // The seconds become a DateTime counted from day one, so Day starts at 1 and one is
            // subtracted below. For example, 90061 s gives Day 2, Hour 1, Minute 1, Second 1.
            DateTime date = new DateTime(0).AddSeconds(totalSecond);
            if (date.Day > 1)
            {
                strLeft += (date.Day - 1) + "d ";
                index++;
            }
            // index caps the text at the two largest nonzero units, so 90061 s shows "1d 1h ".
            if (date.Hour > 0 && index < 2)
            {
                strLeft += date.Hour + "h ";
                index++;
            }
            if (date.Minute > 0 && index < 2)
            {
                strLeft += date.Minute + "m ";
                index++;
            }
            if (date.Second > 0 && index < 2)
            {
                strLeft += date.Second + "s ";
                index++;
            }
            textTime.text = strLeft;
        }
    }

    public void SetType(BOOSTER_TYPE type)
    {
        boosterType = type;
        RefreshContent();
    }

    // Update is called once per frame
    void Update () {
		
	}
}
