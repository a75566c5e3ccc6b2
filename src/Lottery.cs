/*
 * Decides, for each game played, whether a BIG or REG bonus is won and stocked, whether a stocked
 * bonus fires, which present and mini-game come with it, and which item drops. Its state is split
 * between UserGameData (mode, counters, timestamps) and a queue of stocked bonus IDs, which
 * WritebackToUserGameData must copy back before a save. A lottery mode from 1 to 6 picks the row
 * of every per-mode table and is redrawn once 240 minutes have passed, checked at construction and
 * by Update. Draw fires the head of the queue once gameCounter reaches bonusGame, and ConsumeBonus
 * removes it and leaves bonusGame at -1 until NextBonus, AddBonus or SetRewardBonus sets a new
 * distance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;	// DllImport

public class Lottery
{
	public enum BonusID
	{
		/// <summary>
		/// The queue stores REG and BIG as the bytes 0 and 1; None marks a result with no bonus.
		/// </summary>
		None = -1,
		REG,
		BIG
	};
	
	/// <summary>
	/// Result of one Draw; each field stays None unless that kind of outcome was drawn.
	/// </summary>
	public struct LotInfo
	{
		public BonusID bonusId;
		public GameDef.PresentID presentId;
		public GameDef.ItemID itemId;
		public GameDef.AdID adId;
	};
	
	/// <summary>
	/// Number of modes and of rows in each per-mode table; it is also the mode forced on first run
	/// and during the early-play period.
	/// </summary>
	private const int LOTTERY_MODE_NUM = 6;
	
	// 抽選モード更新時間間隔(分)
	private const int LOT_MODE_INTERVAL_MINUTES = 240;
	
	/// <summary>
	/// At this queue length AddBonus stops stocking; SetRewardBonus inserts without checking it.
	/// </summary>
	private const int BONUS_STOCK_MAX = 200;
	
	private const int FIRST_BONUS_GAMES = 8;

	private const float SMALL_PRESENT_PROBABILITY = 0.015f;
	
	// ユーザデータ参照
	private UserGameData refUgd;

	// 抽選モード抽選確率テーブル
	private float[] modeProbabilityTable = {0, 0, 0.27f, 0.35f, 0.15f, 0.06f};

	// 確率テーブル
	private float[,] bonusProbabilityTable =
	{
		{0.0033557047f, 0.0016474464f},
		{0.0033557047f, 0.0016474464f},
		{0.003533569f, 0.001953125f},
		{0.0037313432f, 0.0022573364f},
		{0.00390625f, 0.0025641026f},
		{0.004149378f, 0.0027472528f}
	};

	// 残りゲーム数1024区分テーブル
	private int[] stageGames = 
	{
		8, 16, 24, 32, 40, 48, 64, 80, 96, 128, 256, 512, 768, 1024, 1280
	};
	// ストック時期区分テーブル
	private int[,] rt_stocked =
	{
		{11, 28, 34, 30, 16, 12, 20, 13, 8, 13, 20, 14, 11, 13, 13},
		{11, 28, 34, 30, 16, 12, 20, 13, 8, 13, 30, 35, 3, 2, 1},
		{18, 28, 30, 28, 16, 12, 18, 14, 8, 13, 20, 14, 11, 13, 13},
		{16, 21, 32, 45, 18, 12, 14, 10, 8, 9, 30, 35, 3, 2, 1},
		{16, 35, 34, 39, 16, 12, 20, 13, 8, 13, 15, 10, 8, 8, 9},
		{24, 41, 47, 40, 24, 12, 13, 9, 7, 10, 10, 14, 3, 2, 0}
	};

	// 非ストック時期区分テーブル
	private int[,] rt_non_stock =
	{
		{1, 1, 1, 1, 1, 1, 1, 1, 1, 141, 10, 60, 10, 13, 13},
		{1, 1, 1, 1, 1, 1, 1, 1, 1, 154, 10, 60, 10, 13, 0},
		{1, 1, 1, 1, 1, 1, 1, 1, 1, 142, 10, 59, 10, 13, 13},
		{1, 1, 1, 1, 1, 1, 1, 1, 1, 154, 10, 60, 10, 13, 0},
		{1, 1, 1, 1, 1, 1, 1, 1, 1, 192,  9, 30,  8,  6, 2},
		{183, 0, 0, 0, 0, 0, 0, 0, 0, 35, 12,  20,  4,  2, 0}
	};

	// ビッグ確率テーブル
	private float[] bigPresentProbabilityTable = {
		0.25f,	// BOX
		0.45f,	// 金
		0.30f	// 大金
	};
	// レギュラー確率テーブル
	private float[] regPresentProbabilityTable = {
		0.6f,	// BOX
		0.4f,	// 金
		0		// 大金
	};
	
	// 小当たり確率テーブル
	private float[] smallPresentProbabilityTable = {
		0.7f,	// 金
		0.3f,	// 大金
		0
	};
	
	// ビッグミニゲーム確率テーブル
	private float[] bigAdProbabilityTable = {
		0.20f,	// NONE
		0.65f,	// NORMAL
		0.15f	// IMAGE
	};
	// レギュラーミニゲーム確率テーブル
	private float[] regAdProbabilityTable = {
		0.2f,	// NONE
		0.65f,	// NORMAL
		0.15f	// IMAGE
	};

	// アイテム排出確率テーブル(寄与率を1024倍してます）
	private int[] itemWeight = {
		665,	// none	
		31,		// 泡玉 Carbon dioxide
		16,		// ガチャタマ DaikonBall
		16,		// 猫ぶたま CatBubble
		31,		// ハートぶたま HeartBubble
		31,		// スターぶたま StarBubble
		5,		// レインボーレインドロップ RainDrop
		21,		// 隕石(占星術)
		31,		// オレンジぶたま OrangeBubble
		5,		// ミックスぶたま MixBubble
		31,		// 放電（スーパーデンキ）
		31,		// 冬眠(ナイトランタン)
		21,		// ピカリMAX
		21,		// ナス
		1,		// みかん
		5,		// パワーアップドリンク Slip
		16,		// バニラバー Jet
		21,		// アーティストパレット
	};
	
	// 抽選モード最終更新時刻
	private DateTime latestLotteryModeUpdate;
	
	// ストック中のボーナスIDキュー
	private Queue<byte> stockBonuses;
	
	// 前回のボーナス出現内容
	private LotInfo prevBonusInfo;
	
	/// <summary>
	/// Set from the moment a firing bonus gets its result until ConsumeBonus; while it is set, Draw
	/// returns prevBonusInfo instead of drawing the present and mini-game again.
	/// </summary>
	private bool bRepeatBonus;
	/// <summary>
	/// Set by SetRewardBonus so that the next BIG bonus gives a fixed Gold present with no
	/// mini-game; Draw clears it after one use.
	/// </summary>
	private bool bRewardBonus;

	// コンストラクタ
	public Lottery(UserGameData _ugd)
	{
		// Mode, counters and timestamps are read and written through this reference.
		refUgd = _ugd;

		// The queue is rebuilt from the saved array head first, the same order that ToArray
		// produces in WritebackToUserGameData.
		stockBonuses = new Queue<byte>(refUgd.stockBonus);
		
		// A stored timestamp of 0 is taken to mean the lottery has never run for this save, so the
		// code starts in mode 6 and stocks the starting bonuses.
		if(refUgd.playerData.latestLotteryModeBin == 0)
		{
			refUgd.playerData.lotteryMode = LOTTERY_MODE_NUM;

			latestLotteryModeUpdate = DateTime.Now;
			refUgd.playerData.latestLotteryModeBin = latestLotteryModeUpdate.ToBinary();

			// This sets bonusGame to 8, so the NextBonus call below is skipped on first run.
			SetupServiceBonus();
		}
		else
		{
			latestLotteryModeUpdate = DateTime.FromBinary(refUgd.playerData.latestLotteryModeBin);
			DateTime checkTime = DateTime.Now.AddMinutes(-LOT_MODE_INTERVAL_MINUTES);
			// The mode is redrawn when the saved update is at least 240 minutes old, for example
			// saved at 09:00 and loaded at 13:00 or later.
			if(latestLotteryModeUpdate.CompareTo(checkTime) <= 0)
			{
				UpdateLotteryMode();
			}
		}

		// ボーナスゲームまでの距離が現在ハイテンションモードではない場合、かつ、初期値の場合はセットアップ
		if(refUgd.playerData.bHightension == false && refUgd.playerData.bonusGame < 0)
		{
			// A distance is chosen here only when none was saved; NextBonus also resets
			// gameCounter.
			NextBonus();
		}

		bRepeatBonus = false;
		bRewardBonus = false;
	}
	
	// セーブ前にキュー内容をuserGameDataにコピー
	public void WritebackToUserGameData()
	{
		// ToArray lists the head first, so the order survives a save and reload.
		refUgd.stockBonus = stockBonuses.ToArray();
	}

	// 抽選モード抽選
	private void UpdateLotteryMode()
	{
		// Under one hour (PREFERENTIOAL_DURATION seconds) of total play time, the mode stays at 6
		// and the timer restarts without a draw.
		if(refUgd.playerData.totalPlayTime < GameDef.PREFERENTIOAL_DURATION)
		{
			// 初回は必ず甘々モード
			refUgd.playerData.lotteryMode = LOTTERY_MODE_NUM;

			latestLotteryModeUpdate = DateTime.Now;
			refUgd.playerData.latestLotteryModeBin = latestLotteryModeUpdate.ToBinary();
			return;
		}

		// The weights add up to 0.83, and rand is taken from 0 to that sum.
		float probabilitySum = 0.0f;
		for(int i = 0; i < modeProbabilityTable.Length; ++i)
		{
			probabilitySum += modeProbabilityTable[i];
		}
		
		float rand = UnityEngine.Random.Range(0.0f, probabilitySum);
		
		int modeNo = 1;	// 範囲外の値対策
		float threshold = 0.0f;	
		// Cumulative scan: the first two weights are 0, so modeNo always moves past 1 and 2 and
		// the result is 3 to 6. Example: for rand 0.5 the running total reaches 0.27 (not above)
		// and then 0.62 (above), giving mode 4. For rand at or above 0.77 the loop runs out and
		// the mode stays at 6.
		for(int i = 0; i < modeProbabilityTable.Length - 1; ++i)
		{
			threshold += modeProbabilityTable[i];
			
			if(threshold > rand)
			{
				break;
			}
			modeNo++;
		}
		
		refUgd.playerData.lotteryMode = modeNo;
		
		latestLotteryModeUpdate = DateTime.Now;
		refUgd.playerData.latestLotteryModeBin = latestLotteryModeUpdate.ToBinary();
	}
	
	// ビッグ即時ボーナス排出処理
	private void SetupServiceBonus()
	{
		// The head BIG fires once gameCounter reaches FIRST_BONUS_GAMES.
		stockBonuses.Enqueue((byte)BonusID.BIG);
		stockBonuses.Enqueue((byte)BonusID.BIG);
		stockBonuses.Enqueue((byte)BonusID.REG);
		stockBonuses.Enqueue((byte)BonusID.BIG);
		stockBonuses.Enqueue((byte)BonusID.REG);
		
		// 最初のボーナスゲーム数
		refUgd.playerData.bonusGame = FIRST_BONUS_GAMES;
	}

	// ボーナスセット
	private void AddBonus(BonusID id)
	{
		// At 200 stocked bonuses a new win is dropped.
		if(stockBonuses.Count >= BONUS_STOCK_MAX)
		{
			// 200以上はストックされないというのでスルー
			return;
		}
		
		// キューにボーナスを追加
		stockBonuses.Enqueue((byte)id);
		
		// キューが空だったなら次ゲームまでの距離を設定
		if(stockBonuses.Count == 1)
		{
			// 範囲を求める
			int prob = UnityEngine.Random.Range(0, 256);
			
			// モードの非ストック時期区分テーブルをなめて該当値を得る
			int percentageId = 0;
			// Reached only when the queue was empty before this bonus, so a distance must be
			// chosen; prob runs from 0 to 255.
			int threshold = 0;
			// Each rt_non_stock row sums to 256, with one weight per stageGames band. The scan
			// stops at the first band whose running total exceeds prob, and the last column is
			// never added, so any remaining value falls into band 14. Example for mode 1: prob 100
			// passes nine weights of 1 (total 9), then 9+141=150 exceeds it, giving band 9.
			for(int i = 0; i < rt_non_stock.GetLength(1) - 1; ++i )
			{
				threshold += rt_non_stock[refUgd.playerData.lotteryMode - 1, i];
				
				if(threshold > prob)
				{
					break;
				}
				percentageId++;
			}

			int minGames = 0;
			// Band 9 spans stageGames[8]+1 to stageGames[9], that is 97 to 128 games. Band 0 spans
			// 0 to 8 here, whereas in NextBonus it starts at 1.
			int maxGames = stageGames[percentageId];

			// 境界なら
			if(percentageId > 0)
			{
				// 開始値は直近の閾値に合うようにする
				minGames = stageGames[percentageId -1] + 1;
			}

			// Range with int arguments excludes its maximum, hence the +1. bonusGame is compared
			// with gameCounter, which is not reset here, so games played since the last NextBonus
			// count toward it.
			refUgd.playerData.bonusGame = UnityEngine.Random.Range(minGames, maxGames + 1);
		}
	}

	public void NextBonus()
	{
		// Draw fires the head bonus when this counter reaches bonusGame.
		refUgd.playerData.gameCounter = 0;

		// -1 means no bonus is pending; Draw ignores negative distances.
		if(stockBonuses.Count == 0)
		{
			// ボーナスキューが空ならボーナスゲームまでの距離は遥か彼方
			refUgd.playerData.bonusGame = -1;
			return;
		}
		
		// 範囲を求める
		int prob = UnityEngine.Random.Range(0, 256);
		
		// モードのストック期区分テーブルをなめて該当値を得る
		int percentageId = 0;
		int threshold = 0;
		// The same banded scan as in AddBonus, run on rt_stocked, whose rows also sum to 256.
		// Example for mode 1 with prob 50: the totals are 11, then 39, then 73, which exceeds 50
		// and gives band 2, that is 17 to 24 games.
		for( int i = 0; i < rt_stocked.GetLength(1) - 1; ++i )
		{
			threshold += rt_stocked[refUgd.playerData.lotteryMode - 1, i];
			
			if(threshold > prob)
			{
				break;
			}
			percentageId++;
		}
		
		// 対象出現範囲区分値を得る
		int minGames = 1;
		int maxGames = stageGames[percentageId];

		// 境界値なら
		if(percentageId > 0)
		{
			// 開始値は直近の閾値に合うようにする
			minGames = stageGames[percentageId -1] + 1;
		}

		// The result is 1 to 1280, never 0.
		refUgd.playerData.bonusGame = UnityEngine.Random.Range(minGames, maxGames + 1);
	}

	// ボーナスゲームを消化
	public void ConsumeBonus()
	{
		// ボーナスキューからの取り出し
		stockBonuses.Dequeue();
		
		// With bonusGame at -1 nothing fires until a new distance is set. The Dequeue above throws
		// if the queue is empty.
		refUgd.playerData.bonusGame = -1;
		
		// Clearing the flag lets the next bonus draw a fresh present and mini-game.
		bRepeatBonus = false;
	}

	// 当選アイテム抽選
	private GameDef.ItemID DrawItem(bool bExcludeNone)
	{
		// 合計寄与度を計算
		int weightSum = 0;
		// With bExcludeNone, the weight at index 0 is left out of both the sum and the scan, so
		// index 0 can never be returned.
		for(int i = (bExcludeNone == true) ? 1 : 0; i < itemWeight.Length; ++i)
		{
			weightSum += itemWeight[i];
		}

		// The int Range excludes its maximum, so the +1 makes weightSum itself a possible value.
		int rand = UnityEngine.Random.Range(0, weightSum + 1);	//0〜(weightSum)の乱数を作成

		int itemId = (bExcludeNone == true) ? 1 : 0;
		int threshold = 0;	
		// The scan stops one short of the last item, which therefore takes every rand beyond the
		// other running totals. Example without exclusion: rand 0 to 664 stays at index 0 (weight
		// 665), while rand 665 stops at 696, giving index 1.
		for(int i = (bExcludeNone == true) ? 1 : 0; i < itemWeight.Length -1; ++i)
		{
			threshold += itemWeight[i];
			if(threshold > rand)
			{
				break;
			}
			itemId++;
		}

		return (GameDef.ItemID)itemId;
	}
	
	// アイテム出現率取得
	private float GetItemWeight(GameDef.ItemID itemId)
	{
		// 合計寄与度を計算
		int weightSum = 0;
		for(int i = 0; i < itemWeight.Length; ++i)
		{
			weightSum += itemWeight[i];
		}

		// This is a share of the whole table, index 0 included. The weights add up to 999, so a
		// weight of 31 gives about 0.031.
		return (float)itemWeight[(int)itemId] / (float)weightSum;
	}

	// 抽選処理
	public LotInfo Draw(bool bExcludeBonus)
	{
		// ゲーム数をカウントアップ
		refUgd.playerData.gameCounter++;

		// ボーナス抽選
		float probBig = bonusProbabilityTable[refUgd.playerData.lotteryMode-1, 0];
		// Column 0 is BIG and column 1 is REG. probReg is cumulative, so one rand below probBig
		// gives BIG, one from probBig up to probReg gives REG, and anything else gives nothing.
		// lotteryMode must be 1 to 6.
		float probReg = probBig + bonusProbabilityTable[refUgd.playerData.lotteryMode-1, 1];
        
		// A win is only stocked here; whether a stocked bonus fires in this game is decided
		// separately below.
		float rand = UnityEngine.Random.Range(0.0f, 1.0f);

		if(probBig > rand)
		{
			AddBonus(BonusID.BIG);
		}
		else if(probReg > rand)
		{
			AddBonus(BonusID.REG);
		}

		LotInfo res;	//結果
		res.bonusId = BonusID.None;
		res.presentId = GameDef.PresentID.None;
		res.itemId = GameDef.ItemID.None;
		res.adId = GameDef.AdID.None;

		// The head is peeked, not removed, so it fires on every Draw until ConsumeBonus.
		// bExcludeBonus blocks firing but not the stocking above.
		if(bExcludeBonus == false
			&& refUgd.playerData.bonusGame >= 0
			&& refUgd.playerData.bonusGame <= refUgd.playerData.gameCounter)
		{
			//ボーナス抽選
			res.bonusId = (BonusID)stockBonuses.Peek();

			if(res.bonusId == BonusID.BIG)
			{
				// 重複発動ならば過去の抽選結果を使いまわす
				if(bRepeatBonus == false)
				{
					// SetRewardBonus placed a BIG at the head, and this branch turns it into the
					// fixed reward.
					if(bRewardBonus == false)
					{
						//ビッグボーナスプレゼント抽選
						rand = UnityEngine.Random.Range(0.0f, 1.0f);
						
						int presentId = 0;
						int maxPresentId = 0;
						float threshold = 0.0f;
						// Cumulative scan over every present weight except the last. maxPresentId
						// records the last positive-weight index seen, and the check after the
						// loop extends it to the landing index when the last weight is positive.
						// Example: rand 0.6 passes 0.25 and stops at 0.70, giving index 1 and
						// therefore PresentID value 2.
						for(int i = 0; i < bigPresentProbabilityTable.Length -1; ++i)
						{
							if(bigPresentProbabilityTable[i] > 0)
							{
								maxPresentId = presentId;
							}
							threshold += bigPresentProbabilityTable[i];
							
							if(threshold > rand)
							{
								break;
							}
							presentId++;
						}
						if(bigPresentProbabilityTable[bigPresentProbabilityTable.Length - 1] > 0)
						{
							maxPresentId = presentId;
						}
						
						if(presentId > maxPresentId)
						{
							// 最大値を越えていた場合は強制的に変更する
							presentId = maxPresentId;
						}
						res.presentId = (GameDef.PresentID)( presentId + 1);
						
						// ビッグミニゲーム抽選
						int adId = 0;
						// The mini-game scan reuses the rand drawn for the present, so the two
						// choices are linked: rand 0.6 passes 0.20 and stops at 0.85, giving
						// mini-game index 1. This index is cast without the +1 offset.
						int maxAdId = 0;
						threshold = 0.0f;
						for(int i = 0; i < bigAdProbabilityTable.Length - 1; ++i)
						{
							if(bigAdProbabilityTable[i] > 0)
							{
								maxAdId = adId;
							}
							threshold += bigAdProbabilityTable[i];
							
							if(threshold > rand)
							{
								break;
							}
							adId++;
						}
						
						if(bigAdProbabilityTable[bigAdProbabilityTable.Length - 1] > 0)
						{
							maxAdId = adId;
						}
						
						
						if(adId > maxAdId)
						{
							// 最大値を越えていた場合は強制的に変更する
							adId = maxAdId;
						}
						res.adId = (GameDef.AdID)(adId);
					}
					else	// ボーナス空回し
					{
						// 金のBOXのみ可能
						res.presentId = GameDef.PresentID.Gold;

						// ミニゲーム発動無し
						res.adId = GameDef.AdID.None;
						
						// The reward applies to a single bonus.
						bRewardBonus = false;
					}
					
					// コピー
					prevBonusInfo = res;
					
					// ボーナス重複フラグをたてる
					bRepeatBonus = true;
				}
				else
				{
					// 最後の抽選結果を返す
					res = prevBonusInfo;
				}
			}
			else if(res.bonusId == BonusID.REG)
			{
				// 重複発動ならば過去の抽選結果を使いまわす
				if(bRepeatBonus == false)
				{
					//レギュラーＢＯＮＵＳ抽選
					rand = UnityEngine.Random.Range(0.0f, 1.0f);
					
					// The same present and mini-game scans as in the BIG branch, run on the REG
					// tables; REG ignores bRewardBonus.
					int presentId = 0;
					int maxPresentId = 0;
					float threshold = 0.0f;
					for(int i = 0; i < regPresentProbabilityTable.Length -1; ++i)
					{
						if(regPresentProbabilityTable[i] > 0)
						{
							maxPresentId = presentId;
						}
						threshold += regPresentProbabilityTable[i];

						if(threshold > rand)
						{
							break;
						}
						presentId++;
					}
					if(regPresentProbabilityTable[regPresentProbabilityTable.Length - 1] > 0)
					{
						maxPresentId = presentId;
					}
					
					// The last REG weight is 0, so rand 1.0 passes totals of 0.6 and 1.0 without
					// exceeding either and lands on index 2; this clamp pulls it back to 1.
					if(presentId > maxPresentId)
					{
						// 最大値を越えていた場合は強制的に変更する
						presentId = maxPresentId;
					}
					res.presentId = (GameDef.PresentID)( presentId + 1);
					
					// レギュラーミニゲーム抽選
					int adId = 0;
					int maxAdId = 0;
					threshold = 0.0f;
					for(int i = 0; i < regAdProbabilityTable.Length - 1; ++i)
					{
						if(regAdProbabilityTable[i] > 0)
						{
							maxAdId = adId;
						}
						threshold += regAdProbabilityTable[i];
						
						if(threshold > rand)
						{
							break;
						}
						adId++;
					}
					
					if(regAdProbabilityTable[regAdProbabilityTable.Length - 1] > 0)
					{
						maxAdId = adId;
					}
					
					if(adId > maxAdId)
					{
						// 最大値を越えていた場合は強制的に変更する
						adId = maxAdId;
					}
					res.adId = (GameDef.AdID)(adId);
					
					// コピー
					prevBonusInfo = res;

					// ボーナス重複フラグをたてる
					bRepeatBonus = true;
				}
				else
				{
					// 最後の抽選結果を返す
					res = prevBonusInfo;
				}
			}
		}
		else if(UnityEngine.Random.Range(0.0f, 1.0f) < SMALL_PRESENT_PROBABILITY)
		{
			// 低確率でプレゼントが排出される
			
			//小当たり(レアボーナス)抽選
			rand = UnityEngine.Random.Range(0.0f, 1.0f);
			
			// Reached with a 1.5% chance in any game where no bonus fires; the scan and clamp work
			// as for REG.
			int presentId = 0;
			int maxPresentId = 0;
			float threshold = 0.0f;
			for(int i = 0; i < smallPresentProbabilityTable.Length -1; ++i)
			{
				if(smallPresentProbabilityTable[i] > 0)
				{
					maxPresentId = presentId;
				}
				threshold += smallPresentProbabilityTable[i];

				if(threshold > rand)
				{
					break;
				}
				presentId++;
			}
			if(smallPresentProbabilityTable[smallPresentProbabilityTable.Length - 1] > 0)
			{
				maxPresentId = presentId;
			}
			
			if(presentId > maxPresentId)
			{
				// 最大値を越えていた場合は強制的に変更する
				presentId = maxPresentId;
			}
			res.presentId = (GameDef.PresentID)( presentId + 1);

			// Half of these wins are then replaced by NonBox, whatever was drawn.
			if(UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
			{
				res.presentId = GameDef.PresentID.NonBox;
			}
		}

		// ゲーム中でなければアイテム抽選
		// （たまに暴発が起こるのでpresentIdがNONEだったら抽選をさせない）
		res.itemId = DrawItem(res.presentId != GameDef.PresentID.None);
		
		// When a present is given, DrawItem above excludes index 0, so an item always comes with
		// it. The item is drawn again even when a repeated bonus result is returned.
		return res;
	}
	
	// ボーナス空回し抽選設定
	public void SetRewardBonus()
	{
		// BIGｖｓゴールド決め打ち

		// ストックが溢れてるとボーナスが反映されないため、先頭に追加する

		byte[] buf = new byte[stockBonuses.Count + 1];
		// Copying from index 1 keeps the stocked order behind the new BIG, and rebuilding the
		// queue puts the BIG at the head without checking the 200 cap.
		stockBonuses.CopyTo(buf, 1);
		buf[0] = (byte)BonusID.BIG;
		stockBonuses = new Queue<byte>(buf);

		// 次ゲームに引いて終了
		refUgd.playerData.bonusGame = refUgd.playerData.gameCounter + 1;

		// Draw counts up before it checks, so with bonusGame one past gameCounter the next Draw
		// fires this BIG. For example, counter 10 gives bonusGame 11, and the next Draw counts to
		// 11 and fires.
		bRewardBonus = true;
	}
	
	// ボーナス抽選済みかどうか
	public bool IsAppearedBonus()
	{
		// True once the firing bonus has its result, until ConsumeBonus.
		return bRepeatBonus;
	}

	// お持ち帰りアイテム抽選
	public GameDef.ItemID GetLeavingItem(int paperLen, out int num)
	{
		//天使しっぽ用残りアイテム抽選
		GameDef.ItemID id = DrawItem(false);
		// num stays 0 whenever None is returned.
		num = 0;

		if(id == GameDef.ItemID.None)
		{
			return id;
		}

		// The count is the item's share of the weight table times paperLen, truncated. With
		// paperLen 100, a weight of 31 gives 3, while a weight of 1 gives 0 and the item is
		// dropped.
		num = (int)(GetItemWeight(id) * paperLen);
		if(num == 0)
		{
			return GameDef.ItemID.None;
		}
		
		return id;
	}
	
	// 毎フレーム更新
	public void Update()
	{
		// モード抽選チェック
		DateTime checkTime = DateTime.Now.AddMinutes(-LOT_MODE_INTERVAL_MINUTES);
		
		// UpdateLotteryMode resets the timestamp, so the redraw happens once per interval; the
		// check uses local time.
		if(latestLotteryModeUpdate.CompareTo( checkTime ) <= 0)
		{
			// モード抽選
			UpdateLotteryMode();
		}
	}
}
