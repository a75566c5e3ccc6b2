/*
 * Runs the title screen. Start creates the persistent common object from its prefab if no
 * SystemCommon instance exists, then MainFlow waits for the fade manager and for SystemCommon to
 * be ready, sets up the UI camera and language toggles, fades in and loops once per frame. The
 * button handlers only set bPlay or bLanguageChanging and disable the raycaster. The loop reacts
 * to those flags, either waiting for the reloaded dictionaries or fading out and loading the
 * "stage" scene. Each frame it also tints the play button by the player's lottery mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Title : MonoBehaviour {

	//プレハブ
    public GameObject commonPrefab;
    //UIカメラ
    public Camera uiCamera;
    //UIルートオブジェクト
    public GameObject safeAreaGo;
    //他言語遷移中に平行して操作してしまわないためのタイトルレイキャスター
    public GraphicRaycaster titleRaycaster;
    //プレイボタンイメージ
    public Image playButtonImage;
    //言語設定ルートオブジェクト
    public GameObject languageRootGo;
    //英語トグル
    public Toggle englishToggle;
    //日本語トグル
    public Toggle japaneseToggle;
    //SE
    public AudioSource systemSESource;
    public AudioClip seOk;
    public AudioClip seCancel;
    public AudioClip seToiletRoll;

    //言語設定変更中かどうか
    bool bLanguageChanging;
    //プレイトリガ
    bool bPlay;

    //ロタ種ごとのボタンの色
    static Color32[] modeColors = new Color32[] {
        new Color32(0x7A, 0x54, 0xA9, 0xFF), //ペルシア猫
        new Color32(0x54, 0x58, 0xA9, 0xFF), //ポインター猫
        new Color32(0x54, 0xA9, 0x5E, 0xFF), //緑の猫
        new Color32(0xA9, 0x54, 0x54, 0xFF), //赤の猫
        new Color32(0xA3, 0x54, 0xA9, 0xFF), //マーブル猫
        new Color32(0xA9, 0xA5, 0x54, 0xFF)  //金の猫
    };

    void Start() {

        // SystemCommonがまだ読み込まれてなければ読み込む
        // データ読み込み直前の状態を作りたいのでstart時に
        if (SystemCommon.GetInstance() == null) {
            // DontDestroyOnLoad keeps the common object alive across scenes, so a later title
            // visit finds the instance and creates no second copy.
            GameObject go = Instantiate(commonPrefab);
            DontDestroyOnLoad(go);
        }

        StartCoroutine(MainFlow());

    }

    IEnumerator MainFlow() {

        // The fade manager's instance is polled each frame until it exists, then the screen is set
        // to white and faded out so nothing shows while setup runs.
        yield return new WaitWhile(() => FadeManager.GetInstance() == null);
        FadeManager.GetInstance().White();
        FadeManager.GetInstance().FadeOut(0);

        SystemCommon sys = SystemCommon.GetInstance();

        // Everything below reads user data and localization, which exist only after InitProc sets
        // isReady.
        yield return new WaitUntil(() => sys.isReady == true);

        SystemCommon.CameraSetting(uiCamera);

        LanguageInit();

        safeAreaGo.SetActive(true);

        bPlay = false;

        // フェードインして待つ
        FadeManager.GetInstance().FadeIn(0.25f);
        yield return new WaitWhile(() => FadeManager.GetInstance().FadeAlpha > 0.0f);

        while (true) {

            // 言語設定変更中
            if (bLanguageChanging) {
                // The raycaster stays disabled until every dictionary has reloaded, so neither a
                // second toggle nor Play can be pressed during the reload.
                yield return new WaitUntil(() => SystemCommon.GetInstance().lclMng.IsLoadedAll() == true);

                bLanguageChanging = false;
                titleRaycaster.enabled = true;
            }

            // プレイトリガ
            if (bPlay == true) {
                FadeManager.GetInstance().FadeOut(1);
                // The scene load starts only once the fade alpha reaches 1, and yield break ends
                // the coroutine so the loop stops touching objects in the scene being replaced.
                yield return new WaitWhile(() => FadeManager.GetInstance().FadeAlpha < 1.0f);

				// ステージシーンに遷移
                SystemCommon.GetInstance().GoToSceneStart("stage");
                yield break;
            }

            //背景色更新
            int modeIdx = SystemCommon.GetInstance().userGameData.playerData.lotteryMode - 1;
            playButtonImage.color = modeColors[modeIdx];

            yield return null;
        }
    }

    /// <summary>
    /// タイトル画面のプレイボタンを押したとき
    /// </summary>
    public void OnClickPlay() {
        systemSESource.PlayOneShot(seToiletRoll);
        // Disabling the raycaster blocks any further presses; MainFlow sees bPlay on its next
        // frame and handles the transition.
        titleRaycaster.enabled = false;
        bPlay = true;
    }

    private void LanguageInit() {
        languageRootGo.SetActive(false);
        // Setting isOn may raise the toggles' value-changed handlers, but they return early
        // because the language already matches.
        if (LocalizeSettings.GetInstance().CurrentLanguage == Language.EN) {
            englishToggle.isOn = true;
            japaneseToggle.isOn = false;
        } else {
            englishToggle.isOn = false;
            japaneseToggle.isOn = true;
        }

        bLanguageChanging = false;
    }

    /// <summary>
    /// 言語設定ボタンを押したとき
    /// </summary>
    public void OnClickLanguageOpen() {
        systemSESource.PlayOneShot(seOk);
        languageRootGo.SetActive(true);
    }

    /// <summary>
    /// 言語設定戻りボタンを押したとき
    /// </summary>
    public void OnClickLanguageBack() {
        systemSESource.PlayOneShot(seCancel);
        languageRootGo.SetActive(false);
    }

    /// <summary>
    /// 言語設定英語選択時
    /// </summary>
    public void OnValueChangedEnglish() {
        bool isOn = englishToggle.isOn;
        // The handler ignores the event when its toggle turns off or English is already current,
        // so dictionaries reload only on a real change. All four are unloaded before any is loaded
        // again, so every table comes back in the new language.
        if (isOn == false || LocalizeSettings.GetInstance().CurrentLanguage == Language.EN) {
            return;
        }

        LocalizeSettings.GetInstance().CurrentLanguage = Language.EN;
        // The save field changes at once but is written to disk only on pause or quit.
        SystemCommon.GetInstance().userGameData.systemData.language = LocalizeSettings.GetLanguageName(Language.EN);

        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("textData");
        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("itemName");
        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("locationName");
        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("achivement");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("textData");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("itemName");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("locationName");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("achivement");

        titleRaycaster.enabled = false;
        bLanguageChanging = true;
    }
    
    /// <summary>
    /// 言語設定日本語選択時
    /// </summary>
    public void OnValueChangedJapanese() {
        bool isOn = japaneseToggle.isOn;
        // Same early-return rule as the English handler, with Japanese as the target.
        if (isOn == false || LocalizeSettings.GetInstance().CurrentLanguage == Language.JP) {
            return;
        }

        LocalizeSettings.GetInstance().CurrentLanguage = Language.JP;
        SystemCommon.GetInstance().userGameData.systemData.language = LocalizeSettings.GetLanguageName(Language.JP);

        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("textData");
        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("itemName");
        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("locationName");
        SystemCommon.GetInstance().lclMng.UnloadLocalizeDictionary("achivement");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("textData");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("itemName");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("locationName");
        SystemCommon.GetInstance().lclMng.LoadLocalizeDictionary("achivement");

        titleRaycaster.enabled = false;
        bLanguageChanging = true;
    }

    /// <summary>
    /// アプリケーションのURLを取得
    /// </summary>
    string GetStoreUrl() {
        return GameDef.STORE_URL;
    }

    /// <summary>
    /// レビューインストールボタンを押したとき
    /// </summary>
    public void OnClickReview() {
        systemSESource.PlayOneShot(seOk);
        var url = GetStoreUrl();
        // An empty URL is skipped, so no empty address is opened.
        if (url != string.Empty) {
            Application.OpenURL(url);
        }
    }
}
