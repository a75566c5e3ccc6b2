/// <summary>
/// Static catalog of the 21 trip destinations. Each TripInfo pairs a destination id with a name
/// key, the number of achievements it needs, an optional companion cat and a background music id.
/// GetTripInfo finds an entry by scanning the array in order, and GetTripImagePath builds an image
/// path from the id's integer value.
/// </summary>
public class Trip {

    /// <summary>
    /// A plain data holder with public, writable fields, so any change made through a returned
    /// reference alters the shared static catalog.
    /// </summary>
    public class TripInfo {

        public GameDef.TripID id;
        public string nameKey;
        public int condAchiveNum;
        public GameDef.CatID friend;

        public GameDef.TripBGMID bgmId;

        public TripInfo(GameDef.TripID _id, string _nameKey, int _condAchiveNum, GameDef.CatID _friend, GameDef.TripBGMID _bgmId) {
            id = _id;
            nameKey = _nameKey;
            condAchiveNum = _condAchiveNum;
            friend = _friend;
            bgmId = _bgmId;
        }
    }

    /// <summary>
    /// Entries are sorted by rising achievement count, from 0 for the first destination to 145 for
    /// the last; the second needs 10, then the spacing is 5 up to 60 and mostly 10 after.
    /// CatID.None means the destination has no companion cat.
    /// </summary>
    public static TripInfo[] tripInfos = new TripInfo[] {
        new TripInfo(GameDef.TripID.Kumamotojyou,       "komamotojyo",          0,      GameDef.CatID.Kuro,         GameDef.TripBGMID.Takenoko),
        new TripInfo(GameDef.TripID.BieiFlowerGarden,   "bieiShikisaiNoOka",    10,     GameDef.CatID.None,         GameDef.TripBGMID.BeforTheWind),
        new TripInfo(GameDef.TripID.EffelTower,         "eiffelTower",          15,     GameDef.CatID.Himarayan,    GameDef.TripBGMID.Hervest),
        new TripInfo(GameDef.TripID.GuelLizard,         "guellParkLizard",      20,     GameDef.CatID.None,         GameDef.TripBGMID.Nanikaga),
        new TripInfo(GameDef.TripID.Shirakawagou,       "shirakawago",          25,     GameDef.CatID.Shiro,        GameDef.TripBGMID.Hoshifuru),
        new TripInfo(GameDef.TripID.Goats,              "memoriesWithGoats",    30,     GameDef.CatID.None,         GameDef.TripBGMID.BeforTheWind),
        new TripInfo(GameDef.TripID.Aoiike,             "bluePond",             35,     GameDef.CatID.Kappa,        GameDef.TripBGMID.Maboroshi),
        new TripInfo(GameDef.TripID.Hanabatake,         "yellowFlowers",        40,     GameDef.CatID.None,         GameDef.TripBGMID.Hoshifuru),
        new TripInfo(GameDef.TripID.Tsuutenkaku,        "tsutenkaku",           45,     GameDef.CatID.Chatora,      GameDef.TripBGMID.BeforTheWind),
        new TripInfo(GameDef.TripID.Singapole,          "singaporeChinatown",   50,     GameDef.CatID.None,         GameDef.TripBGMID.Machikado),
        new TripInfo(GameDef.TripID.Montsaintmichel,    "montSaintMichel",      55,     GameDef.CatID.Sabatora,     GameDef.TripBGMID.Hervest),
        new TripInfo(GameDef.TripID.Toudai,             "toudai",               60,     GameDef.CatID.None,         GameDef.TripBGMID.Hoshifuru),
        new TripInfo(GameDef.TripID.Africa,             "giftOfAfrica",         70,     GameDef.CatID.None,         GameDef.TripBGMID.Kyuujitsu),
        new TripInfo(GameDef.TripID.Nagoyajyou,         "nagoyoJyo",            80,     GameDef.CatID.Robo,         GameDef.TripBGMID.Takenoko),
        new TripInfo(GameDef.TripID.SpainOmoide,        "memoriesOfSpain",      90,     GameDef.CatID.None,         GameDef.TripBGMID.Machikado),
        new TripInfo(GameDef.TripID.Amalfi,             "amalfi",               100,    GameDef.CatID.Shirokuro,    GameDef.TripBGMID.Nanikaga),
        new TripInfo(GameDef.TripID.Unga,               "canal",                110,    GameDef.CatID.None,         GameDef.TripBGMID.Maboroshi),
        new TripInfo(GameDef.TripID.MoskwaDaiseidou,    "moscowVassileyCathedral",     120,    GameDef.CatID.Gray,         GameDef.TripBGMID.Hervest),
        new TripInfo(GameDef.TripID.Amsterdam,          "amsterdam",            130,    GameDef.CatID.None,         GameDef.TripBGMID.Kyuujitsu),
        new TripInfo(GameDef.TripID.Fuusha,             "windmill",             140,    GameDef.CatID.None,         GameDef.TripBGMID.Hoshifuru),
        new TripInfo(GameDef.TripID.Dominica,           "dominicaBeach",        145,    GameDef.CatID.None,         GameDef.TripBGMID.Minatomachi),
    };

    /// <summary>
    /// Returns the first entry whose id matches, or null when the id is not in the table, so
    /// callers must check for null.
    /// </summary>
    public static TripInfo GetTripInfo(GameDef.TripID _id) {
        for (var i = 0; i < Trip.tripInfos.Length; ++i) {
            if (Trip.tripInfos[i].id == _id) {
                return Trip.tripInfos[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the path from the enum's numeric value, so an id with value 3 gives "trip/image3";
    /// renumbering the enum changes which image is loaded.
    /// </summary>
    public static string GetTripImagePath(GameDef.TripID id) {
        return "trip/image" + ((int)id);
    }
}
