/*
 * Holds the game's shared constants, lookup tables and ID enums as static members, with no methods
 * and no per-instance state. Several tables run parallel to the enums. itemNameKey and
 * itemRankTable follow ItemID order from Fukuro to Iwashi, tripNameKey follows TripID order, and
 * AchievementID packs eight levels per item type. GameMenu reads AD_PRESENT_DURATION from here for
 * its ad present countdown.
 */
using UnityEngine;

public class GameDef {
	static public string saveDataKey	= "ugd";

	static public string cryptKy	= "k7Qm2VxR9tLp4WzN8cJf3HsD6yBa1GeU";
	static public string cryptIV	= "Zr5Tn0Pw8KqX3mEv7LcY2hJs9FdA4bWg";

	static public string STORE_URL = "https://play.google.com/store/apps/details?id=com.ExampleStudio.ToiletPaperTrip";
	static public string ADMOB_RECT_UNIT_ID   = "YOUR_ADMOB_RECT_UNIT_ID";
	static public string ADMOB_SMART_UNIT_ID = "YOUR_ADMOB_SMART_UNIT_ID";

	static public bool MAIO_TEST_MODE	= false;
	static public string MAIO_MEDIA_ID		= "YOUR_MAIO_MEDIA_ID";
	static public string MAIO_REWARD_ZONE_ID	= "YOUR_MAIO_REWARD_ZONE_ID";

	
	/// <summary>
	/// Equals the number of CatID members from Mike (1) to Robo (10), with None left out.
	/// </summary>
	public const int CAT_TYPE_NUM		= 10;
	public const ulong PAPER_LENGTH_LIMIT	= 999999999999;
	public const int ITEM_COUNT_MAX			= 99999999;
	/// <summary>
	/// Matches the eight columns in each itemLevelTable row and the eight Lv entries per item in
	/// AchievementID.
	/// </summary>
	public const int ITEM_LEVEL_MAX			= 8;

	/// <summary>
	/// Has 17 entries, one per item in ItemID order, so the index is the ItemID value minus one.
	/// The values run from 1 to 5, the same span as the five rows of itemLevelTable.
	/// </summary>
	static public int[] itemRankTable	=
			{1,3,3,1,1,4,2,1,4,1,1,2,2,5,4,3,2};

	/// <summary>
	/// Has five rows of eight ascending counts, one column per level up to ITEM_LEVEL_MAX. Every
	/// row starts at 1, but the rows end at different values: row one ends at 20000 and row five
	/// ends at 1000.
	/// </summary>
	static public int[,] itemLevelTable	=
			{{ 1, 10,  100,  1000,  5000, 10000, 15000, 20000}, 
			 { 1, 10,  100,  1000,  3000,  6000, 10000, 15000},
			 { 1, 10,  100,  1000,  3000,  5000,  8000, 12000},
			 { 1, 10,  100,   500,  1000,  2000,  3000,  5000},
			 { 1,  5,   10,   100,   200,   500,   700,  1000}};
			

	public const float AUTO_WORKING_K = 0.1f;

	/// <summary>
	/// Follows ItemID order, so itemNameKey[(int)ItemID.Hako - 1] is "hako". Adding an item means
	/// extending this array, itemRankTable and ItemID together.
	/// </summary>
	static public string[] itemNameKey = {
				"fukuro",   "nuigurumi",   "kanzume", "hako",   "himo",   "kotatsu",
				"omocha",   "hane",        "soujiki", "nabe",   "ball",   "nezumi",   "kotori",
				"maguro", "shake", "aji", "iwashi"};

	/// <summary>
	/// The index is the TripID value minus one, so TripID.Fuusha (6) maps to index 5, "windmill".
	/// The trailing index comments record this pairing.
	/// </summary>
	static public string[] tripNameKey = {
			"kumamotojyo",			//0
			"bieiShikisaiNoOka",	//1
			"effelTower",			//2
			"guellParkLizard",		//3
			"shirakawago",			//4
			"windmill",				//5
			"bluePond",				//6
			"yellowFlowers",		//7
			"tsutenkaku",			//8
			"dominicaBeach",		//9
			"singaporeChinatown",	//10
			"montSaintMichel",		//11
			"toudai",				//12
			"giftOfAfrica",			//13
			"nagoyoJyo",			//14
			"memoriesOfSpain",		//15
			"amsterdam",			//16
			"amalfi",				//17
			"canal",				//18
			"memoriesWithGoats",	//19
			"moscowVassileyCathedral"//20
		};

	public const float RESUME_INFO_DURATION_MIN	= 600.0f;

	/// <summary>
	/// GameMenu compares this value against TimeSpan.TotalSeconds, so 10800 means a three-hour wait
	/// between ad presents.
	/// </summary>
	public const double AD_PRESENT_DURATION		= 10800.0;

	public const long PREFERENTIOAL_DURATION	= 3600;

	//=============================
	public	enum PresentID {
		/// <summary>
		/// Set to -1 so that the value 0 stays free for NonBox.
		/// </summary>
		None			= -1,
		NonBox			= 0,
		White			= 1,
		Silver			= 2,
		Gold			= 3,
	};

	//=============================
	public enum CatID {
		None			= 0,
		Mike			= 1,
		Shiro			= 2,
		Kuro			= 3,
		Gray			= 4,
		Chatora			= 5,
		Himarayan		= 6,
		Shirokuro		= 7,
		Sabatora		= 8,
		Kappa			= 9,
		Robo			= 10,
	};
	//=============================
	public enum ItemID {
		None			= 0,
		Fukuro			= 1,
		
		Nuigurumi		= 2,
		Kanzume			= 3,
		Hako			= 4,
		Himo			= 5,
		Kotatsu			= 6,

		Omocha			= 7,
		Hane			= 8,
		Soujiki			= 9,
		Nabe			= 10,
		Ball			= 11,
		Nezumi			= 12,
		Kotori			= 13,
		Maguro			= 14,
		Shake			= 15,
		Aji			= 16,
		Iwashi			= 17,

		/// <summary>
		/// Sits one past Iwashi and is a bound, not an item, so (int)Last - 1 gives the 17 real
		/// items.
		/// </summary>
		Last			= 18,
	};

	//=============================
	public enum TripID {
		None			= 0,
		
		//世界
		Kumamotojyou	= 1,		//熊本城
		BieiFlowerGarden	= 2,		//美瑛
		EffelTower	= 3,		//パリ
		GuelLizard	= 4,		//バルセロナ
		Shirakawagou = 5,		//白川郷
		Fuusha		= 6,		//キンデルダイク
		Aoiike		= 7,		//青い池
		Hanabatake	= 8,		//花畑
		Tsuutenkaku	= 9,		//通天閣
		Dominica = 10,

		Singapole = 11,			//シンガポール
		Montsaintmichel = 12,	//モンサンミッシェル
		Toudai	= 13,
		Africa = 14,			//アフリカ
		Nagoyajyou = 15,		//名古屋城
		SpainOmoide = 16,		//Omoide
		Amsterdam = 17,			//Amsterdam
		Amalfi = 18,			//Amalfi
		Unga = 19,				//Unga
		Goats = 20,				//Goats
		MoskwaDaiseidou = 21	//MoskwaDaiseidou
		,
	};
	//=============================
	public	enum TripBGMID {
		/// <summary>
		/// Nine tracks numbered from 0 to 8. Unlike the other enums, 0 here is a real entry and not
		/// None.
		/// </summary>
		BeforTheWind	= 0,
		Machikado		= 1,
		Nanikaga		= 2,
		Maboroshi		= 3,
		Minatomachi		= 4,
		Kyuujitsu		= 5,
		Hervest			= 6,
		Takenoko		= 7,
		Hoshifuru		= 8,
	};

	//=============================
	public enum AdID {
		None			= 0,
		Banner			= 1,
		Video			= 2,
	};

	//=============================
	public enum AchievementTypeID {
		/// <summary>
		/// Values 1 to 17 equal the matching ItemID values, and PaperLength takes 18, which is the
		/// value of ItemID.Last.
		/// </summary>
		None			= 0,
		Fukuro			= 1,
		Nuigurumi		= 2,
		Kanzume			= 3,
		Hako			= 4,
		Himo			= 5,
		Kotatsu			= 6,
		Omocha			= 7,
		Hane			= 8,
		Soujiki			= 9,
		Nabe			= 10,
		Ball			= 11,
		Nezumi			= 12,
		Kotori			= 13,
		Maguro			= 14,
		Shake			= 15,
		Aji			= 16,
		Iwashi			= 17,


		PaperLength		= 18,
	};

	//=============================
	public enum AchievementID {
		/// <summary>
		/// Item IDs are packed eight per type as (type - 1) * 8 + level. For example, Kanzume (3)
		/// at level 2 gives 2 * 8 + 2 = 18, which is KanzumeLv2.
		/// </summary>
		None			= 0,
		FukuroLv1		= 1,
		FukuroLv2		= 2,
		FukuroLv3		= 3,
		FukuroLv4		= 4,    
		FukuroLv5		= 5,
		FukuroLv6		= 6,
		FukuroLv7		= 7,
		FukuroLv8		= 8,

		NuigurumiLv1	= 9,
		NuigurumiLv2	= 10,
		NuigurumiLv3	= 11,
		NuigurumiLv4	= 12,
		NuigurumiLv5	= 13,
		NuigurumiLv6	= 14,
		NuigurumiLv7	= 15,
		NuigurumiLv8	= 16,

		KanzumeLv1		= 17,
		KanzumeLv2		= 18,
		KanzumeLv3		= 19,
		KanzumeLv4		= 20,
		KanzumeLv5		= 21,
		KanzumeLv6		= 22,
		KanzumeLv7		= 23,
		KanzumeLv8		= 24,
		HakoLv1			= 25,
		HakoLv2			= 26,
		HakoLv3			= 27,
		HakoLv4			= 28,
		HakoLv5			= 29,
		HakoLv6			= 30,
		HakoLv7			= 31,
		HakoLv8			= 32,
		HimoLv1			= 33,
		HimoLv2			= 34,
		HimoLv3			= 35,
		HimoLv4			= 36,
		HimoLv5			= 37,
		HimoLv6			= 38,
		HimoLv7			= 39,
		HimoLv8			= 40,

		KotatsuLv1		= 41,
		KotatsuLv2		= 42,
		KotatsuLv3		= 43,
		KotatsuLv4		= 44,
		KotatsuLv5		= 45,
		KotatsuLv6		= 46,
		KotatsuLv7		= 47,
		KotatsuLv8		= 48,
		OmochaLv1		= 49,
		OmochaLv2		= 50,	
		OmochaLv3		= 51,
		OmochaLv4		= 52,	
		OmochaLv5		= 53,
		OmochaLv6		= 54,
		OmochaLv7		= 55,
		OmochaLv8		= 56,
		HaneLv1			= 57,
		HaneLv2			= 58,	
		HaneLv3			= 59,
		HaneLv4			= 60,
		HaneLv5			= 61,
		HaneLv6			= 62,
		HaneLv7			= 63,
		HaneLv8			= 64,
		SoujikiLv1		= 65,
		SoujikiLv2		= 66,
		SoujikiLv3		= 67,
		SoujikiLv4		= 68,
		SoujikiLv5		= 69,
		SoujikiLv6		= 70,
		SoujikiLv7		= 71,
		SoujikiLv8		= 72,
		NabeLv1			= 73,
		NabeLv2			= 74,
		NabeLv3			= 75,
		NabeLv4			= 76,
		NabeLv5			= 77,
		NabeLv6			= 78,
		NabeLv7			= 79,
		NabeLv8			= 80,
		BallLv1			= 81,
		BallLv2			= 82,
		BallLv3			= 83,
		BallLv4			= 84,
		BallLv5			= 85,
		BallLv6			= 86,
		BallLv7			= 87,
		BallLv8			= 88,

		NezumiLv1		= 89,
		NezumiLv2		= 90,
		NezumiLv3		= 91,
		NezumiLv4		= 92,
		NezumiLv5		= 93,
		NezumiLv6		= 94,
		NezumiLv7		= 95,
		NezumiLv8		= 96,

		KotoriLv1		= 97,
		KotoriLv2		= 98,
		KotoriLv3		= 99,
		KotoriLv4		= 100,
		KotoriLv5		= 101,
		KotoriLv6		= 102,
		KotoriLv7		= 103,
		KotoriLv8		= 104,

		MaguroLv1		= 105,
		MaguroLv2		= 106,
		MaguroLv3		= 107,
		MaguroLv4		= 108,
		MaguroLv5		= 109,
		MaguroLv6		= 110,
		MaguroLv7		= 111,
		MaguroLv8		= 112,

		ShakeLv1		= 113,
		ShakeLv2		= 114,
		ShakeLv3		= 115,
		ShakeLv4		= 116,
		ShakeLv5		= 117,
		ShakeLv6		= 118,
		ShakeLv7		= 119,
		ShakeLv8		= 120,

		AjiLv1		= 121,
		AjiLv2		= 122,
		AjiLv3		= 123,
		AjiLv4		= 124,
		AjiLv5		= 125,
		AjiLv6		= 126,
		AjiLv7		= 127,
		AjiLv8		= 128,

		IwashiLv1		= 129,
		IwashiLv2		= 130,
		IwashiLv3		= 131,
		IwashiLv4		= 132,
		IwashiLv5		= 133,
		IwashiLv6		= 134,
		IwashiLv7		= 135,
		IwashiLv8		= 136,

		/// <summary>
		/// PaperLength follows the 17 item blocks, starting at 17 * 8 + 1 = 137. It has nine levels
		/// instead of eight, ending at 145.
		/// </summary>
		PaperLengthLv1	= 137,
		PaperLengthLv2	= 138,
		PaperLengthLv3	= 139,
		PaperLengthLv4	= 140,
		PaperLengthLv5	= 141,
		PaperLengthLv6	= 142,
		PaperLengthLv7	= 143,
		PaperLengthLv8	= 144,
		PaperLengthLv9	= 145,
	};

//==================================================================================
}
