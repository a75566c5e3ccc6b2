/*
 * Tests of the in-game menu that drive a Session by clicking named controls with Host.Click,
 * moving sliders with Host.Set, tapping and dragging the screen, and running time with Host.Run.
 * They then check what Host.Show lists, the log, the saved data in Session.Save and the stage's
 * own state. Each test builds its save data through Enter before the stage exists, so what a
 * screen shows follows from that data. Every Session sits in a using block, so it is disposed
 * before the next one in the same test starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Uses whether GameObject.Find can locate the name to tell if a screen or control is open; the
    /// tests read its absence as "closed".
    /// </summary>
    static bool Active(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// The tutorial is set to -1 before the caller's edit runs, so an edit can still change it.
    /// Prepare has to run before EnterStage, because the stage reads the prepared data when it
    /// starts.
    /// </summary>
    static StageMain Enter(Session s, Action<UserGameData> edit = null)
    {
        s.Prepare(u =>
        {
            u.playerData.tutorial = -1;
            edit?.Invoke(u);
        });
        return s.EnterStage();
    }

    /// <summary>
    /// The assertion makes a parameter that was never set fail the test, instead of silently
    /// reading the out value's default of 0.
    /// </summary>
    static float Mixer(AudioMixer mixer, string name)
    {
        Assert.True(mixer.GetFloat(name, out float value));
        return value;
    }

    [Fact]
    public void MenuOpensWithItsBannerAndCloses()
    {
        using (Session s = new Session())
        {
            StageMain stage = Enter(s);
            // The menu shows its "More apps" text and a bottom banner.
            s.Click("MenuButton");
            Assert.Equal("More apps", Session.Text("MoreAppliText"));
            Assert.Contains("SmartBanner banner (Bottom) shown", s.Log);
            // 960 pixels at 320 dpi are 480 dp, whose banner is 50 dp (100 pixels) tall.
            Assert.Equal(104f, GameObject.Find("MenuOrigin").GetComponent<RectTransform>().anchoredPosition.y);
            s.Click("MenuBackButton");
            Assert.False(Active("MenuRoot"));
            // LastIndexOf returns -1 when a line is missing, so this holds only if the latest hide
            // comes after the latest show, which means the banner ends up hidden.
            Assert.True(s.Log.LastIndexOf("(Bottom) hidden") > s.Log.LastIndexOf("(Bottom) shown"));

            s.Click("MenuButton");
            s.Click("CatButton");
            // Opening the cat menu pauses the stage; Home must undo the pause, restore Play mode
            // and close both menus.
            Assert.True(stage.bPaused);
            s.Click("CatMenuButton");
            s.Click("HomeButton");
            Assert.Equal(StageMain.DirectorMode.Play, stage.curDirectorMode);
            Assert.False(stage.bPaused);
            Assert.False(Active("MenuRoot"));
            Assert.False(Active("CatMenu"));
        }
    }

    [Fact]
    public void CatMenuListsTheCatsAndChoosesOne()
    {
        using (Session s = new Session())
        {
            // Two friends, with ids 1 and 3, are stored before the stage starts.
            StageMain stage = Enter(s, u => u.friends = new[] { new UserGameData.FriendData { id = 1 }, new UserGameData.FriendData { id = 3 } });
            s.Click("MenuButton");
            s.Click("CatButton");
            List<string> screen = Host.Show();
            // Ten cat buttons are drawn and eight of them are off, so exactly two can be chosen,
            // and item1 is one of them.
            Assert.Equal(10, screen.Count(l => l.StartsWith("button item")));
            Assert.Equal(8, screen.Count(l => l.StartsWith("button item") && l.EndsWith("[off]")));
            Assert.Contains("button item1", screen);
            Assert.Null(Session.Text("CatPageText"));
            Assert.Equal("Friends: 1", Session.Text("FriendsNumText"));
            Assert.True(s.Shows("button ChooseFormButton [off]"));
            // item2 is one of the disabled cats, so the host refuses the click.
            Assert.StartsWith("refused", Host.Click("item2"));

            s.Click("item1");
            // Selecting a cat first previews it sitting in CatView; only ChooseFormButton commits
            // the choice.
            Assert.Equal(Animator.StringToHash("sitting"), GameObject.Find("CatView").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            s.Click("ChooseFormButton");
            // Choosing saves Kuro as the player's cat and sets skin3 on the main cat's SkinLayer.
            // After that, Mike is a dream friend and Kuro is not.
            Assert.Equal((int)GameDef.CatID.Kuro, Session.Save.playerData.myCatId);
            Assert.True(s.Shows("button ChooseFormButton [off]"));
            Animator cat = stage.mainCatControl.catAnimator;
            Assert.Equal(Animator.StringToHash("skin3"), cat.GetCurrentAnimatorStateInfo(cat.GetLayerIndex("SkinLayer")).shortNameHash);
            Assert.True(stage.dreamControl.HasFriend(GameDef.CatID.Mike));
            Assert.False(stage.dreamControl.HasFriend(GameDef.CatID.Kuro));
        }
    }

    [Fact]
    public void ItemMenuPagesThroughTheItemsAndShowsTheirLevels()
    {
        using (Session s = new Session())
        {
            // One Fukuro, plus 1000 each of Maguro and Iwashi.
            StageMain stage = Enter(s, u => u.items = new[]
            {
                new UserGameData.ItemData { id = (int)GameDef.ItemID.Fukuro, count = 1 },
                new UserGameData.ItemData { id = (int)GameDef.ItemID.Maguro, count = 1000 },
                new UserGameData.ItemData { id = (int)GameDef.ItemID.Iwashi, count = 1000 },
            });
            DObjLevelSelector[] dream = stage.dreamControl.dObjSelectorList;
            // Dream selectors 13 and 16 reach levels 8 and 4, the same levels the item pages show
            // below for item13 and item16.
            Assert.Equal(new[] { 1, 0, 8, 4 }, new[] { dream[0].level, dream[1].level, dream[13].level, dream[16].level });

            s.Click("MenuButton");
            s.Click("ItemButton");
            Assert.Equal("1/2", Session.Text("ItemPageText"));
            Assert.True(s.Shows("button item1 [off]"));
            Assert.Equal("Bag", Session.Text("ItemNameText"));
            // The format is level, then count, then the next threshold: one bag at LV1 of 10.
            Assert.Equal("LV1   1 / 10", Session.Text("ItemNumText"));
            Assert.True(s.Shows("image ItemLevel_fukuroLv1: level1"));
            // On the first page the left button refuses clicks, and on the last page the right
            // button is drawn off.
            Assert.StartsWith("refused", Host.Click("ItemPageLeftButton"));

            s.Click("ItemPageRightButton");
            Assert.Equal("2/2", Session.Text("ItemPageText"));
            Assert.True(s.Shows("button ItemPageRightButton [off]"));
            s.Click("item16");
            Assert.Equal("Sardine", Session.Text("ItemNameText"));
            // 1000 sardines reach LV4, and the next threshold is 3000.
            Assert.Equal("LV4   1000 / 3000", Session.Text("ItemNumText"));
            Assert.True(s.Shows("image ItemLevel_iwashiLv4: level4"));
            Assert.False(s.Shows("image ItemLevel_fukuroLv1: level1"));
            s.Click("item13");
            // At the top level, MAX takes the place of the next threshold.
            Assert.Equal("LV8   1000 / MAX", Session.Text("ItemNumText"));
        }
    }

    [Fact]
    public void LocationMenuShowsVisitedPlacesAndPlaysTheirMusic()
    {
        using (Session s = new Session())
        {
            // Kumamoto Castle has two visits and Shirakawagou none.
            StageMain stage = Enter(s, u => u.locations = new[]
            {
                new UserGameData.LocationData { id = (int)GameDef.TripID.Kumamotojyou, count = 2 },
                new UserGameData.LocationData { id = (int)GameDef.TripID.Shirakawagou, count = 0 },
            });
            // Starting the room track with no fade gives a known track to come back to.
            stage.SoundMainFadeIn(stage.normalBGMs[0], 0f);
            s.Click("MenuButton");
            s.Click("LocationButton");
            Assert.Equal("1/2", Session.Text("LocationPageText"));
            Assert.True(s.Shows("button item4 [off]"));
            Assert.Equal("Kumamoto Castle", Session.Text("LocationNameText"));
            Assert.Equal("visits: 2", Session.Text("VisitNumText"));
            Assert.True(s.Shows("image LocationImage_kumamotojyo"));

            s.Click("item0");
            // After 1.5 seconds, the chosen place's track plays at full volume. Home brings the
            // room track back within one second.
            Host.Run(1.5f);
            Assert.True(s.Shows("audio MainBGM: tripTakenoko volume 1.00"));
            s.Click("LocationHomeButton");
            Host.Run(1f);
            Assert.True(s.Shows("audio MainBGM: bgmRoom1 volume 1.00"));
        }
    }

    [Fact]
    public void SettingsSwitchSoundVolumesTutorialAndPages()
    {
        using (Session s = new Session())
        {
            StageMain stage = Enter(s);
            SystemCommon system = SystemCommon.GetInstance();
            stage.SoundMainFadeIn(stage.normalBGMs[0], 0f);
            s.Click("MenuButton");
            s.Click("SettingsButton");
            // Opening the settings stops the room track within a second.
            Host.Run(1f);
            Assert.DoesNotContain(Host.Show(), l => l.StartsWith("audio MainBGM: bgmRoom1"));
            Assert.Equal("Sound", Session.Text("SoundTitleText"));
            Assert.True(s.Shows("toggle TutorialToggle: off"));

            // While muted the listener volume is 0, and the BGM slider refuses input; unmuting
            // restores 1.
            s.Click("MuteButton");
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(s.Shows("image MuteButton: muteOn"));
            Assert.StartsWith("refused", Host.Set("BgmSlider", "40"));
            s.Click("MuteButton");
            Assert.Equal(1f, AudioListener.volume);

            // The slider runs from 0 to 100 and is saved as a fraction, so 40 becomes 0.4. The
            // same decibel value goes to both the main and sub BGM parameters.
            Assert.Null(Host.Set("BgmSlider", "40"));
            Assert.Equal("BGM Volume: 40", Session.Text("BgmVolumeText"));
            Assert.Equal(SystemCommon.LinearToDecibel(0.4f), Mixer(system.gameAudioMixer, "MainBGMVolume"));
            Assert.Equal(SystemCommon.LinearToDecibel(0.4f), Mixer(system.gameAudioMixer, "SubBGMVolume"));
            // A volume of 0 sets -80 dB on both the game SE and the system mixer.
            Assert.Null(Host.Set("SeSlider", "0"));
            Assert.Equal("SE Volume: 0", Session.Text("SeVolumeText"));
            Assert.Equal(-80f, Mixer(system.gameAudioMixer, "SEVolume"));
            Assert.Equal(-80f, Mixer(system.systemAudioMixer, "systemVolume"));
            Assert.Equal(0.4f, Session.Save.systemData.bgmVolume);
            Assert.Equal(0f, Session.Save.systemData.seVolume);

            s.Click("TutorialToggle");
            // Enter set the tutorial to -1; the toggle stores 0.
            Assert.Equal(0, Session.Save.playerData.tutorial);
            s.Click("CreditsButton");
            Assert.Equal("Credits", Session.Text("CreditsTitleText"));
            // The credits page replaces the sound page, so the sound title is gone.
            Assert.Null(Session.Text("SoundTitleText"));
            s.Click("SoundPageButton");
            s.Click("BgmTestButton");
            s.Click("SeTestButton");
            List<string> screen = Host.Show();
            // Both test buttons play testClip once, on the BGM source and on the SE source.
            Assert.Contains("audio MainBGM: one-shot testClip", screen);
            Assert.Contains("audio GameSE: one-shot testClip", screen);
            s.Click("SettingsBackButton");
            Assert.False(Active("SettingsMenu"));
            Assert.False(stage.bPaused);
            // Leaving the settings unpauses the stage, and the room track returns within half a
            // second.
            Host.Run(0.5f);
            Assert.True(s.Shows("audio MainBGM: bgmRoom1 volume 1.00"));

            s.Click("SettingsButton");
            s.Click("HelpButton");
            Assert.False(Active("MenuRoot"));
            Assert.NotNull(Session.Text("HelpText1"));
            // A tap at (270, 500), near the middle of the 540 by 960 screen, turns help pages 2 to
            // 6. A seventh tap ends help and returns to Play mode.
            for (int page = 2; page <= 6; page++)
            {
                Host.Tap(270, 500);
                Assert.NotNull(Session.Text("HelpText" + page));
            }
            Host.Tap(270, 500);
            Assert.Equal(StageMain.DirectorMode.Play, stage.curDirectorMode);
            Assert.False(Active("Help"));
        }
    }

    [Fact]
    public void AdPresentComesThreeHoursAfterTheLastOnceAHighTensionHasEnded()
    {
        using (Session s = new Session())
        {
            // The last present was one hour ago, and the wait is three hours, so between 119 and
            // 120 minutes remain. The lower bound allows for the time the test itself takes.
            Enter(s, u => { u.playerData.hightensionCount = 1; u.playerData.latestAdPresentDateBin = DateTime.Now.AddHours(-1).ToBinary(); });
            Assert.False(s.Shows("image AdPresentBadge: badge"));
            s.Click("MenuButton");
            Assert.True(s.Shows("button AdPresentButton [off]"));
            Assert.InRange(TimeSpan.Parse(Session.Text("AdPresentText")), TimeSpan.FromMinutes(119), TimeSpan.FromMinutes(120));
        }
        using (Session s = new Session())
        {
            // With the default save data, the button stays off and the countdown reads zero.
            Enter(s);
            s.Click("MenuButton");
            Assert.True(s.Shows("button AdPresentButton [off]"));
            Assert.Equal("00:00:00", Session.Text("AdPresentText"));
        }
        using (Session s = new Session())
        {
            // Four hours have passed, so the badge shows and no countdown is drawn.
            Enter(s, u => { u.playerData.hightensionCount = 1; u.playerData.latestAdPresentDateBin = DateTime.Now.AddHours(-4).ToBinary(); });
            Assert.True(s.Shows("image AdPresentBadge: badge"));
            s.Click("MenuButton");
            Assert.Null(Session.Text("AdPresentText"));
            s.Click("AdPresentButton");
            Assert.Equal("Watch an ad for a present?", Session.Text("AdReceiveText"));
            // The back button closes the dialog without starting an ad.
            s.Click("AdReceiveBackButton");
            Assert.False(Active("AdReceiveRoot"));

            s.Click("AdPresentButton");
            s.Click("AdWatchButton");
            // Watching the ad shows the reward screen within 4 seconds. It clears the badge and
            // stamps the present time as now, within 5 seconds.
            Assert.True(Session.RunUntil(() => s.Shows("image RewardAdTouch: touch"), 4f));
            Assert.Contains("[Maio] video ad shown in zone " + GameDef.MAIO_REWARD_ZONE_ID, s.Log);
            Assert.False(s.Shows("image AdPresentBadge: badge"));
            Assert.InRange((DateTime.Now - DateTime.FromBinary(Session.Save.playerData.latestAdPresentDateBin)).TotalSeconds, 0, 5);
            // A tap dismisses the reward screen within 2 seconds. After that the next lottery draw
            // is a BIG bonus with a Gold present.
            Host.Tap(270, 500);
            Assert.True(Session.RunUntil(() => !Active("RewardAd"), 2f));
            Lottery.LotInfo next = SystemCommon.GetInstance().lottery.Draw(false);
            Assert.Equal(Lottery.BonusID.BIG, next.bonusId);
            Assert.Equal(GameDef.PresentID.Gold, next.presentId);
        }
    }

    [Fact]
    public void DraggingTheUpperAreaPansTheCameraAndTheSliderZooms()
    {
        using (Session s = new Session())
        {
            StageMain stage = Enter(s);
            Vector3 home = stage.mainCamTarget.position;
            // Dragging from (270, 600) to (400, 700) over half a second moves the camera target
            // more than one unit. Within three seconds it settles back to within 0.001 of home.
            Host.Drag(270, 600, 400, 700, 0.5f);
            Assert.True((stage.mainCamTarget.position - home).magnitude > 1f);
            Host.Run(3f);
            Assert.True((stage.mainCamTarget.position - home).magnitude < 0.001f);

            // The view slider at 1 puts the camera 52 units from its target.
            Assert.Null(Host.Set("ViewSlider", "1"));
            Assert.Equal(52f, stage.mainCamera.GetComponent<LookAt>().distance);
        }
    }

    [Fact]
    public void ShareFreezesPlayAndSharesAScreenshotInTheCurrentLanguage()
    {
        using (Session s = new Session())
        {
            Enter(s);
            s.Click("MenuButton");
            s.Click("ShareButton");
            // Sharing stops time and closes the menu. About 1.5 seconds later the log holds the
            // paper length, the store address and the screenshot path, and time runs again.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Active("MenuRoot"));
            Host.Run(1.5f);
            Assert.Contains("Current paper length " + Session.Save.playerData.paperLength + "m", s.Log);
            Assert.Contains(GameDef.STORE_URL + " image " + s.SaveDir + "/captureImage.png", s.Log);
            Assert.True(File.Exists(Path.Combine(s.SaveDir, "captureImage.png")));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(s.Shows("button ShareButton"));
        }
        using (Session s = new Session())
        {
            // With the language set to JP, the share text is logged in Japanese.
            Enter(s, u => u.systemData.language = "JP");
            s.Click("MenuButton");
            s.Click("ShareButton");
            Host.Run(1.5f);
            Assert.Contains("現在の紙の長さ", s.Log);
        }
    }

    [Fact]
    public void MoreAppsOpensTheOfferWall()
    {
        using (Session s = new Session())
        {
            Enter(s);
            s.Click("MenuButton");
            s.Click("MoreAppliButton");
            // The Android bridge stub prints each call as class.method(n args), so this line means
            // the offer wall's show method was called with one argument.
            Assert.Contains("GameFeatAppController.show(1 args)", s.Log);
        }
    }

    [Fact]
    public void ExitGoesBackToTheTitleWherePlayStartsTheStageAgain()
    {
        using (Session s = new Session())
        {
            Enter(s);
            s.Click("MenuButton");
            s.Click("ExitButton");
            // While the exit runs, Home is refused. The title's Play button appears within 2
            // seconds, and Play brings back the stage's menu button within 2.5 seconds.
            Assert.StartsWith("refused", Host.Click("HomeButton"));
            Host.Run(2f);
            Assert.True(s.Shows("button PlayButton"));
            s.Click("PlayButton");
            Host.Run(2.5f);
            Assert.True(s.Shows("button MenuButton"));
        }
    }
}
