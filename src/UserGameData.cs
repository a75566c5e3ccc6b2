/*
 * Holds the whole save state as a tree of JsonUtility-serializable classes kept encrypted in
 * PlayerPrefs. Save turns the tree into JSON, encrypts it with CryptAES and flushes it under
 * GameDef.saveDataKey. Load reverses that, or falls back to Init defaults when nothing is stored,
 * then runs Patch to migrate version 1 data. UserGameDataHelper wraps the arrays in id-keyed
 * dictionaries for lookups and edits, awards item and paper-length achievements, and unlocks trip
 * locations as the achievement count reaches each trip's threshold. Writeback must run before Save
 * for entries added through the helper to reach the arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class UserGameData
{
	/// <summary>
	/// Newly created SystemData carries this version, so data built by Init passes through Patch
	/// unchanged.
	/// </summary>
	private const int CUR_VERSION = 2;

	[Serializable]
	public class SystemData
	{
		public int version = CUR_VERSION;
		public bool soundOn = true;
		public float bgmVolume = 1.0f;
		public float seVolume = 1.0f;
		public string language = "";
	}
	public SystemData systemData;

	[Serializable]
	public class PlayerData
	{
		public int	nekoLevel;
		public ulong paperLength;
		public long	latestPullDateBin;
		public int	gameCounter;
		public long	latestLotteryModeBin;
		public int	lotteryMode;
		public long latestResumeDateBin;
		public bool bHightension;
		public int	hightensionItemCount;
		public int myCatId = 1;
		public int bonusGame = -1;
		public int tripId = 0;
		public int tripCatId = 0;
		public bool bBecomeFriend = false;
		public int presentAd = 0;
		public int hightensionCount = 0;
		public int tutorial = 0;
		public long latestAdPresentDateBin;
		public long totalPlayTime = 0;
	}
	public PlayerData playerData;

	[Serializable]
	public class LocationData
	{
		public int id;
		public int count;
	}
	public LocationData[] locations;

	[Serializable]
	public class ItemData
	{
		public int	id;
		public int	count;
	}
	public ItemData[] items;

	[Serializable]
	public class FriendData
	{
		public int id;
	}
	public FriendData[] friends;

	public byte[] stockBonus;

	[Serializable]
	public class AchievementData
	{
		public int id;
		/// <summary>
		/// DateTime.ToBinary value of the local time at which the helper recorded the achievement.
		/// </summary>
		public long	achievedBin;
	}
	public AchievementData[] achievements;

	/// <summary>
	/// Resets to a new-player state: default settings and player data, one starting location with a
	/// visit count of 0 and one starting friend. The item, bonus and achievement arrays are empty
	/// rather than null, so the helper's loops can enumerate them.
	/// </summary>
	public void Init()
	{
		// システムデータ
		systemData = new SystemData();

		// プレイヤーデータ
		playerData = new PlayerData();

		// 訪問地データ
		locations = new LocationData[1];
		locations[0] = new LocationData();
		locations[0].id = (int)GameDef.TripID.Kumamotojyou;
		locations[0].count = 0;

		// アイテムデータ
		items = new ItemData[0];

		// フレンドデータ
		friends = new FriendData[1];
		friends[0] = new FriendData();
		friends[0].id = (int)GameDef.CatID.Mike;

		// ストックボーナスデータ
		stockBonus = new byte[0];

		// アチーブメントデータ
		achievements = new AchievementData[0];
	}

	public void Load()
	{
		string jsonStr;
		string enc = PlayerPrefs.GetString( GameDef.saveDataKey );
		// PlayerPrefs.GetString returns an empty string for a missing key, so a first run gets
		// defaults and skips decryption and Patch.
		if ( enc == string.Empty )
		{
			Init();
			return;
		}
		jsonStr = CryptAES.DefaultDecrypt( enc );
		// Overwrites the fields of this instance in place from the decrypted JSON, after which
		// Patch upgrades the data if it is an older version.
		JsonUtility.FromJsonOverwrite( jsonStr, this );

		// Patch
		Patch();
	}

	public void Save()
	{
		string jsonStr = JsonUtility.ToJson( this );
		string enc = CryptAES.DefaultEncrypt( jsonStr );
		PlayerPrefs.SetString( GameDef.saveDataKey, enc );
		// Flushes PlayerPrefs to storage right away instead of waiting for the application to
		// quit.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Upgrades version 1 data to 2. If high tension was on and a trip is set, the matching
	/// location's visit count drops by one, never below 0; for example, tripId 3 with count 2
	/// becomes 1. Any version other than 1 is left unchanged.
	/// </summary>
	private void Patch()
	{
		// ゲームデータのバージョンパッチ
		if ( systemData.version == 1 )
		{
			// Ver1では，滞在扱いになってしまうので．．

			// ハイテンションの場合は，滞在をへらす
			if ( playerData.bHightension )
			{
				if ( playerData.tripId != 0 )
				{
					for ( int i = 0; i < locations.Length; i++ )
					{
						if ( locations[i].id == playerData.tripId )
						{
							if ( locations[i].count > 0 )
							{
								locations[i].count--;
							}
							break;
						}
					}
				}
			}

			// バージョンUP
			systemData.version = 2;
		}
	}
};

public class UserGameDataHelper
{
	/// <summary>
	/// Each dictionary maps an id to the same entry objects held in the arrays, so edits to
	/// existing entries show up in the arrays too. New entries reach the arrays only through
	/// Writeback.
	/// </summary>
	public Dictionary<int, UserGameData.LocationData>		locations;
	public Dictionary<int, UserGameData.ItemData>			items;
	public Dictionary<int, UserGameData.FriendData>			friends;
	public Dictionary<int, UserGameData.AchievementData>	achievements;

	/// <summary>
	/// Index in Trip.tripInfos of the first trip not yet unlocked; it equals the array length once
	/// every trip is unlocked.
	/// </summary>
	private int nextTripIdx;

	public UserGameDataHelper( UserGameData ugd )
	{
		Init( ugd );
	}

	// アイテム別アチーブメント
	private static GameDef.AchievementID[,] itemAchievements = new GameDef.AchievementID[,]
	{
		{ GameDef.AchievementID.FukuroLv1, GameDef.AchievementID.FukuroLv2, GameDef.AchievementID.FukuroLv3, GameDef.AchievementID.FukuroLv4, GameDef.AchievementID.FukuroLv5, GameDef.AchievementID.FukuroLv6, GameDef.AchievementID.FukuroLv7, GameDef.AchievementID.FukuroLv8 },
		{ GameDef.AchievementID.NuigurumiLv1, GameDef.AchievementID.NuigurumiLv2, GameDef.AchievementID.NuigurumiLv3, GameDef.AchievementID.NuigurumiLv4, GameDef.AchievementID.NuigurumiLv5, GameDef.AchievementID.NuigurumiLv6, GameDef.AchievementID.NuigurumiLv7, GameDef.AchievementID.NuigurumiLv8 },
		{ GameDef.AchievementID.KanzumeLv1, GameDef.AchievementID.KanzumeLv2, GameDef.AchievementID.KanzumeLv3, GameDef.AchievementID.KanzumeLv4, GameDef.AchievementID.KanzumeLv5, GameDef.AchievementID.KanzumeLv6, GameDef.AchievementID.KanzumeLv7, GameDef.AchievementID.KanzumeLv8 },
		{ GameDef.AchievementID.HakoLv1, GameDef.AchievementID.HakoLv2, GameDef.AchievementID.HakoLv3, GameDef.AchievementID.HakoLv4, GameDef.AchievementID.HakoLv5, GameDef.AchievementID.HakoLv6, GameDef.AchievementID.HakoLv7, GameDef.AchievementID.HakoLv8 },
		{ GameDef.AchievementID.HimoLv1, GameDef.AchievementID.HimoLv2, GameDef.AchievementID.HimoLv3, GameDef.AchievementID.HimoLv4, GameDef.AchievementID.HimoLv5, GameDef.AchievementID.HimoLv6, GameDef.AchievementID.HimoLv7, GameDef.AchievementID.HimoLv8 },
		{ GameDef.AchievementID.KotatsuLv1, GameDef.AchievementID.KotatsuLv2, GameDef.AchievementID.KotatsuLv3, GameDef.AchievementID.KotatsuLv4, GameDef.AchievementID.KotatsuLv5, GameDef.AchievementID.KotatsuLv6, GameDef.AchievementID.KotatsuLv7, GameDef.AchievementID.KotatsuLv8 },
		{ GameDef.AchievementID.OmochaLv1, GameDef.AchievementID.OmochaLv2, GameDef.AchievementID.OmochaLv3, GameDef.AchievementID.OmochaLv4, GameDef.AchievementID.OmochaLv5, GameDef.AchievementID.OmochaLv6, GameDef.AchievementID.OmochaLv7, GameDef.AchievementID.OmochaLv8 },
		{ GameDef.AchievementID.HaneLv1, GameDef.AchievementID.HaneLv2, GameDef.AchievementID.HaneLv3, GameDef.AchievementID.HaneLv4, GameDef.AchievementID.HaneLv5, GameDef.AchievementID.HaneLv6, GameDef.AchievementID.HaneLv7, GameDef.AchievementID.HaneLv8 },
		{ GameDef.AchievementID.SoujikiLv1, GameDef.AchievementID.SoujikiLv2, GameDef.AchievementID.SoujikiLv3, GameDef.AchievementID.SoujikiLv4, GameDef.AchievementID.SoujikiLv5, GameDef.AchievementID.SoujikiLv6, GameDef.AchievementID.SoujikiLv7, GameDef.AchievementID.SoujikiLv8 },
		{ GameDef.AchievementID.NabeLv1, GameDef.AchievementID.NabeLv2, GameDef.AchievementID.NabeLv3, GameDef.AchievementID.NabeLv4, GameDef.AchievementID.NabeLv5, GameDef.AchievementID.NabeLv6, GameDef.AchievementID.NabeLv7, GameDef.AchievementID.NabeLv8 },
		{ GameDef.AchievementID.BallLv1, GameDef.AchievementID.BallLv2, GameDef.AchievementID.BallLv3, GameDef.AchievementID.BallLv4, GameDef.AchievementID.BallLv5, GameDef.AchievementID.BallLv6, GameDef.AchievementID.BallLv7, GameDef.AchievementID.BallLv8 },
		{ GameDef.AchievementID.NezumiLv1, GameDef.AchievementID.NezumiLv2, GameDef.AchievementID.NezumiLv3, GameDef.AchievementID.NezumiLv4, GameDef.AchievementID.NezumiLv5, GameDef.AchievementID.NezumiLv6, GameDef.AchievementID.NezumiLv7, GameDef.AchievementID.NezumiLv8 },
		{ GameDef.AchievementID.KotoriLv1, GameDef.AchievementID.KotoriLv2, GameDef.AchievementID.KotoriLv3, GameDef.AchievementID.KotoriLv4, GameDef.AchievementID.KotoriLv5, GameDef.AchievementID.KotoriLv6, GameDef.AchievementID.KotoriLv7, GameDef.AchievementID.KotoriLv8 },
		{ GameDef.AchievementID.MaguroLv1, GameDef.AchievementID.MaguroLv2, GameDef.AchievementID.MaguroLv3, GameDef.AchievementID.MaguroLv4, GameDef.AchievementID.MaguroLv5, GameDef.AchievementID.MaguroLv6, GameDef.AchievementID.MaguroLv7, GameDef.AchievementID.MaguroLv8 },
		{ GameDef.AchievementID.ShakeLv1, GameDef.AchievementID.ShakeLv2, GameDef.AchievementID.ShakeLv3, GameDef.AchievementID.ShakeLv4, GameDef.AchievementID.ShakeLv5, GameDef.AchievementID.ShakeLv6, GameDef.AchievementID.ShakeLv7, GameDef.AchievementID.ShakeLv8 },
		{ GameDef.AchievementID.AjiLv1, GameDef.AchievementID.AjiLv2, GameDef.AchievementID.AjiLv3, GameDef.AchievementID.AjiLv4, GameDef.AchievementID.AjiLv5, GameDef.AchievementID.AjiLv6, GameDef.AchievementID.AjiLv7, GameDef.AchievementID.AjiLv8 },
		{ GameDef.AchievementID.IwashiLv1, GameDef.AchievementID.IwashiLv2, GameDef.AchievementID.IwashiLv3, GameDef.AchievementID.IwashiLv4, GameDef.AchievementID.IwashiLv5, GameDef.AchievementID.IwashiLv6, GameDef.AchievementID.IwashiLv7, GameDef.AchievementID.IwashiLv8 },
	};

	// 紙の長さのアチーブメント
	private static GameDef.AchievementID[] paperLengthAchievements = new GameDef.AchievementID[]
	{
		GameDef.AchievementID.PaperLengthLv1,
		GameDef.AchievementID.PaperLengthLv2,
		GameDef.AchievementID.PaperLengthLv3,
		GameDef.AchievementID.PaperLengthLv4,
		GameDef.AchievementID.PaperLengthLv5,
		GameDef.AchievementID.PaperLengthLv6,
		GameDef.AchievementID.PaperLengthLv7,
		GameDef.AchievementID.PaperLengthLv8,
		GameDef.AchievementID.PaperLengthLv9,
	};

	/// <summary>
	/// Thresholds for the nine paper-length levels, ascending and parallel to
	/// paperLengthAchievements.
	/// </summary>
	private static ulong[] paperLengthTable = new ulong[]
	{
		100, 500, 1000, 10000, 100000, 1000000, 2000000, 5000000, 10000000
	};

	/// <summary>
	/// Dictionary.Add throws if an array holds two entries with the same id.
	/// </summary>
	public void Init( UserGameData ugd )
	{
		locations = new Dictionary<int, UserGameData.LocationData>();
		foreach ( UserGameData.LocationData loc in ugd.locations )
			locations.Add( loc.id, loc );

		items = new Dictionary<int, UserGameData.ItemData>();
		foreach ( UserGameData.ItemData item in ugd.items )
			items.Add( item.id, item );

		friends = new Dictionary<int, UserGameData.FriendData>();
		foreach ( UserGameData.FriendData friend in ugd.friends )
			friends.Add( friend.id, friend );

		achievements = new Dictionary<int, UserGameData.AchievementData>();
		foreach ( UserGameData.AchievementData ach in ugd.achievements )
			achievements.Add( ach.id, ach );

		// アチーブメント数に応じて旅先を開放
		int tripIdx = 0;
		// Unlocks trips strictly in array order and stops at the first trip whose threshold
		// exceeds the achievement count. Example: 5 achievements and thresholds 0, 3 and 6 unlock
		// the first two and leave nextTripIdx at 2. Existing locations keep their counts.
		for ( ; tripIdx < Trip.tripInfos.Length; tripIdx++ )
		{
			if ( achievements.Count < Trip.tripInfos[tripIdx].condAchiveNum )
				break;

			if ( !locations.ContainsKey( (int)Trip.tripInfos[tripIdx].id ) )
			{
				UserGameData.LocationData loc = new UserGameData.LocationData();
				loc.id = (int)Trip.tripInfos[tripIdx].id;
				loc.count = 0;
				locations.Add( loc.id, loc );
			}
		}
		nextTripIdx = tripIdx;
	}

	public void Writeback( UserGameData ugd )
	{
		// Array order follows dictionary enumeration, which Dictionary does not promise to match
		// insertion order.
		UserGameData.LocationData[] locArray = new UserGameData.LocationData[locations.Count];
		UserGameData.ItemData[] itemArray = new UserGameData.ItemData[items.Count];
		UserGameData.FriendData[] friendArray = new UserGameData.FriendData[friends.Count];
		UserGameData.AchievementData[] achArray = new UserGameData.AchievementData[achievements.Count];

		locations.Values.CopyTo( locArray, 0 );
		ugd.locations = locArray;

		items.Values.CopyTo( itemArray, 0 );
		ugd.items = itemArray;

		friends.Values.CopyTo( friendArray, 0 );
		ugd.friends = friendArray;

		achievements.Values.CopyTo( achArray, 0 );
		ugd.achievements = achArray;
	}

	// アイテムの追加
	public UserGameData.ItemData AddItems( GameDef.ItemID itemId, int num )
	{
		// Takes the existing entry, or a new one at zero, adds num and caps the count at
		// GameDef.ITEM_COUNT_MAX. Storing through the indexer inserts new items; the method
		// returns the updated entry.
		UserGameData.ItemData itemData = null;
		if ( items.ContainsKey( (int)itemId ) )
		{
			itemData = items[(int)itemId];
		}
		else
		{
			itemData = new UserGameData.ItemData();
			itemData.id = (int)itemId;
			itemData.count = 0;
		}

		itemData.count += num;
		if ( itemData.count > GameDef.ITEM_COUNT_MAX )
			itemData.count = GameDef.ITEM_COUNT_MAX;

		items[itemData.id] = itemData;
		return itemData;
	}

	// アイテム数によるアチーブメント判定
	public int CheckAchievementItem( GameDef.AchievementTypeID typeId, int num )
	{
		// typeId selects row typeId-1 of itemAchievements and a rank, and the rank selects row
		// rank-1 of itemLevelTable, so both IDs start at 1.
		int rank = GameDef.itemRankTable[(int)typeId - 1];
		int reachedValue = 0;
		int levelCount = 0;
		// Counts consecutive levels whose threshold num reaches and keeps the highest threshold
		// met.
		for ( int lv = 0; lv < GameDef.ITEM_LEVEL_MAX; lv++ )
		{
			if ( num < GameDef.itemLevelTable[rank - 1, lv] )
				break;

			levelCount++;
			reachedValue = GameDef.itemLevelTable[rank - 1, lv];
		}

		if ( levelCount == 0 )
			return 0;

		// Returns the highest reached threshold if any level's achievement is newly added,
		// otherwise 0. Example: thresholds 10 and 50 with num 60 add level 2 and return 50; a
		// repeat call returns 0.
		int result = 0;
		for ( int lv = 0; lv < levelCount; lv++ )
		{
			GameDef.AchievementID achId = itemAchievements[(int)typeId - 1, lv];
			if ( !achievements.ContainsKey( (int)achId ) )
			{
				UserGameData.AchievementData data = new UserGameData.AchievementData();
				data.id = (int)achId;
				data.achievedBin = DateTime.Now.ToBinary();
				achievements.Add( (int)achId, data );
				result = reachedValue;
				// Each new achievement raises the count by one, so the next trip unlock is checked
				// after every single addition.
				CheckTripLocation();
			}
		}
		return result;
	}

	// 紙の長さによるアチーブメント判定
	public ulong CheckAchievementPaperLength( ulong len )
	{
		// Example: len 1500 meets 100, 500 and 1000, giving levelCount 3 and reachedValue 1000;
		// the first three paper-length achievements are then added if missing.
		ulong reachedValue = 0;
		int levelCount = 0;
		for ( int lv = 0; lv < paperLengthTable.Length; lv++ )
		{
			if ( len < paperLengthTable[lv] )
				break;

			levelCount++;
			reachedValue = paperLengthTable[lv];
		}

		if ( levelCount == 0 )
			return 0;

		ulong result = 0;
		for ( int lv = 0; lv < levelCount; lv++ )
		{
			GameDef.AchievementID achId = paperLengthAchievements[lv];
			if ( !achievements.ContainsKey( (int)achId ) )
			{
				UserGameData.AchievementData data = new UserGameData.AchievementData();
				data.id = (int)achId;
				data.achievedBin = DateTime.Now.ToBinary();
				achievements.Add( (int)achId, data );
				result = reachedValue;
				CheckTripLocation();
			}
		}
		return result;
	}

	// 次の旅先の開放判定
	private void CheckTripLocation()
	{
		// Advances at most one trip per call. A later trip whose threshold is already met waits
		// for the next call or for Init's loop.
		if ( nextTripIdx >= Trip.tripInfos.Length )
			return;

		if ( achievements.Count >= Trip.tripInfos[nextTripIdx].condAchiveNum )
		{
			// A location that is already present keeps its visit count; nextTripIdx advances
			// either way.
			if ( !locations.ContainsKey( (int)Trip.tripInfos[nextTripIdx].id ) )
			{
				UserGameData.LocationData loc = new UserGameData.LocationData();
				loc.id = (int)Trip.tripInfos[nextTripIdx].id;
				loc.count = 0;
				locations.Add( loc.id, loc );
			}
			nextTripIdx++;
		}
	}
}
