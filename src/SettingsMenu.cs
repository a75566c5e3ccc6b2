/*
 * Settings panel opened over the stage. Open pauses the stage if it was not already paused, fades
 * out playing music, loads saved sound and tutorial settings into the controls and fills localized
 * labels. Slider and toggle callbacks write straight to the audio mixers and the saved settings.
 * Back and Help restore the remembered music and pause state before closing the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour {
    public StageMain stageMain;
    public GameObject soundRootGo;
    public GameObject creditsRootGo;
    
    public Text soundTitleText;
    public Text creditsTitleText;
    public Text soundButtonText;
    public Text creditsButtonText;
    public Text helpButtonText;
    public Text tutorialToggleText;

    public Image muteImage;
    public Sprite muteOnSpr;
    public Sprite muteOffSpr;

    public Text bgmVolumeText;
    public Slider bgmSlider;

    public Text seVolumeText;
    public Slider seSlider;

    public AudioClip testClip;

    public Toggle tutorialToggle;

    private AudioClip prevMainBGM;
    private bool bPrevMainBGMFadeIn;
    private bool bPrevSubBGMFadeIn;
    private bool bPrevPaused;

    public void Open()
    {
        // Pause and music state are saved first so that OnClickBack and OnClickHelp can restore
        // exactly what was running.
        bPrevPaused = stageMain.bPaused;
        if (!bPrevPaused)
        {
            stageMain.SetPause(true);
        }
        prevMainBGM = stageMain.curMainBGM;
        bPrevMainBGMFadeIn = stageMain.bMainBGMFadeIn;
        bPrevSubBGMFadeIn = stageMain.bSubBGMFadeIn;
        // Only music that is fading in or playing is faded out.
        if (stageMain.bMainBGMFadeIn)
        {
            stageMain.SoundMainFadeOut(1.0f);
        }
        if (stageMain.bSubBGMFadeIn)
        {
            stageMain.SoundSubFadeOut(1.0f);
        }
        UserGameData.SystemData systemData = SystemCommon.GetInstance().userGameData.systemData;
        MuteUpdate(systemData.soundOn);
        // Saved volumes are fractions from 0 to 1, mapped onto the slider range; with a 0 to 100
        // slider, a saved 0.3 becomes 30.
        BGMVolumeUpdate(Mathf.Lerp(bgmSlider.minValue, bgmSlider.maxValue, systemData.bgmVolume), true);
        SEVolumeUpdate(Mathf.Lerp(seSlider.minValue, seSlider.maxValue, systemData.seVolume), true);
        LocalizeDictionary ld = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
        soundTitleText.text = ld.GetText("Sound");
        soundButtonText.text = ld.GetText("SoundB");
        creditsButtonText.text = ld.GetText("Credits");
        helpButtonText.text = ld.GetText("Help");
        tutorialToggleText.text = ld.GetText("Tutorial");
        // チュートリアルはオンオフのToggleを使用するため.
        if (SystemCommon.GetInstance().userGameData.playerData.tutorial < 0)
        {
            // A negative tutorial value means off; switching it on stores 0.
            tutorialToggle.isOn = false;
        }
        else
        {
            tutorialToggle.isOn = true;
        }
        soundRootGo.SetActive(true);
        creditsRootGo.SetActive(false);
    }

    // ミュート更新.
    private void MuteUpdate(bool soundOn)
    {
        // Muting sets the global listener volume to 0 and locks both sliders; the choice is
        // written to the saved settings.
        if (soundOn)
        {
            muteImage.sprite = muteOffSpr;
            AudioListener.volume = 1.0f;
            bgmSlider.interactable = true;
            seSlider.interactable = true;
        }
        else
        {
            muteImage.sprite = muteOnSpr;
            AudioListener.volume = 0.0f;
            bgmSlider.interactable = false;
            seSlider.interactable = false;
        }
        SystemCommon.GetInstance().userGameData.systemData.soundOn = soundOn;
    }

    // BGMボリューム更新.
    private void BGMVolumeUpdate(float volume, bool bInit = false)
    {
        LocalizeDictionary ld = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
        int vl = (int)(volume);
        bgmVolumeText.text = "BGM " + ld.GetText("Volume") + ": " + vl.ToString();

        // The slider value is divided by the slider span and clamped, so 30 on a 0 to 100 slider
        // gives 0.3, which is converted to decibels for both music groups and saved.
        float bgmValue = volume / (bgmSlider.maxValue - bgmSlider.minValue);
        bgmValue = Mathf.Clamp01(bgmValue);
        float vol = SystemCommon.LinearToDecibel(bgmValue);
        SystemCommon.GetInstance().gameAudioMixer.SetFloat("MainBGMVolume", vol);
        SystemCommon.GetInstance().gameAudioMixer.SetFloat("SubBGMVolume", vol);
        // On open, the slider is moved to match the saved value; user changes already come from
        // the slider.
        if (bInit)
        {
            bgmSlider.value = volume;
        }
        SystemCommon.GetInstance().userGameData.systemData.bgmVolume = bgmValue;
    }

    // SEボリューム更新.
    private void SEVolumeUpdate(float volume, bool bInit = false)
    {
        LocalizeDictionary ld = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
        int vl = (int)(volume);
        seVolumeText.text = "SE " + ld.GetText("Volume") + ": " + vl.ToString();

        float seValue = volume / (seSlider.maxValue - seSlider.minValue);
        seValue = Mathf.Clamp01(seValue);
        float vol = SystemCommon.LinearToDecibel(seValue);
        // The effects volume drives both the game effects group and the system mixer.
        SystemCommon.GetInstance().gameAudioMixer.SetFloat("SEVolume", vol);
        SystemCommon.GetInstance().systemAudioMixer.SetFloat("systemVolume", vol);
        if (bInit)
        {
            seSlider.value = volume;
        }
        SystemCommon.GetInstance().userGameData.systemData.seVolume = seValue;
    }

    public void OnClickBack()
    {
        stageMain.systemSESource.PlayOneShot(stageMain.seCancel);
        // Restores the main music with the clip remembered at open, or fades it out if it was not
        // playing; sub music comes back as the high-tension track.
        if (bPrevMainBGMFadeIn)
        {
            stageMain.SoundMainFadeIn(prevMainBGM, 0.5f);
        }
        else
        {
            stageMain.SoundMainFadeOut(1.0f);
        }
        if (bPrevSubBGMFadeIn)
        {
            stageMain.SoundSubFadeIn(stageMain.hightensionBGM, 0.5f);
        }
        // The stage is unpaused only if Open was the one that paused it.
        if (!bPrevPaused)
        {
            stageMain.SetPause(false);
        }
        this.gameObject.SetActive(false);
    }

    public void OnClickSoundSetting()
    {
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        LocalizeDictionary ld = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
        soundTitleText.text = ld.GetText("Sound");
        soundRootGo.SetActive(true);
        creditsRootGo.SetActive(false);
    }

    public void OnClickCredits()
    {
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        LocalizeDictionary ld = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
        creditsTitleText.text = ld.GetText("Credits");
        soundRootGo.SetActive(false);
        creditsRootGo.SetActive(true);
    }

    public void OnClickHelp()
    {
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        if (bPrevMainBGMFadeIn)
        {
            stageMain.SoundMainFadeIn(prevMainBGM, 0.5f);
        }
        else
        {
            stageMain.SoundMainFadeOut(1.0f);
        }
        if (bPrevSubBGMFadeIn)
        {
            stageMain.SoundSubFadeIn(stageMain.hightensionBGM, 0.5f);
        }
        if (!bPrevPaused)
        {
            stageMain.SetPause(false);
        }
        // Applies the same restore as OnClickBack, then switches the stage to help mode and closes
        // the parent menu.
        stageMain.SetDirectorMode(StageMain.DirectorMode.Help);
        this.gameObject.SetActive(false);
        stageMain.MenuClose();
    }
    
    public void OnValueChangedTutorial()
    {
        stageMain.systemSESource.PlayOneShot(stageMain.seOk);
        if (tutorialToggle.isOn)
        {
            SystemCommon.GetInstance().userGameData.playerData.tutorial = 0;
        }
        else
        {
            SystemCommon.GetInstance().userGameData.playerData.tutorial = -1;
        }
    }

    public void OnClickMute()
    {
        UserGameData.SystemData systemData = SystemCommon.GetInstance().userGameData.systemData;
        // The flag is flipped here, and MuteUpdate writes the same value back.
        systemData.soundOn = !systemData.soundOn;
        MuteUpdate(systemData.soundOn);
    }

    public void OnValueChangeBGMVolume()
    {
        BGMVolumeUpdate(bgmSlider.value, false);
    }

    public void OnValueChangeSEVolume()
    {
        SEVolumeUpdate(seSlider.value, false);
    }
    public void ObClickBGMTest()
    {
        // The main music is stopped before the test clip plays, and the remembered clip is brought
        // back on exit.
        stageMain.mainBGMSource.Stop();
        stageMain.SoundMainOneShot(testClip);
    }

    public void ObClickSETest()
    {
        stageMain.gameSESource.PlayOneShot(testClip);
    }
}
