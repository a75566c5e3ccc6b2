/*
 * Shows either a video ad or a rectangle banner through the shared AdManager, and tracks which one
 * is up with two flags. After a video is opened, Update polls until it stops showing and then
 * shows the banner if it is ready, so the banner follows the video. Close hides only a banner.
 * Open hides the touch image and TouchOn restores it.
 */
using UnityEngine;

public class EventAdControl : MonoBehaviour
{

    /* パブリック変数 */
    public GameObject touchImageGo;

    /* プライベート変数 */
    bool bVideo;
    bool bBanner;

    // Use this for initialization
    void Start()
    {
        bVideo = false;
        bBanner = false;
    }

    public void Open(bool isVideo)
    {
        AdManager adManager = SystemCommon.GetInstance().adManager;
        if (isVideo == true)
        {
            bVideo = true;
            bBanner = false;

            adManager.MaioShow();
        }
        else
        {
            bVideo = false;
            bBanner = true;

            adManager.ShowRectBanner();
        }

        touchImageGo.SetActive(false);
    }

    public void Close()
    {
        AdManager adManager = SystemCommon.GetInstance().adManager;
        if (bBanner == true)
        {
            adManager.HideRectBanner();
            bBanner = false;
        }
    }

    public void TouchOn()
    {
        touchImageGo.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame because the only way the code detects the video's end is through
        // MaioIsShowing.
        if (bVideo == true)
        {
            AdManager adManager = SystemCommon.GetInstance().adManager;
            if (adManager.MaioIsShowing() == false)
            {
                bVideo = false;
                if (adManager.RectBannerIsReady() == true)
                {
                    bBanner = true;
                    adManager.ShowRectBanner();
                }
            }
        }
    }
}
