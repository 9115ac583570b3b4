/*
 * Shows a tappable gift button that follows the waiter's Spine skeleton and, when tapped or
 * auto-collected, starts the DiscoBoost heart animation from the button's position.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class ClerkGift : MonoBehaviour
{
    public GameObject objButtonGift;
    public Image imageGift;
    public Sprite[] spritesGift;
    public SkeletonAnimation skeletonAnimation;
    public DiscoBoost discoBoost;


    private bool canShowGift = false;
    Spine.Bone bone6;
    // Use this for initialization
    void Start()
    {
        // Range(0, 9) excludes 9, so spritesGift needs at least nine sprites.
        imageGift.sprite = spritesGift[Random.Range(0, 9)];
        objButtonGift.SetActive(false);
        bone6 = skeletonAnimation.skeleton.FindBone("6");

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 v3 = bone6.GetLocalPosition();
        // Each frame the button is placed 160 units above the bone named "6".
        objButtonGift.transform.localPosition = new Vector3(v3.x, v3.y + 160, v3.z);
    }

    public void ShowGift()
    {
        // A gift appears only when CanShowGift is on, disco mode is not running and the slider is
        // at most 0.88.
        if (canShowGift && !discoBoost.isDiscoing && discoBoost.slider.value <= 0.88f)
        {
            objButtonGift.SetActive(true);
            imageGift.sprite = spritesGift[Random.Range(0, 9)];
        }
    }

    public void AutoCollect()
    {
        // Collects only while the button is showing, so each shown gift gives at most one heart
        // animation.
        if (objButtonGift.activeSelf && canShowGift && !discoBoost.isDiscoing)
        {
            StartCoroutine(discoBoost.ShowHeartAnimation(3, objButtonGift.transform));
            objButtonGift.SetActive(false);
        }
    }

    public void OnButtonGiftTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("waiter_gift_taped");

        StartCoroutine(discoBoost.ShowHeartAnimation(3, objButtonGift.transform));

        objButtonGift.SetActive(false);
    }

    public bool CanShowGift
    {
        set
        {
            canShowGift = value;
            // Turning gifts off also hides a gift already on screen.
            if (!canShowGift)
            {
                objButtonGift.SetActive(false);
            }
        }
        get
        {
            return canShowGift;
        }
    }
}
