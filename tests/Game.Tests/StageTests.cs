/*
 * Plays the stage through a Session the way a player does. Most tests write a save with Prepare,
 * enter through the title, and then pull, tap and run frames while reading the shown lines, the
 * log and the live save. Most also seed UnityEngine.Random first so that catches and bonus draws
 * repeat. The bonus saves put today's date on the lottery mode draw so that loading keeps mode 6.
 * Those tests then follow high tension, trips, ads and the welcome-back panel through to their
 * end.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
    /// <summary>
    /// These objects mark the high tension scene; the tests wait for all of them to go when it
    /// ends.
    /// </summary>
    static readonly string[] highTensionEffects = { "EffLaser", "EffFountain", "EffFireworks", "EffCloud" };

    /// <summary>
    /// True only while an active object of that name exists, since GameObject.Find skips inactive
    /// ones.
    /// </summary>
    static bool Active(string name) { return GameObject.Find(name) != null; }
    /// <summary>
    /// The helper kept by the running game, which is not one built from the save.
    /// </summary>
    static UserGameDataHelper Helper { get { return SystemCommon.GetInstance().ugdHelper; } }

    /// <summary>A save in the middle of a bonus whose last item is about to be caught.</summary>
    static void LastBonusItem(UserGameData u)
    {
        // Past the tutorial, with the lottery mode fixed for today so that loading does not redraw
        // it.
        u.playerData.tutorial = -1;
        u.playerData.latestLotteryModeBin = DateTime.Now.ToBinary();
        u.playerData.lotteryMode = 6;
        u.playerData.bHightension = true;
        // One item is left, so the next catch ends high tension.
        u.playerData.hightensionItemCount = 1;
    }

    [Fact]
    public void PullingFeedsPaperRaisesTheCatAndExcitesIt()
    {
        using (Session s = new Session())
        {
            UnityEngine.Random.InitState(1);
            // 49 m at level 1 is one metre short of level 2.
            s.Prepare(u => { u.playerData.tutorial = -1; u.playerData.paperLength = 49; u.playerData.nekoLevel = 1; });
            s.EnterStage();
            // Digit 0 is the ones place: 49 shows 9 there and 4 in digit 1.
            Assert.True(s.Shows("image LengthDigit0: 9"));
            Assert.True(s.Shows("image LengthDigit1: 4"));
            Assert.True(Session.PullUntil(() => Session.Save.playerData.paperLength >= 50, 100));
            // One more frame lets the stage react to the new length.
            Host.Step();
            Assert.Equal(2, Session.Save.playerData.nekoLevel);
            Assert.Contains("Your cat's skill went up!", Session.Text("InfoText"));
            // Pulling leaves paper pieces under MainPaper.
            Assert.True(GameObject.Find("MainPaper").transform.childCount > 0);

            // Setting the live save to 99 puts the 100 m notice one pull away.
            Session.Save.playerData.paperLength = 99;
            Assert.True(Session.PullUntil(() => Session.Save.playerData.paperLength >= 100, 100));
            Assert.Contains("Paper length reached 100m!", Session.Text("InfoText"));

            // Enough pulling excites the cat: the room BGM starts and the dream scene shows.
            Assert.True(Session.PullUntil(() => Host.Show().Any(l => l.StartsWith("audio MainBGM: bgmRoom")), 100));
            Assert.True(Active("DreamRoot"));

            ulong before = Session.Save.playerData.paperLength;
            // The length still grows during 15 s with no pulls.
            Host.Run(15f);
            Assert.True(Session.Save.playerData.paperLength > before);
        }
    }

    [Fact]
    public void TutorialPagesComeUpInTurnAndCloseOnATap()
    {
        using (Session s = new Session())
        {
            UnityEngine.Random.InitState(2);
            // There is no Prepare here, so a fresh save starts the tutorial at page 1.
            s.EnterStage();
            Assert.NotNull(Session.Text("HelpText1"));
            Assert.False(s.Shows("image HelpTouch: touch"));
            // A tap before the touch marker shows is ignored, and page 1 stays.
            Host.Tap(270, 500);
            Assert.NotNull(Session.Text("HelpText1"));
            Assert.True(Session.RunUntil(() => s.Shows("image HelpTouch: touch"), 2f));
            Host.Tap(270, 500);
            // The frame after the tap lets the page change.
            Host.Step();
            Assert.Null(Session.Text("HelpText1"));
            Assert.Equal("Pull a lot and your cat's skill goes up", Session.Text("HelpText2"));
            Host.Run(2f);
            Host.Tap(270, 500);
            // Only pulling brings up the third page, and tutorial then reads 3.
            Assert.True(Session.PullUntil(() => Session.Text("HelpText3") != null, 300));
            Assert.Equal(3, Session.Save.playerData.tutorial);
        }
    }

    [Fact]
    public void CaughtItemsAreCountedAndOpenPlaces()
    {
        using (Session s = new Session())
        {
            UnityEngine.Random.InitState(3);
            s.Prepare(u =>
            {
                u.playerData.tutorial = -1;
                // Nine paper-length achievements, one short of opening BieiFlowerGarden.
                u.achievements = Enumerable.Range((int)GameDef.AchievementID.PaperLengthLv1, 9)
                    .Select(id => new UserGameData.AchievementData { id = id }).ToArray();
            });
            s.EnterStage();
            Assert.False(Helper.locations.ContainsKey((int)GameDef.TripID.BieiFlowerGarden));
            Assert.True(Session.PullUntil(() => Helper.items.Count > 0, 400));
            UserGameData.ItemData item = Helper.items.Values.First();
            // The item's name comes from the itemName dictionary, indexed by id − 1 into
            // itemNameKey.
            string name = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("itemName").GetText(GameDef.itemNameKey[item.id - 1]);
            Assert.Contains(name + " +" + item.count, Session.Text("InfoText"));
            Assert.Contains("Your first " + name + "!", Session.Text("InfoText"));
            // The first catch is a new achievement, the tenth, which opens the place.
            Assert.True(Helper.locations.ContainsKey((int)GameDef.TripID.BieiFlowerGarden));

            // Long enough for small presents to fall too, some as a box and some as the item itself.
            Assert.True(Session.PullUntil(() => Helper.items.Values.Sum(i => i.count) >= 60, 3000));
        }
    }

    [Fact]
    public void CaughtBonusRunsAHighTensionSceneUntilItsItemsAreUsed()
    {
        using (Session s = new Session())
        {
            UnityEngine.Random.InitState(14);
            s.Prepare(u =>
            {
                u.playerData.tutorial = -1;
                // The mode is fixed for today and one REG is stocked for the next game, so the
                // early pulls start the bonus.
                u.playerData.latestLotteryModeBin = DateTime.Now.ToBinary();
                u.playerData.lotteryMode = 6;
                u.stockBonus = new byte[] { (byte)Lottery.BonusID.REG };
                u.playerData.bonusGame = 1;
            });
            s.EnterStage();
            Assert.True(Session.PullUntil(() => Session.Save.playerData.bHightension, 300));
            // Moving the marker that the laser follows to x = 2 pins down where its fish appear.
            GameObject.Find("EffectPoint").transform.position = new Vector3(2f, 0.5f, 0f);
            Host.Run(3.5f);
            // After 3.5 s all four effects are up, with the high tension BGM at full volume.
            Assert.Contains(highTensionEffects, Active);
            Assert.True(s.Shows("audio SubBGM: bgmHighTension volume 1.00"));
            // This draw gives the laser, whose fish appear beside the marker it follows.
            Assert.True(Session.RunUntil(() => GameObject.Find("LaserFish(Clone)") != null, 3f));
            // The fish appear between 0.08 and 0.75 to the right of the marker.
            Assert.InRange(GameObject.Find("LaserFish(Clone)").transform.position.x, 2.08f, 2.75f);

            Assert.True(Session.PullUntil(() => !Session.Save.playerData.bHightension, 300));
            Assert.Equal(1, Session.Save.playerData.hightensionCount);
            // An event ad may come up after the bonus; tapping it away lets the scene close.
            if (Session.RunUntil(() => s.Shows("image EventAdTouch: touch"), 4f))
                Host.Tap(270, 500);
            // The scene counts as ended only when every effect and the sub BGM are gone.
            Assert.True(Session.RunUntil(() => !highTensionEffects.Any(Active) && !Host.Show().Any(l => l.StartsWith("audio SubBGM")), 5f));
        }
    }

    [Fact]
    public void BigBonusEndsWithATripWhereACatJoins()
    {
        using (Session s = new Session())
        {
            UnityEngine.Random.InitState(5);
            s.Prepare(u =>
            {
                // The last bonus item leads into a trip to Kumamotojyou, with Kuro set to become a
                // friend.
                LastBonusItem(u);
                u.playerData.tripId = (int)GameDef.TripID.Kumamotojyou;
                u.playerData.tripCatId = (int)GameDef.CatID.Kuro;
                u.playerData.bBecomeFriend = true;
            });
            StageMain stage = s.EnterStage();
            Assert.True(Session.PullUntil(() => !Session.Save.playerData.bHightension, 200));
            // The trip plays its own BGM before its touch marker shows.
            Assert.True(Session.RunUntil(() => s.Shows("audio TripBGM: tripTakenoko volume 1.00"), 10f));
            Assert.True(Session.RunUntil(() => s.Shows("image TripTouch: touch"), 30f));
            // tripId still holds the trip until the tap.
            Assert.Equal(1, Session.Save.playerData.tripId);
            Host.Tap(270, 500);
            // The tap ends the trip and clears tripId.
            Assert.True(Session.RunUntil(() => Session.Save.playerData.tripId == 0, 5f));
            Host.Run(1f);
            // Returning adds a visit, adds Kuro to the friends and shows the cat in the dream
            // scene's first friend slot.
            Assert.Equal(1, Helper.locations[(int)GameDef.TripID.Kumamotojyou].count);
            Assert.True(Helper.friends.ContainsKey((int)GameDef.CatID.Kuro));
            Assert.True(stage.dreamControl.HasFriend(GameDef.CatID.Kuro));
            Assert.True(stage.dreamControl.friendControls[0].catDispGo.activeSelf);
            Assert.Contains("You visited a new place!", Session.Text("InfoText"));
            Assert.Contains("A new friend joined!", Session.Text("InfoText"));
        }
    }

    [Fact]
    public void EventAdPlaysAVideoAndClosesOnATap()
    {
        using (Session s = new Session())
        {
            UnityEngine.Random.InitState(6);
            // Setting presentAd to Video picks the video ad for the end of the bonus.
            s.Prepare(u => { LastBonusItem(u); u.playerData.presentAd = (int)GameDef.AdID.Video; });
            s.EnterStage();
            Assert.True(Session.PullUntil(() => !Session.Save.playerData.bHightension, 200));
            Assert.True(Session.RunUntil(() => s.Shows("image EventAdTouch: touch"), 5f));
            // The video ad and the centre banner are checked through the log.
            Assert.Contains("[Maio] video ad shown in zone default", s.Log);
            Assert.Contains("MediumRectangle banner (Center) shown", s.Log);
            Host.Tap(270, 500);
            Assert.True(Session.RunUntil(() => !Active("EventAd"), 2f));
            // Closing the ad hides the centre banner: its last hide is logged after its last show.
            Assert.True(s.Log.LastIndexOf("(Center) hidden") > s.Log.LastIndexOf("(Center) shown"));
        }
    }

    /// <summary>The developer screen moves the last pull back, then opens the stage.</summary>
    static void BackAfter(Session s, string pastButton)
    {
        // A fresh save past the tutorial; the dev menu buttons then move the last pull back and go
        // to the stage.
        s.Prepare(u => u.playerData.tutorial = -1);
        s.Start("devmenu", 1f);
        s.Click("Player Menu");
        s.Click(pastButton);
        s.Click("Top Menu");
        s.Click("Go to STAGE");
        Host.Run(2f);
    }

    [Fact]
    public void WelcomeBackGrantsOfflinePaperAndALongAbsenceFindsTheCatAsleep()
    {
        using (Session s = new Session())
        {
            // RESUME_MIN puts the last pull about 600 s back, as DeveloperScreenEditsTheSave
            // checks, and 600 × 0.1 × 0.4 = 24 m.
            BackAfter(s, "Past RESUME_MIN");
            Assert.Equal("Welcome back", Session.Text("ResumeTitleText"));
            Assert.Equal("+24m", Session.Text("ResumeSinglePaperText"));
            s.Click("ResumeBackButton");
            Assert.Null(Session.Text("ResumeTitleText"));
            // Closing the panel brings the main cat back.
            Assert.True(Active("MainCatDisp"));
        }
        using (Session s = new Session())
        {
            // After 15 hours the main cat is hidden and the event cat plays one of two sleep
            // states.
            BackAfter(s, "Past 15 hour");
            Assert.NotNull(Session.Text("ResumeTitleText"));
            Assert.False(Active("MainCatDisp"));
            int state = GameObject.Find("EventCat").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash;
            Assert.Contains(state, new[] { Animator.StringToHash("eventSleep1"), Animator.StringToHash("eventSleep2") });
            // The cat stays asleep by itself; a tap at (270, 200) wakes it.
            Host.Run(5f);
            Assert.False(Active("MainCatDisp"));
            Host.Tap(270, 200);
            Assert.True(Active("MainCatDisp"));
        }
    }

    [Fact]
    public void PauseKeepsTheStageTimersAndSaves()
    {
        using (Session s = new Session())
        {
            // 99 m at level 2, so the first pulls reach 100 m.
            s.Prepare(u => { u.playerData.tutorial = -1; u.playerData.paperLength = 99; u.playerData.nekoLevel = 2; });
            string prefs = Path.Combine(s.SaveDir, "PlayerPrefs.json");
            // The file as Prepare wrote it, kept to show that Pause writes a new one.
            string saved = File.ReadAllText(prefs);
            s.EnterStage();
            Assert.True(Session.PullUntil(() => Session.Save.playerData.paperLength >= 100, 100));
            Assert.Contains("Paper length reached 100m!", Session.Text("InfoText"));
            Host.Pause(true);
            // Pausing writes the save again.
            Assert.NotEqual(saved, File.ReadAllText(prefs));
            // 20 s spent paused do not run down the notice's timer, so the notice is still shown
            // after resuming.
            Host.Run(20f);
            Host.Pause(false);
            Host.Step();
            Assert.Contains("Paper length reached 100m!", Session.Text("InfoText"));
            Host.Run(10f);
            // Another 10 s of play clears the notice.
            Assert.DoesNotContain("Paper length reached", Session.Text("InfoText"));
        }
    }
}
