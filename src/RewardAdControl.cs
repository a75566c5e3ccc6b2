/*
 * Shows a reward ad and grants the reward. Open prefers the reward video, falls back to a
 * rectangle banner, or shows nothing if neither is ready. A banner grants the reward at once; a
 * video is tracked in Update, which grants the reward when the ad manager reports one and shows
 * the banner after the video ends if one is ready. Close hides any banner.
 */
using UnityEngine;
using System;

public class RewardAdControl : MonoBehaviour
{
    public StageMain stageMain;
    public GameObject touchImageGo;
    bool bVideo;
    bool bBanner;
    bool bCheckReward;

    void Start()
    {
        bVideo = false;
        bBanner = false;
        bCheckReward = false;
    }

    #region Callback

    public void Open()
    {
        GameDef.AdID adID = GameDef.AdID.Video;
        AdManager adManager = SystemCommon.GetInstance().adManager;

        // A banner is tried only when the video cannot show, and nothing is shown when the banner
        // is not ready either.
        if (!adManager.MaioRewardCanShow())
        {
            adID = GameDef.AdID.Banner;
        }
        if (adID == GameDef.AdID.Banner
        && !adManager.RectBannerIsReady())
        {
            adID = GameDef.AdID.None;   // バナーも出せない.
        }

        if (adID == GameDef.AdID.Video)
        {
            bVideo = true;
            bBanner = false;
            bCheckReward = true;
            adManager.MaioRewardShow();
        }
        else if (adID == GameDef.AdID.Banner)
        {
            bVideo = false;
            bBanner = true;
            bCheckReward = false;
            adManager.ShowRectBanner();
            GetReward();    // バナーの場合は即報酬をくれる.
        }
        else
        {
            bVideo = false;
            bBanner = false;
            bCheckReward = false;
        }
        // The touch image stays hidden until TouchOn is called.
        touchImageGo.SetActive(false);
    }

    public void Close()
    {
        AdManager adManager = SystemCommon.GetInstance().adManager;
        if (bBanner)
        {
            adManager.HideRectBanner();
            bBanner = false;
        }
    }

    public void TouchOn()
    {
        touchImageGo.SetActive(true);
    }
    #endregion

    /// <summary>
    /// Stores the current time in binary form as the date of the latest ad present, hides the
    /// badge, and runs the bonus lottery.
    /// </summary>
    private void GetReward()
    {
        // 次回広告プレゼント日付設定.
        SystemCommon.GetInstance().userGameData.playerData.latestAdPresentDateBin = DateTime.Now.ToBinary();
        stageMain.adPresentBadgeImage.gameObject.SetActive(false);
        // ボーナス抽選.
        SystemCommon.GetInstance().lottery.SetRewardBonus();
    }

    void Update()
    {
        AdManager adManager = SystemCommon.GetInstance().adManager;

        if (bVideo)
        {
            if (!adManager.MaioRewardIsShowing())
            {
                bVideo = false;
                if (adManager.RectBannerIsReady())
                {
                    bBanner = true;
                    adManager.ShowRectBanner();
                }
            }
        }
        // bCheckReward stays set after the video closes, so a reward reported later is still
        // granted, and only once.
        if (bCheckReward
        && adManager.MaioGotReward())
        {
            bCheckReward = false;
            GetReward();
        }
    }
}
