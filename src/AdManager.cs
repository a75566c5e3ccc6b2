/*
 * Sets up and drives the game's ads: two Google Mobile Ads banners, Maio ads in a default zone and
 * a reward zone, and a Java-side offer wall reached through Android's Java bridge. Start creates
 * both banners hidden and starts loading them, wires the Maio callbacks and starts Maio, then
 * activates the Java plugin, which is activated again whenever the app resumes. Each banner and
 * Maio zone keeps a bool that SDK callbacks update, and other code can poll these through the
 * public query methods before calling Show or Hide.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdManager : MonoBehaviour {

	private BannerView rectBannerView;
	private bool isRectBannerReady;
	
	private BannerView smartBannerView;
	private bool isSmartBannerReady;
	
	/// <summary>
	/// Read from GameDef when the component is constructed and passed to Maio.SetAdTestMode in
	/// InitMaio.
	/// </summary>
	private bool maioTestMode = GameDef.MAIO_TEST_MODE;
	
	/// <summary>
	/// The two showing flags are set when a show is requested and cleared by the Maio close
	/// callback; bMaioReward is set only by the finish callback for an unskipped reward-zone ad.
	/// </summary>
	private bool bMaioShowing;
	private bool bMaioRewardShowing;
	private bool bMaioReward;

	// Use this for initialization
	void Start () {
		InitRectBanner ();
		InitSmartBanner ();
		InitMaio ();
		InitGameFeat ();
	}
	
	void OnApplicationPause (bool pauseStatus) {
		// Runs only on resume, when pauseStatus is false, so the Java plugin is activated again
		// each time the app returns to the foreground.
		if(pauseStatus == false)
			InitGameFeat();
	}
	
	void InitRectBanner() {
		isRectBannerReady = false;
		string strId = GameDef.ADMOB_RECT_UNIT_ID;
		rectBannerView = new BannerView(strId, AdSize.MediumRectangle, AdPosition.Center);

		// The view starts hidden, and its load handlers are attached before LoadAd so that even a
		// quick load reaches the ready flag.
		rectBannerView.Hide ();
		// Register for ad events.
		rectBannerView.OnAdLoaded += this.RectBannerView_OnAdLoaded;
		rectBannerView.OnAdFailedToLoad += this.RectBannerView_OnAdFailedToLoad;

		// With an empty unit id no request is sent, so the ready flag stays false.
		if (strId != string.Empty) {
			// Load a banner ad.
			AdRequest request = new AdRequest.Builder().Build();
			rectBannerView.LoadAd(request);
		}
	}
	
    void RectBannerView_OnAdLoaded(object sender, EventArgs e) {
		isRectBannerReady = true;
    }

    void RectBannerView_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
		isRectBannerReady = false;
    }

	public bool RectBannerIsReady() {
		return isRectBannerReady;
	}
	
	/// <summary>
	/// Needs Start to have run, because rectBannerView is assigned only in InitRectBanner; the
	/// ready flag is not checked here.
	/// </summary>
	public void ShowRectBanner() {
		rectBannerView.Show ();
	}
	
	public void HideRectBanner() {
		rectBannerView.Hide ();
	}

	void InitSmartBanner() {
		isSmartBannerReady = false;
		string strId = GameDef.ADMOB_SMART_UNIT_ID;
		smartBannerView = new BannerView(strId, AdSize.SmartBanner, AdPosition.Bottom);
		smartBannerView.Hide ();
		// Register for ad events.
		smartBannerView.OnAdLoaded += this.SmartBannerView_OnAdLoaded;
		smartBannerView.OnAdFailedToLoad += this.SmartBannerView_OnAdFailedToLoad;
		
		if (strId != string.Empty) {
			// Load a banner ad.
			AdRequest request = new AdRequest.Builder().Build();
			smartBannerView.LoadAd(request);
		}
	}
	
    void SmartBannerView_OnAdLoaded(object sender, EventArgs e) {
		isSmartBannerReady = true;
    }

    void SmartBannerView_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e) {
		isSmartBannerReady = false;
    }
	
	// スマートアドでのアド高さを返す (ゲーム画面座標系)
	public float GetSmartBannerGameScreenHeight() {
		float dpi = Screen.dpi;
		// Converts the screen height to dp (px * 160 / dpi) and picks a band: up to 400dp gives a
		// 32dp banner, up to 720dp gives 50dp, otherwise 90dp. Example: 1920px at 480dpi is 640dp,
		// so 50dp, which is 150px before the division by gameScreenScale.
		float screenHeightDp = Screen.height * 160 / dpi;
		int heightDp = 90;
		if (screenHeightDp <= 400) {
			heightDp = 32;
		}else if (screenHeightDp <= 720) {
			heightDp = 50;
		}
		float heightPx = dpi * heightDp / 160;
		
		return heightPx / SystemCommon.gameScreenScale;
	}
	
	public bool SmartBannerIsReady() {
		return isSmartBannerReady;
	}
	
	public void ShowSmartBanner() {
		smartBannerView.Show ();
	}
	
	public void HideSmartBanner() {
		smartBannerView.Hide ();
	}
	
	void InitGameFeat(){
		//UnityPlayerActivityの取得
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		//GameFeatの初期処理(上記で取得したUnityPlayerActivityを引数にセット)
		AndroidJavaClass cls_GF = new AndroidJavaClass("jp.basicinc.gamefeat.android.unity.GameFeatUnityPlugin");
		cls_GF.CallStatic("activateGF", new System.Object[]{obj_Activity, false, false, false});
	}
	
	/// <summary>
	/// A new controller object is created on every call and shown over the current Unity activity.
	/// </summary>
	public void GFOfferWallShow () {
		//GameFeatAppControllerインスタンスの生成
		AndroidJavaObject obj_GFController = new AndroidJavaObject("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
		
		//Activityの取得
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		//showメソッドの実行
		obj_GFController.Call("show", new System.Object[]{obj_Activity});
	}
	
	void InitMaio() {
		// A close in the reward zone clears only the reward showing flag; a close in any other
		// zone clears bMaioShowing.
		Maio.OnClosedAd += delegate (string zoneId) {
			if(zoneId == GameDef.MAIO_REWARD_ZONE_ID)
				bMaioRewardShowing = false;
			else
				bMaioShowing = false;
		};
		Maio.OnFailed += delegate (string zoneId, Maio.FailReason reason) {
			
		};
		// Only an unskipped finish in the reward zone grants the reward, and the flag stays set
		// until the next MaioRewardShow.
		Maio.OnFinishedAd += delegate (string zoneId, int playTime, bool skipped, string rewardParam) {
			if(zoneId == GameDef.MAIO_REWARD_ZONE_ID && !skipped)
				bMaioReward = true;
		};
		
		Maio.SetAdTestMode(maioTestMode);
		Maio.Start(GameDef.MAIO_MEDIA_ID);
	}
	
	public bool MaioCanShow() {
		return Maio.CanShow();
	}
	
	public void MaioShow () {
		bMaioShowing = true;
		Maio.Show ();
	}
	
	public bool MaioIsShowing() {
		return bMaioShowing;
	}

	public bool MaioRewardCanShow() {
		return Maio.CanShow(GameDef.MAIO_REWARD_ZONE_ID);
	}
	
	public void MaioRewardShow () {
		bMaioRewardShowing = true;
		// The reward is cleared before showing, so MaioGotReward reflects only the latest reward
		// ad.
		bMaioReward = false;
		Maio.Show (GameDef.MAIO_REWARD_ZONE_ID);
	}
	
	public bool MaioRewardIsShowing() {
		return bMaioRewardShowing;
	}
	
	public bool MaioGotReward() {
		return bMaioReward;
	}
}
