/*
 * Drives the title and developer screens through a Session and checks what they do to the save and
 * the settings. The tests cover the language picked from the machine or from the language panel,
 * the store link, the fade into the stage, edits to the save, and when the save file gets written.
 * A Host.Click result that starts with "refused" shows that input is blocked. Other tests check
 * parts without a scene: the localization file format, the volume curve, and how other screen
 * sizes are scaled and centred.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// Looks up a key in a loaded localization dictionary, found by its name.
    /// </summary>
    static string Dictionary(string name, string key)
    {
        return SystemCommon.GetInstance().lclMng.GetLocalizeDictionary(name).GetText(key);
    }

    [Fact]
    public void StartShowsTheTitleInTheMachinesLanguage()
    {
        using (Session s = new Session())
        {
            // Session sets the UI culture to en-US, so the title picks English and writes EN into
            // the save.
            s.Start("title");
            Assert.True(s.Shows("button PlayButton"));
            Assert.True(s.Shows("button LanguageButton"));
            Assert.True(s.Shows("button ReviewButton"));
            // The 540x960 screen set by Session is logged at start.
            Assert.Contains("[SystemCommon] screen size : 540,960", s.Log);
            Assert.Equal("Volume", Dictionary("textData", "Volume"));
            Assert.Equal("EN", Session.Save.systemData.language);
        }
        using (Session s = new Session())
        {
            // Setting ja-JP before Start makes the game pick Japanese.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
            s.Start("title");
            Assert.Equal(Language.JP, LocalizeSettings.GetInstance().CurrentLanguage);
            Assert.Equal("音量", Dictionary("textData", "Volume"));
        }
    }

    [Fact]
    public void ChosenLanguageReloadsTheTextsAndIsKept()
    {
        using (Session s = new Session())
        {
            s.Start("title");
            s.Click("LanguageButton");
            Assert.True(s.Shows("toggle EnglishToggle: on"));
            s.Click("JapaneseToggle");
            // While the Japanese texts reload, clicks are refused.
            Assert.StartsWith("refused", Host.Click("PlayButton"));
            // 0.2 s is enough for the reload to finish.
            Host.Run(0.2f);
            Assert.Equal("音量", Dictionary("textData", "Volume"));
            Assert.Equal("まぐろ", Dictionary("itemName", "maguro"));
            Assert.True(s.Shows("toggle EnglishToggle: off"));

            // Clicking the language already set reloads nothing, so input is never blocked.
            s.Click("JapaneseToggle");
            Assert.True(s.Shows("toggle JapaneseToggle: on"));
            Assert.True(s.Shows("button LanguageBackButton"));
            s.Click("LanguageBackButton");
            Assert.False(s.Shows("toggle JapaneseToggle: on"));

            // The language kept in the save survives a restart on the same folder.
            s.Restart("title");
            Assert.Equal(Language.JP, LocalizeSettings.GetInstance().CurrentLanguage);
            s.Click("LanguageButton");
            Assert.True(s.Shows("toggle JapaneseToggle: on"));
        }
    }

    [Fact]
    public void ReviewOpensTheStorePage()
    {
        using (Session s = new Session())
        {
            s.Start("title");
            s.Click("ReviewButton");
            // The store page opening is checked through the log line for GameDef.STORE_URL.
            Assert.Contains("[Application] OpenURL " + GameDef.STORE_URL, s.Log);
        }
    }

    [Fact]
    public void PlayFadesOutIntoTheStage()
    {
        using (Session s = new Session())
        {
            s.Start("title");
            s.Click("PlayButton");
            // Once Play is pressed, the other buttons refuse clicks.
            Assert.StartsWith("refused", Host.Click("ReviewButton"));
            Host.Run(0.5f);
            Assert.True(s.Shows("button PlayButton [blocked]"));
            // Half a second in, the fade is near its midpoint.
            Assert.InRange(FadeManager.GetInstance().FadeAlpha, 0.3f, 0.7f);
            Host.Run(1f);
            // After 1.5 s in all, the stage's MenuButton is shown and the title is gone.
            Assert.True(s.Shows("button MenuButton"));
            Assert.False(s.Shows("image PlayButton: play"));
        }
    }

    [Fact]
    public void DeveloperScreenEditsTheSave()
    {
        using (Session s = new Session())
        {
            s.Start("devmenu", 1f);
            s.Click("Player Menu");
            // Like Click, Set gives null when the value is taken.
            Assert.Null(Host.Set("Neko ID :", "3"));
            // Full fills the friend list, and ten friends come back after the restart.
            s.Click("Full");
            s.Restart("devmenu", 1f);
            s.Click("Player Menu");
            Assert.True(s.Shows("gui field Neko ID :: 3"));
            Assert.Equal(10, Session.Save.friends.Length);

            // Past RESUME_MIN sets the last pull about 600 s back, and Past 15 hour sets it 15
            // hours back, each counted from now.
            s.Click("Past RESUME_MIN");
            TimeSpan back = DateTime.Now - DateTime.FromBinary(Session.Save.playerData.latestPullDateBin);
            Assert.InRange(back.TotalSeconds, 599, 605);
            s.Click("Past 15 hour");
            back = DateTime.Now - DateTime.FromBinary(Session.Save.playerData.latestPullDateBin);
            Assert.InRange(back.TotalHours, 14.99, 15.01);

            // Clearing returns a fresh save after restart: Neko ID 1 and one friend.
            s.Click("Clear SaveData");
            Assert.Contains("save data cleared.", s.Log);
            s.Restart("devmenu", 1f);
            s.Click("Player Menu");
            Assert.True(s.Shows("gui field Neko ID :: 1"));
            Assert.Single(Session.Save.friends);
            s.Click("Top Menu");
            Assert.True(s.Shows("gui label: DevMenu-Top"));
        }
    }

    [Fact]
    public void PauseAndQuitWriteTheSave()
    {
        using (Session s = new Session())
        {
            string prefs = Path.Combine(s.SaveDir, "PlayerPrefs.json");
            s.Start("title");
            // Starting writes no save file; the first pause does.
            Assert.False(File.Exists(prefs));
            Host.Pause(true);
            Assert.True(File.Exists(prefs));
            Session.Save.playerData.paperLength = 4321;
            // Quit writes the live save, so a fresh load after Reset reads 4321.
            Host.Quit();
            Host.Reset();
            UserGameData loaded = new UserGameData();
            loaded.Load();
            Assert.Equal(4321ul, loaded.playerData.paperLength);
        }
        using (Session s = new Session())
        {
            // One frame in, the save is loaded but the texts, and so the lottery, are not yet.
            s.Start("title", Host.FrameLength);
            // The lottery is still null, yet pausing writes the save without it.
            Assert.Null(SystemCommon.GetInstance().lottery);
            Host.Pause(true);
            Assert.True(File.Exists(Path.Combine(s.SaveDir, "PlayerPrefs.json")));
            Host.Quit();
        }
    }

    [Fact]
    public void DictionaryIsACountThenPairsWithDollarForComma()
    {
        using (Session s = new Session())
        {
            // The test file goes under Resources beside the test binaries, where
            // Load("testdata/dict") finds it.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "testdata");
            Directory.CreateDirectory(dir);
            // The count 2 comes first, then the pairs: a gives x, and b gives y$z with $ read as a
            // comma; c,w lies past the count and is not read.
            File.WriteAllText(Path.Combine(dir, "dict.txt"), "2,a,x,b,y$z,c,w");
            try
            {
                LocalizeDictionary dic = new LocalizeDictionary();
                dic.Load("testdata/dict");
                LocalizeDictionary missing = new LocalizeDictionary();
                missing.Load("testdata/none");
                // Loading spans a frame, so LoadFinish runs after a step.
                Host.Step();
                dic.LoadFinish();
                missing.LoadFinish();
                Assert.Equal("x", dic.GetText("a"));
                Assert.Equal("y,z", dic.GetText("b"));
                Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => dic.GetText("c"));
                // A missing file leaves the dictionary unloaded and logs the failure.
                Assert.False(missing.IsLoaded());
                Assert.Contains("Load failed. testdata/none", s.Log);
            }
            finally { Directory.Delete(dir, true); }
        }
    }

    [Fact]
    public void LinearVolumeFloorsAtMinus80Decibels()
    {
        // The curve is 20·log10(v): 1 gives 0 dB and 0.5 gives −6.02 dB.
        Assert.Equal(0f, SystemCommon.LinearToDecibel(1f));
        Assert.Equal(-6.02f, SystemCommon.LinearToDecibel(0.5f), 2);
        // 0, and 0.00001 (which would be −100 dB), both floor at −80.
        Assert.Equal(-80f, SystemCommon.LinearToDecibel(0f));
        Assert.Equal(-80f, SystemCommon.LinearToDecibel(0.00001f));
    }

    [Fact]
    public void OtherScreensAreScaledAndCentred()
    {
        using (Session s = new Session())
        {
            // 1440x1920 gives scale 2 and a 640x960 game area. Its 1280 px width leaves 160 px,
            // split 80 on each side, and 80/1440 = 160/2880 is the camera's x.
            Screen.width = 1440;
            Screen.height = 1920;
            s.Start("devmenu", 0.1f);
            Assert.Equal(2f, SystemCommon.gameScreenScale);
            Assert.Equal(640, SystemCommon.gameScreenWidth);
            Assert.Equal(960, SystemCommon.gameScreenHeight);
            Camera cam = GameObject.Find("MenuCamera").GetComponent<Camera>();
            // The orthographic size is half of the 960 height.
            Assert.Equal(480f, cam.orthographicSize);
            Assert.Equal(160f / 2880f, cam.rect.x, 4);
            Assert.Equal(0f, cam.rect.y);
        }
        using (Session s = new Session())
        {
            // 1080x2400 gives scale 2 and keeps 540x960. Its 1920 px height leaves 480 px, split
            // 240 above and below, so 240/2400 = 0.1 and 1920/2400 = 0.8.
            Screen.width = 1080;
            Screen.height = 2400;
            s.Start("devmenu", 0.1f);
            Assert.Equal(2f, SystemCommon.gameScreenScale);
            Assert.Equal(540, SystemCommon.gameScreenWidth);
            Assert.Equal(960, SystemCommon.gameScreenHeight);
            Camera cam = GameObject.Find("MenuCamera").GetComponent<Camera>();
            Assert.Equal(0f, cam.rect.x);
            Assert.Equal(0.1f, cam.rect.y, 4);
            Assert.Equal(0.8f, cam.rect.height, 4);
        }
    }
}
