/*
 * Holds state shared across scenes: the screen scaling figures, the loaded user data, the audio
 * mixers, and the localization and lottery helpers. Awake claims the static instance for the first
 * copy that runs while playing. Start then runs InitProc, which loads save data, applies the
 * volumes, picks a language, waits for the localization dictionaries and finally sets isReady. A
 * copy whose Start finds the instance already ready destroys itself and its camera. OnEnable
 * computes the scaled screen size that CameraSetting turns into a viewport, and pausing or
 * quitting writes lottery and helper state into the user data before saving it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class SystemCommon : MonoBehaviour {

    private static SystemCommon instance;

    public static int gameScreenWidth;
    public static int gameScreenHeight;
    public static float gameScreenScale;
    public static int screenWidth;
    public static int screenHeight;

    public bool isReady;
    //フルスクリーン用カメラ
    public Camera fullScreenCamera;
    //ローカライズマネージャー
    public LocalizeManager lclMng;
    //広告マネージャー
    public AdManager adManager;
    //ユーザー・ゲームデータ
    public UserGameData userGameData;
    //ユーザー・ゲームデータヘルパー
    public UserGameDataHelper ugdHelper;
    //システムオーディオ
    public AudioMixer systemAudioMixer;
    //ゲームオーディオ
    public AudioMixer gameAudioMixer;
    //抽選ヘルパー
    public Lottery lottery;

    public static int GAME_SCREEN_WIDTH_MIN = 540;
    public static int GAME_SCREEN_HEIGHT_MIN = 960;
    public static int GAME_SCREEN_WIDTH_MAX = 640;
    public static int GAME_SCREEN_HEIGHT_MAX = 960;


    public static SystemCommon GetInstance() {
        return SystemCommon.instance;
    }

    void OnEnable() {
        GameScreenInfoSetup();
    }

    void Awake() {
        if (Application.isPlaying && SystemCommon.instance == null) {
            SystemCommon.instance = this;
        }
    }

    void Start() {
        // This reads the static instance, not this copy, so a duplicate created once setup has
        // finished removes itself rather than loading everything again.
        if (!GetInstance().isReady) {
            //マルチタッチ無効
            Input.multiTouchEnabled = false;

            StartCoroutine(InitProc());
        } else {
            Destroy(fullScreenCamera.gameObject);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Fits the 540x960 minimum area to the screen using the smaller of the width and height
    /// ratios, widens it up to 640 wide at that scale, and clips it to the physical screen.
    /// Example: 1080x1920 gives both ratios as 2, so the scale is 2; the width 1280 is clipped to
    /// 1080 and the height stays 1920, giving a game size of 540x960.
    /// </summary>
    private void GameScreenInfoSetup() {
        Debug.Log("[SystemCommon] screen size : " + Screen.width + ","+ Screen.height);
        var wRatio = (float)Screen.width / (float)SystemCommon.GAME_SCREEN_WIDTH_MIN;
        var hRatio = (float)Screen.height / (float)SystemCommon.GAME_SCREEN_HEIGHT_MIN;
        if (wRatio <= hRatio) {
            gameScreenScale = wRatio;
        } else {
            gameScreenScale = hRatio;
        }
        screenWidth = (int)(SystemCommon.GAME_SCREEN_WIDTH_MAX * gameScreenScale);
        screenHeight = (int)(SystemCommon.GAME_SCREEN_HEIGHT_MAX * gameScreenScale);

        if(screenWidth > Screen.width) {
            screenWidth = Screen.width;
        }

        if (screenHeight > Screen.height) {
            screenHeight = Screen.height;
        }

        gameScreenWidth = (int)(screenWidth / gameScreenScale);
        gameScreenHeight = (int)(screenHeight / gameScreenScale);
    }

    /// <summary>
    /// Lottery state goes into the user data first, then the helper writes back, and only then is
    /// the data saved, so the saved file holds both.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus == true) {
            if (userGameData != null) {
                lottery?.WritebackToUserGameData();
                ugdHelper.Writeback(userGameData);
                userGameData.Save();
            }
        }
    }

    void OnApplicationQuit() {
        if (userGameData != null) {
            lottery?.WritebackToUserGameData();
            ugdHelper.Writeback(userGameData);
            userGameData.Save();
        }
    }

    /// <summary>
    /// Builds fresh data and rebuilds the lottery and helper on it, but does not save; the next
    /// pause or quit writes it.
    /// </summary>
    public void ClearUserGameData() {
        userGameData = new UserGameData();
        userGameData.Init();
        lottery = new Lottery(userGameData);
        ugdHelper.Init(userGameData);
    }

    /// <summary>
    /// The viewport is centred by using half the leftover margin as its offset. Example: a
    /// 1200-wide screen with screenWidth 1000 gives x = 200/2400 ≈ 0.083 and w ≈ 0.833. The
    /// orthographic size is half the game height, using integer division.
    /// </summary>
    public static void CameraSetting(Camera cam) {

        cam.orthographicSize = gameScreenHeight / 2;
        float x = ((float)Screen.width - (float)screenWidth) / (Screen.width * 2);
        float y = ((float)Screen.height - (float)screenHeight) / (Screen.height * 2);
        float w = (float)screenWidth / (float)Screen.width;
        float h = (float)screenHeight / (float)Screen.height;
        Rect r = new Rect(x, y, w, h);

        cam.rect = r;
        
    }
    
    // シーン移動ショートカット
    public void GoToSceneStart(string sceneName) {
        StartCoroutine(GoToScene(sceneName));
    }

    /// <summary>
    /// The activity indicator stays visible while WaitUntil polls every frame until the load
    /// finishes.
    /// </summary>
    IEnumerator GoToScene(string sceneName) {
        Handheld.StartActivityIndicator();
        var op = SceneManager.LoadSceneAsync(sceneName);
        yield return new WaitUntil( () => op.isDone == true );
        Handheld.StopActivityIndicator();
    }

    /// <summary>
    /// 20·log10 turns an amplitude ratio into decibels, so 1.0 gives 0 dB and 0.5 gives about −6.02
    /// dB. Zero, and any result below −80 dB, become −80 dB.
    /// </summary>
    public static float LinearToDecibel(float linear) {
        float dB;

        if (linear != 0)
            dB = 20.0f * Mathf.Log10(linear);
        else
            dB = -80.0f;

        if (dB < -80.0f)
            dB = -80.0f;

        return dB;
    }

    /// <summary>
    /// AudioListener.volume acts as the master on/off switch. systemVolume is set twice, so its
    /// final value comes from seVolume.
    /// </summary>
    private void SoundInit() {
        AudioListener.volume = (userGameData.systemData.soundOn == true ? 1.0f : 0.0f);
        this.systemAudioMixer.SetFloat("systemVolume", LinearToDecibel(1.0f));
        this.gameAudioMixer.SetFloat("gameVolume", LinearToDecibel(1.0f));
        this.gameAudioMixer.SetFloat("MainBGMVolume", LinearToDecibel(userGameData.systemData.bgmVolume));
        this.gameAudioMixer.SetFloat("SubBGMVolume", LinearToDecibel(userGameData.systemData.bgmVolume));
        this.systemAudioMixer.SetFloat("systemVolume", LinearToDecibel(userGameData.systemData.seVolume));
        this.gameAudioMixer.SetFloat("SEVolume", LinearToDecibel(userGameData.systemData.seVolume));
    }

    IEnumerator InitProc() {

        // セーブデータ（ユーザーゲームデータ）を読み込む
        userGameData = new UserGameData();
        userGameData.Load();
        ugdHelper = new UserGameDataHelper(userGameData);
        SoundInit();

        // 各マネージャーを取得
        adManager = this.GetComponent<AdManager>();
        lclMng = this.GetComponent<LocalizeManager>();

        yield return new WaitForEndOfFrame();

        // An empty or unknown stored code falls back to Japanese when the device language is
        // Japanese and to English otherwise, and the chosen name is written back into the save
        // data.
        switch (userGameData.systemData.language) {
            case "JP" :
                LocalizeSettings.GetInstance().CurrentLanguage = Language.JP;
                break;
            case "EN" :
                LocalizeSettings.GetInstance().CurrentLanguage = Language.EN;
                break;
            default :
                var lang = Language.EN;
                if (Application.systemLanguage == SystemLanguage.Japanese) {
                    lang = Language.JP;
                }
                LocalizeSettings.GetInstance().CurrentLanguage = lang;
                userGameData.systemData.language = LocalizeSettings.GetLanguageName(lang);
                break;
        }

        // 指定言語のローカライズ辞書を読み込む
        lclMng.LoadLocalizeDictionary("textData");
        lclMng.LoadLocalizeDictionary("itemName");
        lclMng.LoadLocalizeDictionary("locationName");
        lclMng.LoadLocalizeDictionary("achivement");

        // isReady is set only after all four dictionaries report loaded and the lottery exists;
        // Title waits on this flag before it reads any user data.
        yield return new WaitUntil(() => lclMng.IsLoadedAll() == true);

        this.lottery = new Lottery(userGameData);

        this.isReady = true;
    }
}
