/*
 * Shows the cat in one of two forms: a main cat whose animator plays one skin per cat ID on its
 * skin layer, and an event cat that plays sleep and trip animations. SetCat chooses the skin and
 * the event cat's controller, SetPhase decides which of the two objects is shown, and SetParam
 * feeds the main animator's blend values. Update fades out the event cat after a sleep phase and
 * plays the excite skin after a random pause. Start computes the hashes and hides both objects, so
 * it must run before the other calls.
 */
using UnityEngine;

public class MainCatControl : MonoBehaviour
{
	public enum Phase
	{
		Disable = 0,
		Sleep1,
		Sleep2,
		Trip,
		Normal,
		Excite,
	}

	private const float EVENT_CAT_FADE_DURATION = 1f;

	public Animator catAnimator;
	public GameObject catDispGo;
	
	public Animator eventCatAnimator;
	public GameObject eventCatDispGo;
	public RuntimeAnimatorController[] eventCatAnimControlers;


	// 現在の猫ID（1-10）
	private int catId = -1;
	
	// 現在の表示スキンアニメーション番号
	private int animSkinLayer;

	// スキンアニメーションのステートハッシュテーブル
	private int[] skinStateHashes;
	
	// イベント猫アニメーションステートハッシュ
	private int sleep1Hash;
	private int sleep2Hash;
	private int tripHash;
	
	// 興奮度アニメーション制御パラメータ名ハッシュ
	private int exciteLevelHash;

	// キャット引っ張りアニメーション制御パラメータ名ハッシュ
	private int pullDownHash;




	// 現在の状態
	private Phase curPhase;

	// 興奮アニメ発生タイミング
	private float exciteWaitStartTime;
	private float exciteWaitDuration; // 負数ならインスタンスが新しくポーズ時間抽選待ち


	// イベント猫のビルボードコンポーネント
	private Billboard eventCatBB;

	// イベント猫消滅演出
	private bool bEventCatFade;
	private float eventCatFadeStartTime;

	void Start()
	{
		animSkinLayer = catAnimator.GetLayerIndex("SkinLayer");

		// ステートハッシュテーブル取得
		string[] stateNames = {"skin1", "skin1Excite", "skin2", "skin2Excite", 
								"skin3", "skin3Excite", "skin4", "skin4Excite", 
								"skin5", "skin5Excite", "skin6", "skin6Excite", 
								"skin7", "skin7Excite", "skin8", "skin8Excite", 
								"skin9", "skin9Excite", "skin10", "skin10Excite"};
		// Skins come in pairs: index (catId-1)*2 is the normal state and the next index is its
		// excite state, so catId 3 uses 4 and 5. catId must be 1 to 10.
		skinStateHashes = new int[20];
		for(int i = 0; i < stateNames.Length; ++i)
		{
			skinStateHashes[i] = Animator.StringToHash(stateNames[i]);
		}

		sleep1Hash = Animator.StringToHash("eventSleep1");
		sleep2Hash = Animator.StringToHash("eventSleep2");
		tripHash = Animator.StringToHash("eventTrip");

		exciteLevelHash = Animator.StringToHash("exciteLevel");
		pullDownHash = Animator.StringToHash("PullDown");

		catDispGo.SetActive(false);
		eventCatDispGo.SetActive(false);

		curPhase = Phase.Disable;

		eventCatBB = eventCatAnimator.GetComponent<Billboard>();
		bEventCatFade = false;
	}

	// 猫切り替え（ステージ開始時にメイン有りで一度だけ呼ばれる）
	public void SetCat(int _catId)
	{
		// catId starts at -1, so the first call always applies.
		if(catId == _catId)
		{
			return;
		}

		// スキンを変更。同時にイベント猫のコントローラも切り替える
		catAnimator.Play(skinStateHashes[(_catId- 1) * 2], animSkinLayer, 0);
		// eventCatAnimControlers needs one controller per cat ID, in ID order.
		eventCatAnimator.runtimeAnimatorController = eventCatAnimControlers[_catId - 1];

		catId = _catId;
	}

	// 状態切替
	public void SetPhase(Phase phaseId)
	{
		// Asking for the current phase again does nothing, so an animation already playing is not
		// restarted.
		if(curPhase == phaseId)
		{
			return;
		}

		// ステート切替処理
		switch(phaseId)
		{
		case Phase.Disable:	// 喜びの終了時、タイトル画面から帰る時
			catDispGo.SetActive(false);
			eventCatDispGo.SetActive(false);
			bEventCatFade = false;
			break;
		case Phase.Sleep1:
			catDispGo.SetActive(false);

			eventCatDispGo.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );

			eventCatDispGo.SetActive(true);
			eventCatAnimator.Play(sleep1Hash);

			// This restores full opacity in case an earlier fade left the event cat transparent.
			eventCatBB.SetColor(Color.white);
			bEventCatFade = false;
			break;
		case Phase.Sleep2:
			catDispGo.SetActive(false);

			eventCatDispGo.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );

			eventCatDispGo.SetActive(true);
			eventCatAnimator.Play(sleep2Hash);
			eventCatBB.SetColor(Color.white);

			bEventCatFade = false;
			break;
		case Phase.Trip:
			catDispGo.SetActive(false);

			eventCatDispGo.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );

			eventCatDispGo.SetActive(true);
			eventCatAnimator.Play(tripHash);
			eventCatBB.SetColor(Color.white);

			bEventCatFade = false;
			break;
		case Phase.Normal:
		case Phase.Excite:

			// Leaving a sleep phase keeps the event cat visible so that Update can fade it out
			// over one second; leaving any other phase hides it at once.
			if(curPhase == Phase.Sleep1 || curPhase == Phase.Sleep2)
			{
				// 現在のイベント猫がスリープの場合のみ、イベント猫消滅演出を行う
				bEventCatFade = true;
				eventCatFadeStartTime = Time.time;
			}
			else
			{
				eventCatDispGo.SetActive(false);
			}
			catDispGo.SetActive(true);

			// This uses catId, so SetCat must have been called before a Normal or Excite phase.
			catAnimator.Play(skinStateHashes[(catId - 1) * 2], animSkinLayer, 0);
			// Marks the excite pause as not yet drawn, so Update picks a new one.
			exciteWaitDuration = -1f;
			break;
		}
		curPhase = phaseId;
	}

	/// <summary>
	/// Sets only the main cat's animator; the event cat is not affected.
	/// </summary>
	public void SetParam(float exciteLevel, float pullDown)
	{
		catAnimator.SetFloat(exciteLevelHash, exciteLevel);
		catAnimator.SetFloat(pullDownHash, pullDown);
	}

	void Update()
	{
		// イベント猫消滅演出
		if(bEventCatFade == true)
		{
			float durationTime = Time.time - eventCatFadeStartTime;
			if(durationTime >= EVENT_CAT_FADE_DURATION)
			{
				bEventCatFade = false;
				eventCatDispGo.SetActive(false);
			}
			else
			{
				// The opacity falls linearly, so 0.25 s after the start the event cat is white at
				// 75% opacity.
				float alpha = Mathf.Clamp01(durationTime / EVENT_CAT_FADE_DURATION);
				eventCatBB.SetColor(Color.Lerp(Color.white, new Color(1, 1, 1, 0), alpha));
			}
		}

		// 興奮状態の場合
		if(curPhase == Phase.Excite)
		{
			// インスタンスが新しい場合
			if(exciteWaitDuration < 0)
			{
				// 興奮スキン中でなければキャット興奮スキンアニメーション再生の待ち時間を計算
				if(catAnimator.GetCurrentAnimatorStateInfo(animSkinLayer).shortNameHash != skinStateHashes[(catId - 1) * 2 + 1])
				{
					// A pause of 0 to 1.5 s is drawn only while the skin layer is not already in
					// this cat's excite state, so the excite animation is not restarted on top of
					// itself.
					exciteWaitDuration = Random.Range(0f, 1.5f);
					exciteWaitStartTime = Time.time;
				}
			}
			else
			{
				// 経過時間をチェックして到達していたら再生
				if((Time.time - exciteWaitStartTime) >= exciteWaitDuration)
				{
					catAnimator.Play(skinStateHashes[(catId - 1) * 2 + 1], animSkinLayer, 0);

					// Going back to -1 means a new pause is drawn whenever the layer is out of the
					// excite state, so the excite skin repeats at random intervals.
					exciteWaitDuration = -1;
				}
			}
		}
	}
}
