/*
 * Round-trips a save through Save and Load in a Session's own save folder. The first test edits a
 * fresh save both directly and through a UserGameDataHelper, whose Writeback copies its items and
 * friends into the save before Save. It then checks that each value comes back and that the
 * written file does not hold field names in plain text. The second test writes a version-1 save in
 * the middle of high tension and checks that loading upgrades it to version 2 and takes one visit
 * back from the current trip's place.
 */
using System.IO;
using System.Linq;
using Xunit;

public class SaveDataTests
{
    [Fact]
    public void SavedProgressComesBackEncrypted()
    {
        using (Session s = new Session())
        {
            UserGameData saved = new UserGameData();
            saved.Init();
            saved.playerData.paperLength = 123456789012;
            saved.playerData.myCatId = 4;
            saved.systemData.language = "JP";
            UserGameDataHelper helper = new UserGameDataHelper(saved);
            helper.AddItems(GameDef.ItemID.Maguro, 12);
            helper.friends.Add(4, new UserGameData.FriendData { id = 4 });
            helper.Writeback(saved);
            saved.stockBonus = new byte[] { 1, 0, 1 };
            saved.Save();

            UserGameData loaded = new UserGameData();
            loaded.Load();

            Assert.Equal(123456789012ul, loaded.playerData.paperLength);
            Assert.Equal(4, loaded.playerData.myCatId);
            Assert.Equal("JP", loaded.systemData.language);
            Assert.Equal(12, loaded.items.Single(i => i.id == (int)GameDef.ItemID.Maguro).count);
            // Init starts the friend list with id 1, so adding 4 makes two friends.
            Assert.Equal(new[] { 1, 4 }, loaded.friends.Select(f => f.id).OrderBy(id => id));
            // Init opens only Kumamotojyou, and the helper adds no place.
            Assert.Equal(new[] { (int)GameDef.TripID.Kumamotojyou }, loaded.locations.Select(l => l.id));
            Assert.Equal(new byte[] { 1, 0, 1 }, loaded.stockBonus);
            string file = File.ReadAllText(Path.Combine(s.SaveDir, "PlayerPrefs.json"));
            // The raw file is searched for a field name to show that the JSON is stored encrypted.
            Assert.DoesNotContain("paperLength", file);
            Assert.Equal("{}", CryptAES.DefaultDecrypt(CryptAES.DefaultEncrypt("{}")));
        }
    }

    [Fact]
    public void Version1SaveInHighTensionGivesBackTheTripVisit()
    {
        using (new Session())
        {
            UserGameData old = new UserGameData();
            old.Init();
            old.systemData.version = 1;
            old.playerData.bHightension = true;
            old.playerData.tripId = (int)GameDef.TripID.EffelTower;
            old.locations = new[]
            {
                new UserGameData.LocationData { id = (int)GameDef.TripID.Kumamotojyou, count = 0 },
                new UserGameData.LocationData { id = (int)GameDef.TripID.EffelTower, count = 3 },
            };
            old.Save();

            UserGameData loaded = new UserGameData();
            loaded.Load();
            Assert.Equal(2, loaded.systemData.version);
            // Loading moves the version to 2 and lowers EffelTower, the trip in progress, from 3
            // visits to 2.
            Assert.Equal(new[] { 0, 2 }, loaded.locations.Select(l => l.count));

            // A visit count already at 0 stays there.
            old.playerData.tripId = (int)GameDef.TripID.Kumamotojyou;
            old.Save();
            loaded = new UserGameData();
            loaded.Load();
            Assert.Equal(new[] { 0, 3 }, loaded.locations.Select(l => l.count));
        }
    }
}
