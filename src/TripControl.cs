/*
 * Plays a timed trip cutscene. Init resets the background, three cat billboards and their
 * animators, then starts the TripProc coroutine. TripProc fades and scrolls the background in and
 * shows the player's cat. When there is a companion, the companion either befriends the player's
 * cat or fades out and leaves a localized message. TripProc then waits for a touch, or a mouse
 * release in the editor, fades the music out and sets the flag that IsDone reports. Init must run
 * before IsDone is polled; ClearBG only drops the background sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TripControl : MonoBehaviour
{
	// public
	public SpriteRenderer   bgRes;
	/// <summary>
	/// Animator 0 is the player's cat, 1 the companion sitting and 2 the companion greeting; 1 and
	/// 2 get the same controller and are crossfaded.
	/// </summary>
	public Animator			eventCatAnimator0;
	public Animator			eventCatAnimator1;
	public Animator			eventCatAnimator2;
    /// <summary>
    /// Indexed by cat ID minus one, so cat ID 1 uses element 0.
    /// </summary>
    public RuntimeAnimatorController[]   eventCatAnimControlers;

	public AudioClip[]		tripBGMs;
	public AudioSource		mainBgmSource;

    public GameObject      touchImageGo;
    public GameObject      messageGo;
    public Text            messageText;


	// プライベートメンバ
	private GameDef.TripID  tripId;
	/// <summary>
	/// Zero means the trip has no companion; Init and TripProc test this before every companion
	/// step.
	/// </summary>
	private GameDef.CatID   friendId;
	private bool			bBecomeFriend;
	private Trip.TripInfo	tripInfo;
	/// <summary>
	/// Animator state hashes, computed once in Init from the state names and passed to Play.
	/// </summary>
	private int				tripHash;
	private int				sitHash;
	private int				helloHash;

	/// <summary>
	/// Billboards on the three animators, used both for tinting through SetColor and for
	/// positioning.
	/// </summary>
	private Billboard		catBB0;
	private Billboard		catBB1;
	private Billboard		catBB2;

	// Bg Pos/Color
	private Vector3			bgPosA;
	private Vector3			bgPosB;
	private Color			bgColorA;
	private Color			bgColorB;

	// cat color
	private Color			catColorA;
	private Color			catColorB;

	// my cat pos
	private Vector3			myCatPosA;
	private Vector3			myCatPosB;
	private Vector3			myCatPosC;

	// friend cat pos
	private Vector3			friendCatPosA;
	private Vector3			friendCatPosB;

	/// <summary>
	/// Cleared in Init and set only as the last step of TripProc.
	/// </summary>
	private bool			isDone;

	// Use this for initialization
	public void Init( GameDef.TripID _tripId, GameDef.CatID _myId, GameDef.CatID _friendId, bool _bBecomeFriend, Sprite bgSpr )
	{
		// copy member
		tripId = _tripId;
		friendId = _friendId;
		bBecomeFriend = _bBecomeFriend;
		tripInfo = Trip.GetTripInfo( tripId );

		// set bg
		bgRes.sprite = bgSpr;

		// Bg Position/Color
		bgPosA = new Vector3( -704.0f, -480.0f, 0.0f );
		bgPosB = bgPosA;
		bgPosB.x = -320.0f;
		bgRes.transform.position = bgPosA;

		bgColorA = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		bgColorB = bgColorA;
		bgColorB.a = 1.0f;
		bgRes.color = bgColorA;

		// billboards
		catBB0 = eventCatAnimator0.GetComponent<Billboard>();
		catBB1 = eventCatAnimator1.GetComponent<Billboard>();
		// Both companion billboards start hidden, so they stay invisible on a trip without a
		// companion.
		catBB1.SetColor( Color.clear );
		catBB2 = eventCatAnimator2.GetComponent<Billboard>();
		catBB2.SetColor( Color.clear );

		// cat color
		catColorA = new Color( 1.0f, 1.0f, 1.0f, 0.0f );
		catColorB = catColorA;
		catColorB.a = 1.0f;

		// State Hash
		tripHash = Animator.StringToHash( "eventTrip" );
		sitHash = Animator.StringToHash( "sitting" );
		helloHash = Animator.StringToHash( "eventHello" );

		// Initialize My Cat
		eventCatAnimator0.runtimeAnimatorController = eventCatAnimControlers[(int)_myId - 1];
		catBB0.SetColor( catColorA );
        myCatPosA = new Vector3(0f, -400f, 0f);
        myCatPosB = new Vector3(-640f, -400f, 0f);
        myCatPosC = new Vector3(-160f, -400f, 0f);
		catBB0.transform.position = myCatPosA;
		eventCatAnimator0.Play( tripHash );

		// 同行でない場合は以下に参加しない
		if ( friendId != 0 )
		{
			// Initialize Firend
			eventCatAnimator1.runtimeAnimatorController = eventCatAnimControlers[(int)friendId - 1];
			catBB1.SetColor( catColorA );
			eventCatAnimator1.Play( sitHash );

			eventCatAnimator2.runtimeAnimatorController = eventCatAnimControlers[(int)friendId - 1];
			catBB2.SetColor( catColorA );
			eventCatAnimator2.Play( helloHash );

			// friend cat position
			friendCatPosA = new Vector3( 0.0f, -400.0f, 0.0f );
			friendCatPosB = new Vector3( 160.0f, -400.0f, 0.0f );
			// The greeting companion starts at the centre, which the player's cat has left before
			// this companion becomes visible.
			catBB2.transform.position = friendCatPosA;
		}

        touchImageGo.SetActive(false);
        messageGo.SetActive(false);

        isDone = false;
		// isDone is cleared before the coroutine starts, so a caller polling IsDone sees false
		// until the cutscene ends.
		StartCoroutine( TripProc() );
	}

	public bool IsDone()
	{
		return isDone;
	}

	public void ClearBG()
	{
		bgRes.sprite = null;
	}

	private IEnumerator TripProc()
	{
		// BGMs
		mainBgmSource.loop = true;
		mainBgmSource.volume = 1.0f;
		mainBgmSource.clip = tripBGMs[(int)tripInfo.bgmId];
		mainBgmSource.Play();

		// Focus my cat
		float bgFadeDuration = 0.5f;
		float bgScrollDuration = 1.0f;
		float myFadeDuration = 0.5f;

		float startTime = Time.time;
		// Runs once per frame until the 1 second scroll ends, and the shorter fades reach 1
		// earlier. Example at dt 0.25 s: background alpha 0.5, x = -704 + 0.25 × 384 = -608.
		while ( true )
		{
			float dt = Time.time - startTime;
			if ( dt >= bgScrollDuration )
				break;

			float bgFadeT = Mathf.Clamp01( dt / bgFadeDuration );
			float bgScrollT = Mathf.Clamp01( dt / bgScrollDuration );
			float myFadeT = Mathf.Clamp01( dt / myFadeDuration );

			bgRes.color = Color.Lerp( bgColorA, bgColorB, bgFadeT );
			bgRes.transform.position = Vector3.Lerp( bgPosA, bgPosB, bgScrollT );
			catBB0.SetColor( Color.Lerp( catColorA, catColorB, myFadeT ) );

			yield return null;
		}
		// Snaps to the end values, because the last frame normally breaks out before t reaches
		// exactly 1.
		bgRes.color = bgColorB;
		bgRes.transform.position = bgPosB;
		catBB0.SetColor( catColorB );

		// 3秒待つ
		yield return new WaitForSeconds( 3.0f );

		// 同行しない場合はここらで終了
		if ( friendId != 0 )
		{
			// Show friend cat
			float catMoveDuration = 1.0f;
			float catFadeDuration = 1.0f;

			startTime = Time.time;
			// The player's cat slides left while the sitting companion fades in, both over 1
			// second.
			while ( true )
			{
				float dt = Time.time - startTime;
				if ( dt >= catFadeDuration )
					break;

				float catMoveT = Mathf.Clamp01( dt / catMoveDuration );
				catBB0.transform.position = Vector3.Lerp( myCatPosA, myCatPosB, catMoveT );

				// color
				float catFadeT = Mathf.Clamp01( dt / catFadeDuration );
				catBB1.SetColor( Color.Lerp( catColorA, catColorB, catFadeT ) );

				yield return null;
			}
			catBB0.transform.position = myCatPosB;
			catBB1.SetColor( catColorB );

			// ５秒待つ
			yield return new WaitForSeconds( 5.0f );

			// フレンド表示
			if ( bBecomeFriend )
			{
				// 猫，消える
				startTime = Time.time;
				// Uses one t for both companions, so the sitting one fades out exactly as the
				// greeting one fades in.
				while ( true )
				{
					float dt = Time.time - startTime;
					if ( dt >= catFadeDuration )
						break;

					float catFadeT = Mathf.Clamp01( dt / catFadeDuration );
					catBB1.SetColor( Color.Lerp( catColorB, catColorA, catFadeT ) );
					catBB2.SetColor( Color.Lerp( catColorA, catColorB, catFadeT ) );

					yield return null;
				}
				catBB1.SetColor( catColorA );
				catBB2.SetColor( catColorB );

				// ２秒待つ
				yield return new WaitForSeconds( 2.0f );

				// My Cat,  fo center
				catMoveDuration = 1.0f;
				startTime = Time.time;
				// Progress uses catMoveDuration while the exit test uses catFadeDuration; both are
				// 1 second, and the snap after the loop sets the exact end positions.
				while ( true )
				{
					float dt = Time.time - startTime;
					if ( dt >= catFadeDuration )
						break;

					float catMoveT = Mathf.Clamp01( dt / catMoveDuration );
					catBB0.transform.position = Vector3.Lerp( myCatPosB, myCatPosC, catMoveT );
					catBB2.transform.position = Vector3.Lerp( friendCatPosA, friendCatPosB, catMoveT );

					yield return null;
				}
				catBB0.transform.position = myCatPosC;
				catBB2.transform.position = friendCatPosB;
			}
			else
			{
				// 猫，消える
				startTime = Time.time;
				// Fades the sitting companion out; the greeting companion was never shown on this
				// branch.
				while ( true )
				{
					float dt = Time.time - startTime;
					if ( dt >= catFadeDuration )
						break;

					float catFadeT = Mathf.Clamp01( dt / catFadeDuration );
					catBB1.SetColor( Color.Lerp( catColorB, catColorA, catFadeT ) );

					yield return null;
				}
				catBB1.SetColor( catColorA );
				yield return new WaitForSeconds( 1.0f );

                // Text
                LocalizeDictionary lDic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
                messageText.text = lDic.GetText("TripMessage");
                messageGo.SetActive(true);

			}
		}
		else
		{
			// Move to center position
			float catMoveDuration = 1.0f;

			// Without a companion the player's cat slides straight from the centre to x -160.
			startTime = Time.time;
			while ( true )
			{
				float dt = Time.time - startTime;
				if ( dt >= catMoveDuration )
					break;

				float catMoveT = Mathf.Clamp01( dt / catMoveDuration );
				catBB0.transform.position = Vector3.Lerp( myCatPosA, myCatPosC, catMoveT );

				yield return null;
			}
			catBB0.transform.position = myCatPosC;
		}

        // 1秒待つ
        yield return new WaitForSeconds( 1.0f );

		// touch image
		touchImageGo.SetActive(true);

		// Waits until the first touch ends; a left mouse release also counts, but only in the
		// editor.
		while ( true )
		{
			if ( Input.touchCount > 0 )
			{
				Touch touchInfo = Input.GetTouch( 0 );
				if ( touchInfo.phase == TouchPhase.Ended )
					break;
			}
			if ( Application.isEditor && Input.GetMouseButtonUp( 0 ) )
				break;
			yield return null;
		}


		float bgmFadeDuration = 2.0f;

		startTime = Time.time;

		// Volume falls linearly from 1 to 0 over 2 seconds, for example 0.75 at 0.5 s; Stop
		// afterwards silences whatever volume the last frame left.
		while ( true )
		{
			float dt = Time.time - startTime;
			if ( dt >= bgmFadeDuration )
				break;
		
			float bgmFadeT = Mathf.Clamp01( dt / bgmFadeDuration );
			mainBgmSource.volume = Mathf.Lerp( 1.0f, 0.0f, bgmFadeT );
			yield return null;
		}
	
		mainBgmSource.Stop();

		isDone = true;
	}
}
