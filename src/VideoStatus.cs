/*
 * Keeps a video-ad button's look in step with ad readiness. It polls once a second: when an ad is
 * ready, the button is enabled; otherwise it shows a loading state for the first ten refreshes and
 * a not-ready state after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoStatus : MonoBehaviour
{
    public GameObject objNotReady;
    public GameObject objReady;
    public GameObject objLoading;

    /// <summary>
    /// Decremented on every refresh, whether or not an ad is ready, and never reset. Loading can
    /// therefore only show during the first ten refreshes.
    /// </summary>
    float loadingTime = 0;
    Button button;

    // Use this for initialization
    void Start()
    {
        loadingTime = 10;

        // Needs a Button on the same GameObject; RefreshContent dereferences it.
        button = gameObject.GetComponent<Button>();
        RefreshContent();
        // The first refresh runs at once; repeats start one second later.
        InvokeRepeating("RefreshContent", 1, 1);
    }

    void OnDestroy()
    {
        // Stops the repeating name-based Invoke once the object is destroyed.
        CancelInvoke("RefreshContent");
    }

    private void RefreshContent()
    {
        if (SystemNotify.isVideoReady)
        {
            objReady.SetActive(true);
            objNotReady.SetActive(false);
            objLoading.SetActive(false);
            button.interactable = true;
        }
        else
        {
            button.interactable = false;
            if (loadingTime > 0)
            {
                objReady.SetActive(false);
                objNotReady.SetActive(false);
                objLoading.SetActive(true);

            }
            else
            {
                objReady.SetActive(false);
                objNotReady.SetActive(true);
                objLoading.SetActive(false);
            }
            
        }
        loadingTime--;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
