/*
 * Checks the game's rules, mostly without running a scene: the level lookup from paper length, the
 * item and paper-length achievements, the places those achievements open, and the Lottery that
 * decides when a bonus comes. The lottery tests seed UnityEngine.Random so that draws repeat. They
 * build the save first because the Lottery constructor reads, and may change, its mode, bonus game
 * and stock. Only the offline-paper test runs a Session: it writes a save whose last pull and last
 * resume lie hours back, then enters the stage.
 */
using System;
using System.Linq;
using Xunit;

public class StageRuleTests
{
    static UserGameData NewSave()
    {
        UserGameData save = new UserGameData();
        save.Init();
        return save;
    }

    /// <summary>A save past its first run, so the lottery neither redraws its mode nor stocks service bonuses.</summary>
    static UserGameData PlayedSave(byte[] stock, int bonusGame)
    {
        UserGameData save = NewSave();
        save.playerData.latestLotteryModeBin = DateTime.Now.ToBinary();
        save.playerData.lotteryMode = 6;
        save.stockBonus = stock;
        save.playerData.bonusGame = bonusGame;
        return save;
    }

    [Fact]
    public void LevelLookupScansUpFromTheCurrentLevel()
    {
        // Level 2 starts at 50 m: 49 stays at level 1 and 50 moves up one.
        Assert.Equal(1, GameHelper.GetPlLvInfoFast(1, 49).level);
        Assert.Equal(2, GameHelper.GetPlLvInfoFast(1, 50).level);
        // From level 3 the scan climbs while the length meets each next level, so 4000 lands on
        // level 4.
        Assert.Equal(4, GameHelper.GetPlLvInfoFast(3, 4000).level);
        // A current level of 0 with a short length comes back as level 1.
        Assert.Equal(1, GameHelper.GetPlLvInfoFast(0, 10).level);
        // The lookup stops at level 20 however long the paper is, and a current level above 20
        // also comes back as 20.
        Assert.Equal(20, GameHelper.GetPlLvInfoFast(1, 99999999).level);
        Assert.Equal(20, GameHelper.GetPlLvInfoFast(25, 0).level);
        Assert.Equal(0.8f, GameHelper.GetFriendPaperSpeed(3), 4);
    }

    [Fact]
    public void ItemAchievementsFollowTheItemsRankUpToLevel8()
    {
        UserGameDataHelper helper = new UserGameDataHelper(NewSave());
        // The first Fukuro item returns 1; a count of nine reaches nothing new and returns 0; a
        // count of 150 returns 100.
        Assert.Equal(1, helper.CheckAchievementItem(GameDef.AchievementTypeID.Fukuro, 1));
        Assert.Equal(0, helper.CheckAchievementItem(GameDef.AchievementTypeID.Fukuro, 9));
        Assert.Equal(100, helper.CheckAchievementItem(GameDef.AchievementTypeID.Fukuro, 150));
        // A Shake count of 5000 returns 5000 and reaches ShakeLv8.
        Assert.Equal(5000, helper.CheckAchievementItem(GameDef.AchievementTypeID.Shake, 5000));
        Assert.True(helper.achievements.ContainsKey((int)GameDef.AchievementID.ShakeLv8));
        Assert.Equal(11, helper.achievements.Count);
        // Item counts stop at 99999999, however many items are added.
        Assert.Equal(99999999, helper.AddItems(GameDef.ItemID.Aji, 100000000).count);
    }

    [Fact]
    public void PlacesOpenByAchievementCount()
    {
        UserGameData save = NewSave();
        UserGameDataHelper helper = new UserGameDataHelper(save);
        // 99 m earns no paper-length achievement; 10000000 m earns nine, one short of the ten that
        // open the next place.
        Assert.Equal(0ul, helper.CheckAchievementPaperLength(99));
        Assert.Equal(10000000ul, helper.CheckAchievementPaperLength(10000000));
        Assert.Equal(9, helper.achievements.Count);
        Assert.Equal(new[] { (int)GameDef.TripID.Kumamotojyou }, helper.locations.Keys);
        // A tenth achievement, the first Nabe item, opens BieiFlowerGarden.
        Assert.Equal(1, helper.CheckAchievementItem(GameDef.AchievementTypeID.Nabe, 1));
        Assert.True(helper.locations.ContainsKey((int)GameDef.TripID.BieiFlowerGarden));
        Assert.False(helper.locations.ContainsKey((int)GameDef.TripID.EffelTower));

        // A helper made over a save opens every place its achievement count reaches.
        save.achievements = Enumerable.Range(1, 15).Select(id => new UserGameData.AchievementData { id = id }).ToArray();
        // A new helper rebuilds the places from the save's achievement count: 15 opens EffelTower
        // but not GuelLizard.
        helper = new UserGameDataHelper(save);
        Assert.True(helper.locations.ContainsKey((int)GameDef.TripID.BieiFlowerGarden));
        Assert.True(helper.locations.ContainsKey((int)GameDef.TripID.EffelTower));
        Assert.False(helper.locations.ContainsKey((int)GameDef.TripID.GuelLizard));
    }

    [Fact]
    public void FirstRunStocksServiceBonusesAndTheEighthDrawIsBig()
    {
        // A fixed seed makes the service stock and the bonus present repeat from run to run.
        UnityEngine.Random.InitState(11);
        UserGameData save = NewSave();
        Lottery lottery = new Lottery(save);
        // On a fresh save the constructor draws mode 6, sets the bonus for game 8 and stocks five
        // service entries, which Writeback stores as this byte list.
        Assert.Equal(6, save.playerData.lotteryMode);
        Assert.Equal(8, save.playerData.bonusGame);
        lottery.WritebackToUserGameData();
        Assert.Equal(new byte[] { 1, 1, 0, 1, 0 }, save.stockBonus);

        // Seven plain draws and one Draw(true) give nothing. The BIG then comes on the eighth
        // plain draw, so the Draw(true) call does not count toward it.
        for (int i = 1; i < 8; i++)
            Assert.Equal(Lottery.BonusID.None, lottery.Draw(false).bonusId);
        Assert.Equal(Lottery.BonusID.None, lottery.Draw(true).bonusId);
        Lottery.LotInfo big = lottery.Draw(false);
        Assert.Equal(Lottery.BonusID.BIG, big.bonusId);
        Assert.InRange((int)big.presentId, 1, 3);
        // Until the bonus is consumed, drawing again hands back the same present and ad.
        Lottery.LotInfo again = lottery.Draw(false);
        Assert.Equal(big.presentId, again.presentId);
        Assert.Equal(big.adId, again.adId);
        Assert.True(lottery.IsAppearedBonus());

        // ConsumeBonus sets bonusGame to -1 and ends the shown bonus. NextBonus then resets the
        // game counter and picks the next bonus game between 1 and 1280.
        lottery.ConsumeBonus();
        Assert.Equal(-1, save.playerData.bonusGame);
        Assert.False(lottery.IsAppearedBonus());
        lottery.NextBonus();
        Assert.Equal(0, save.playerData.gameCounter);
        Assert.InRange(save.playerData.bonusGame, 1, 1280);
    }

    [Fact]
    public void WithNoStockTheBonusIsOutOfReach()
    {
        UnityEngine.Random.InitState(12);
        // With bonusGame at -1 and an empty stock, the constructor sets nothing up, so none of the
        // 50 draws brings a bonus.
        UserGameData save = PlayedSave(new byte[0], -1);
        Lottery lottery = new Lottery(save);
        Assert.Equal(-1, save.playerData.bonusGame);
        for (int i = 0; i < 50; i++)
            Assert.Equal(Lottery.BonusID.None, lottery.Draw(false).bonusId);
    }

    [Fact]
    public void RewardBonusJumpsAFullQueueAsAGoldBigWithoutAd()
    {
        UnityEngine.Random.InitState(13);
        // 200 stocked REG entries, with the next bonus 500 games away, would otherwise keep any
        // bonus far off.
        UserGameData save = PlayedSave(Enumerable.Repeat((byte)Lottery.BonusID.REG, 200).ToArray(), 500);
        Lottery lottery = new Lottery(save);
        // SetRewardBonus puts a BIG at the head of the queue. The very next draw gives it with a
        // Gold present and no ad, and the written-back stock grows from 200 to 201.
        lottery.SetRewardBonus();
        Lottery.LotInfo reward = lottery.Draw(false);
        Assert.Equal(Lottery.BonusID.BIG, reward.bonusId);
        Assert.Equal(GameDef.PresentID.Gold, reward.presentId);
        Assert.Equal(GameDef.AdID.None, reward.adId);
        lottery.WritebackToUserGameData();
        Assert.Equal(201, save.stockBonus.Length);
        Assert.Equal((byte)Lottery.BonusID.BIG, save.stockBonus[0]);
    }

    /// <summary>
    /// Writes a save past the tutorial whose last pull and last resume lie the given number of
    /// hours back, then enters the stage the way a player does.
    /// </summary>
    static void ComeBack(Session s, int hoursSincePull, int hoursSinceResume)
    {
        s.Prepare(u =>
        {
            u.playerData.tutorial = -1;
            u.playerData.latestPullDateBin = DateTime.Now.AddHours(-hoursSincePull).ToBinary();
            u.playerData.latestResumeDateBin = DateTime.Now.AddHours(-hoursSinceResume).ToBinary();
        });
        s.EnterStage();
    }

    [Fact]
    public void OfflinePaperIsCappedAtFifteenHoursAndNotPaidTwice()
    {
        using (Session s = new Session())
        {
            // The paid time is 19 − 5 = 14 hours; 14 × 3600 = 50400 s, and 50400 × 0.1 × 0.4 =
            // 2016. Either the single or the double paper text may carry it.
            ComeBack(s, 20, 19);
            // The capped window ended 5 hours ago; the 14 hours of it since the last resume are
            // paid at a tenth of a metre a second times level 1's speed 0.4.
            Assert.Equal("+2016m", Session.Text("ResumeSinglePaperText") ?? Session.Text("ResumeDoublePaperText"));
        }
        using (Session s = new Session())
        {
            // The capped window ended 5 hours ago, before the last resume: nothing is left to pay.
            ComeBack(s, 20, 1);
            // No welcome-back panel shows, and the paper stays at what a few frames of play give.
            Assert.Null(Session.Text("ResumeTitleText"));
            Assert.True(Session.Save.playerData.paperLength < 10);
        }
    }
}
