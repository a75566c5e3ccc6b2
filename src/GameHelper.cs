/*
 * Maps a total paper length to a player level and its top speed through a fixed threshold table.
 * It also gives the extra paper speed contributed by friends. Both helpers are static and read
 * only constants.
 */
using UnityEngine;

public class GameHelper {
	public struct PlLvInfo {
		public int		level;
		public ulong	paperLength;
		public float	speedMax;

		public PlLvInfo(int lv, ulong len, float spMax) {
			this.level			= lv;
			this.paperLength	= len;
			this.speedMax		= spMax;
		}
	}

	public const float FRIEND_PAPER_SPEED	= 0.4f;

	/// <summary>
	/// Entries are sorted by ascending paperLength, and entry i holds level i + 1. An entry applies
	/// once the length reaches its threshold: 50 reaches level 2, while 49 stays at level 1.
	/// </summary>
	public static PlLvInfo[] levelTable = { 
				new PlLvInfo(  1,      0ul, 0.4f),
				new PlLvInfo(  2,     50ul, 0.5f),
				new PlLvInfo(  3,    500ul, 0.6f),
				new PlLvInfo(  4,   3000ul, 0.7f),
				new PlLvInfo(  5,  10000ul, 0.8f),
				new PlLvInfo(  6,  50000ul, 0.9f),
				new PlLvInfo(  7, 100000ul, 1.0f),
				new PlLvInfo(  8, 200000ul, 1.1f),
				new PlLvInfo(  9, 500000ul, 1.2f),
				new PlLvInfo( 10, 800000ul, 1.3f),
				new PlLvInfo( 11,1000000ul, 1.4f),
				new PlLvInfo( 12,2000000ul, 1.5f),
				new PlLvInfo( 13,3000000ul, 1.6f),
				new PlLvInfo( 14,4000000ul, 1.7f),
				new PlLvInfo( 15,5000000ul, 1.8f),
				new PlLvInfo( 16,6000000ul, 1.9f),
				new PlLvInfo( 17,7000000ul, 2.0f),
				new PlLvInfo( 18,8000000ul, 2.1f),
				new PlLvInfo( 19,9000000ul, 2.2f),
				new PlLvInfo( 20,10000000ul, 2.3f),
	} ;


	public static PlLvInfo GetPlLvInfoFast(int curLv, ulong paperLength) {
		if(curLv < 1) { curLv = 1;}
		if(curLv >= levelTable.Length) {
			return levelTable[levelTable.Length-1];
		}
		// The scan starts at the current level's entry and returns the entry before the first
		// threshold above the length. For example, curLv 3 with length 3500 passes 500 and 3000,
		// stops at 10000 and returns level 4. At i = 0 the threshold is 0, which an unsigned
		// length can't be below, so i - 1 never drops under 0.
		for(int i = curLv-1; i < levelTable.Length; ++i) {
			if(levelTable[i].paperLength > paperLength){
				return levelTable[i-1];
			}
		}
		return levelTable[levelTable.Length-1];
	}
	public static float GetFriendPaperSpeed(int friendsNum) {
		// A friendsNum of 1 gives 0 and a friendsNum of 3 gives 0.8.
		return FRIEND_PAPER_SPEED * (friendsNum  - 1);
	}
}
