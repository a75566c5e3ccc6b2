/*
 * Runs the main play scene of a Unity game. Start calls Init and then starts MainFlow, a coroutine
 * that each frame reads one touch, steps the director state machine and fades music. In Play mode
 * inside a playable scene, MainFlow also runs, in order, the camera pan, paper pulling, item
 * lottery, falling item images, catch effects and info text. Pulling turns a swipe on the paw pad
 * into a pull speed that adds length to the saved player data. It also banks length that the
 * lottery spends on falling items, and catching those items can start a bonus, trip or ad. Scene
 * looks change through one coroutine at a time, and a pause shifts every stored timestamp when
 * play resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All state lives in fields of this one component and is shared by the update methods, so the
/// order in which MainFlow calls them each frame matters: pulling sets the speed and lottery
/// length, then the lottery and items read them.
/// </summary>
public class StageMain : MonoBehaviour {
	/// <summary>
	/// ChangeSceneProc reads the current value to tear down the outgoing effects and then stores
	/// the new one. Idle is only the starting value from StageSceneInit, so the first change has
	/// nothing to tear down.
	/// </summary>
	public enum StageSceneID {
		Idle,
		DefaultRoom,
		DreamField,
		HighTensionLaser,
		HighTensionFountain,
		HighTensionSky,
		HighTensionFireworks,
		Trip,
		Ad
	}

	/// <summary>
	/// Only Play runs the gameplay update chain in MainFlow. Tutorial and Help take their own taps
	/// there, the menu modes pause play and hide the main camera, and Exit makes MainFlow fade out
	/// and load the title scene.
	/// </summary>
	public enum DirectorMode {
		Play,
		CatMenu,
		ItemMenu,
		LocationMenu,
		Tutorial,
		Help,
		Exit
	}

	/// <summary>
	/// Indexes itemImagePrefabs and freeItemImageGoList. The first three values are present boxes,
	/// and the rest follow the item order offset by three, as ItemImageObjEntry computes. Last is
	/// the count used to size the per-image queues.
	/// </summary>
	public enum ItemImageID {
		WhiteBox,
		SilverBox,
		GoldBox,
		Fukuro,
		Nuigurumi,
		Kanzume,
		Hako,
		Himo,
		Kotatsu,
		Omocha,
		Hane,
		Soujiki,
		Nabe,
		Ball,
		Nezumi,
		Kotori,
		Maguro,
		Shake,
		Aji,
		Iwashi,

		Last
	}

	/// <summary>
	/// A single touch built by MyTouchUpdate, either from the first device touch or, in the editor,
	/// from the left mouse button, so the camera and pulling code read one format.
	/// </summary>
	public struct MyTouch {
		public enum Phase {
			Began,
			Moved,
			Stationary,
			Ended,
			Canceled
		}
		
		public Phase	phase;	///< 状態
		public Vector2	position;				///< スクリーン座標
	}

	/// <summary>
	/// Pad pull states. Began, Stationary and Drag hold while a touch drives the pull, and Return
	/// holds while the pad springs back past NIKUKYU_RETURN_POS. Ended lasts one frame after
	/// release before PaperPullingUpdate turns it into Idle.
	/// </summary>
	private enum NikukyuPhase {
		Idle,
		Began,
		Stationary,
		Drag,
		Ended,
		Return
	}

	/// <summary>
	/// Pooled state for one falling item image; ItemImageObjEntry reassigns every field it uses on
	/// reuse. linerPos is the straight-line path, and the drawn x adds a cosine sway of xAmplitude
	/// at phase xAmpDeg.
	/// </summary>
	public class ItemImageObj {
		public GameObject itemImageGo;
		public GameObject effGo;
		public SpriteRenderer effRe;
		public Animator effAnim;

		public Lottery.LotInfo lotInfo;
		public int itemImageId;
		public int num;
		public float xAmpDeg;
		public float xAmplitude;
		public float xAmpSpeed;
		public float xSpeed;
		public float ySpeed;
		public Vector3 linerPos;
		/// <summary>
		/// Set once the drawn image enters the catch circle; from then inTargetTime times a 0.5 s
		/// shrink toward the pad, and the sway and fall stop.
		/// </summary>
		public bool inTarget;
		public float inTargetTime;
		public bool effOn;
	}
	
	/// <summary>
	/// One flying sprite shown after a catch. It stays hidden until delay seconds after time, then
	/// moves by vec while vec.y loses 500 per second, and spins by angleSpeed.
	/// </summary>
	public class CatchItemObj {
		public GameObject go;
		public float time;
		public float delay;
		public Vector2 vec;
		public float angle;
		public float angleSpeed;
		public float maxScale;
	}

	/// <summary>
	/// Pooled info line. time is when it was posted and duration how long InfoTextUpdate keeps it;
	/// stocked entries keep time 0 until StockInfoEntry reposts them with a fresh time.
	/// </summary>
	private class InfoTextObj {
		public string text;
		public float time;
		public float duration;
	}

	/// <summary>
	/// Offline time cap of 15 hours, 54000 seconds. It is kept as a double because it is compared
	/// with TimeSpan.TotalSeconds in DirectorInit and ResumeGame.
	/// </summary>
	private const double	AUTO_PULL_DURATION_MAX									= 15f * 3600f;

	private const float		AUTO_PULL_DURATION_MAX_F								= 15f * 3600f;
	/// <summary>
	/// Cumulative thresholds for the roll when a BIG bonus starts in ItemImageCatch. A roll below
	/// 0.3 means no trip, and 0.3 up to 0.5 is a trip with no cat met. From 0.5 up to 0.8 a new cat
	/// is met but does not join, and 0.8 or more means it joins.
	/// </summary>
	private const float		TRIP_NONE_WEIGHT										= 0.3f;
	private const float		TRIP_NONE_FRIEND_WEIGHT									= 0.2f;
	private const float		TRIP_NOT_BECOME_FRIEND_WEIGHT							= 0.3f;
	private const float		TRIP_BECOME_FRIEND_WEIGHT								= 0.2f;

	/// <summary>
	/// Seconds that DreamField stays up after excitement ends. DirectorUpdate and the paper sound
	/// both test Time.time - wakeupStartTime against it.
	/// </summary>
	private const float		WAKEUP_DURATION											= 180.0f;

	/// <summary>
	/// Range for the view slider; OnViewSliderValueChanged places the camera between them using the
	/// squared slider value.
	/// </summary>
	private const float		MAIN_CAM_DIST_MIN										= 2.5f;
	private const float		MAIN_CAM_DIST_MAX										= 52f;
    private Vector3 mainCamTargetDefaultPos = new Vector3(0.354f, 0.285f, 0.205f);
    private Vector3 mainCamDefaultRotation = new Vector3(22.388f, -39.8f, 0);
	/// <summary>
	/// Pitch in degrees that the trip zoom ends at, lerped from the current LookAt pitch.
	/// </summary>
	private float mainCamTripRotX = 3f;

	/// <summary>
	/// A touch starts panning only if its UI-space y is within 230 of y 180, that is from -50 to
	/// 410. Drag distance is divided by the radius, so a 230-unit drag is full deflection.
	/// </summary>
	private const float		CAMERA_CONTROL_ORG_Y									= 180.0f;
	private const float		CAMERA_CONTROL_RADIUS									= 230.0f;
	/// <summary>
	/// Control units per second by which each pan axis eases back toward zero once the finger is
	/// off.
	/// </summary>
	private const float		CAMERA_RETURN_SPEED										= 1.0f;
	/// <summary>
	/// World offsets at full pan deflection along the yaw-rotated x and z axes; see
	/// MainCamControlPosToWorld.
	/// </summary>
	private const float		CAMERA_XDIST_MAX										= 6f;
	private const float		CAMERA_ZDIST_MAX										= 4f;

	private const float		BGM_FADE_DURATION										= 3f;

	/// <summary>
	/// While the pad is held, pullDownSpeed is re-measured from the change in position over windows
	/// of at least 0.25 s.
	/// </summary>
	private const float		PULLDOWN_SAMPLING_INTERVAL								= 0.25f;
	
	/// <summary>
	/// Top pull speed in pull-cycle units per second. Item slow-down, item shine and paper rate all
	/// use speed divided by this, so speed 2 counts as half rate.
	/// </summary>
	private const float		PULLDOWN_SPEED_MAX										= 4f;
	/// <summary>
	/// Deceleration in units per second squared, used while the pad coasts after release and when
	/// pull speed relaxes toward its floor.
	/// </summary>
	private const float		PULLDOWN_BRAKE                                          = 3f;
	/// <summary>
	/// Floor that pull speed rises to once the pad has been untouched for 5 s while the cat is
	/// awake, so pulling carries on at top speed with no input.
	/// </summary>
	private const float		PULLDOWN_IDLE_SPEED_MAG                                 = 4f;
	
	/// <summary>
	/// A lower finger speed replaces nikukyuTouchSpeed only after the speed has not risen for 0.25
	/// s, so short pauses mid-swipe do not drop the pull.
	/// </summary>
	private const float		PULL_SPEED_DOWN_DELAY									= 0.25f;
	
	/// <summary>
	/// Pad rest y and half-width of its hit box in UI units. The pad slides 150 units down as
	/// pullDownPos goes from 0 to 0.9, and it snaps back between 0.9 and 1.
	/// </summary>
	private const float		NIKUKYU_ORG_Y											= -240f;
	private const float		NIKUKYU_RADIUS											= 60f;
	/// <summary>
	/// Also used as the finger-to-speed scale: moving 150 units in one second is speed 1.
	/// </summary>
	private const float		NIKUKYU_SLIDE_LENGTH									= 150f;
	private const float		NIKUKYU_RETURN_SPEED_MIN								= 2f;
	private const float		NIKUKYU_ANIM_HALF_POS									= 0.5f;
	private const float		NIKUKYU_RETURN_ANIM_POS									= 0.45f;
	private const float		NIKUKYU_RETURN_POS										= 0.9f;

	private const float		PAPER_SOUND_INTERVAL									= 2f;

	/// <summary>
	/// Length of each pull-speed averaging window; the last five window averages are averaged again
	/// to decide excitement.
	/// </summary>
	private const float		PULLDOWN_AVE_SAMP_DURATION								= 1f;
	private const float		EXCITE_SPEED											= 60f / 40f;
	/// <summary>
	/// Excitement turns on once the five-window average stays at 1.5 or more, with a recent pad
	/// touch, for more than 5 s in a row.
	/// </summary>
	private const float		EXCITE_ENABLE_DURATION									= 5f;
	private const float		EXCITE_CHANGE_ACTION_DURATION							= 1.5f;
	/// <summary>
	/// exciteValue moves 1/1.5 per second, so a full ramp from 0 to 1 takes 1.5 s and a ramp from
	/// 0.4 takes 0.9 s.
	/// </summary>
	private const float		EXCITE_ACTION_SPEED										= 1f / 1.5f;

	/// <summary>
	/// Cap on the visual launch speed passed to paperControl. In high tension the speed is first
	/// multiplied by 10, so it reaches the cap quickly.
	/// </summary>
	private const float		PAPER_VISUAL_SPEED_MAX									= 5f;
	private const float		HIGHTENSION_PAPER_SPEED_MAGNIFICATION					= 10f;

	/// <summary>
	/// Catches a bonus lasts, counting the catch that started it: 30 for BIG and 10 for any other
	/// bonus.
	/// </summary>
	private const int		BIG_ITEM_NUM											= 30;
    private const int       REG_ITEM_NUM                                            = 10;
    /// <summary>
    /// At least 1 s must pass between lottery draws. The unit length is both the threshold for a
    /// draw and the step in which paper is banked into paperLength.
    /// </summary>
    private const float		LOTTERY_INTERVAL_MIN									= 1f;
    private const float		LOTTERY_PAPER_UNIT_LENGTH								= 1f;

	/// <summary>
	/// Size of the sorting-order pool, so at most 50 item images are live; LotteryUpdate skips
	/// drawing while the pool is empty.
	/// </summary>
	private const int		ITEM_IMAGE_NUM_MAX										= 50;
	private const float		ITEM_ENTRY_RANGE_X										= 200f;
    /// <summary>
    /// Items spawn at y 590 and are dropped as missed once their drawn y reaches -590.
    /// </summary>
    private const float     ITEM_ENTRY_START_Y                                      = 590f;
    private const float     ITEM_ENTRY_END_Y                                        = -590f;
	/// <summary>
	/// Each item gets a random fall speed, sway amplitude and sway rate from these ranges at spawn.
	/// </summary>
	private const float		ITEM_Y_SPEED_MIN										= 100f;
	private const float		ITEM_Y_SPEED_MAX										= 300f;
	private const float		ITEM_AMP_MIN											= 80f;
	private const float		ITEM_AMP_MAX											= 200f;
	private const float		ITEM_AMP_SPEED_MIN										= 45.0f;
	private const float		ITEM_AMP_SPEED_MAX										= 100.0f;
	/// <summary>
	/// At top pull speed, items right at the pad fall at 0.2 times their speed; the factor returns
	/// to 1 with distance, see ItemImageObjUpdate.
	/// </summary>
	private const float		ITEM_SPEED_MAG_MAX										= 0.2f;
    private const float     TARGET_Y                                                = -240f;
    /// <summary>
    /// Radius of the catch circle around (0, NIKUKYU_ORG_Y), tested against the drawn item position
    /// including sway.
    /// </summary>
    private const float     TARGET_RADIUS                                           = 104f;

	/// <summary>
	/// Display time for normal lines and for yellow or orange messages such as achievements,
	/// level-ups and trip results.
	/// </summary>
	private const float		INFOTEXT_DISP_DURATION									= 5f;
	private const float		INFOTEXT_IMPORTANT_DISP_DURATION						= 10f;
	/// <summary>
	/// At most five lines are shown and five held back while paused; the pool made in InfoTextInit
	/// holds ten objects.
	/// </summary>
	private const int		INFO_DISP_NUM_MAX										= 5;
	private const int		INFO_STOCK_NUM_MAX										= 5;

	/// <summary>
	/// Tutorial step 2 opens once any item image has fallen below this y.
	/// </summary>
	private const float		TUTORIAL_ITEM_DETECT_Y									= 180f;

	public Transform		mainCamTarget;
	public Camera			mainCamera;
	public Camera			uiCamera;
	public Camera			overlayCamera;
	public Camera			farCamera;
	public MeshColorFader	defaultFloorMCF;
	public MeshColorFader	defaultWallMCF;
	public MeshColorFader	largeFloorMCF;
	public GameObject		dreamRootGo;
	public MainCatControl	mainCatControl;
	public DreamControl		dreamControl;
	public GameObject		mainPapaerGo;
	public Transform		catsWatchPoint;
	public GameObject		tripRootGo;
    public InformMouse      informMouse;
	public Sprite[]			digits;
	/// <summary>
	/// Display slots from the least significant digit upward, paired one to one with
	/// lengthDigitsShadow; every fourth slot is skipped for a separator.
	/// </summary>
	public Image[]			lengthDigits;
	public Image[]			lengthDigitsShadow;
	public Image			adPresentBadgeImage;

	public Slider			viewSlider;

	public GameObject		nikukyuGo;
	public SpriteRenderer	nikukyuRe;
	public SpriteRenderer	arrowRe;
	public SpriteRenderer	targetMarkerRe;
	
	public PaperControl		paperControl;

	public Transform		disableObjects;
	public GameObject[]		itemImagePrefabs;
	public Transform		imageRoot;
	public GameObject		itemImageEffPrefab;
	public Transform		catchEffRoot;
	public GameObject		catchEffPrefab;
	public Sprite[]			catchItem1Sprites;
	public Sprite[]			catchItem2Sprites;

	public Text				infoText;

	public ToiletControl	toiletControl;
	public GameObject		effCloudGo;
	public GameObject		effFountainGo;
	public GameObject		effFireworksGo;
	public GameObject		effLaserGo;

	public GameObject		resumePopupRootGo;
	public GameObject		resumePopupSingleGo;
	public GameObject		resumePopupDoubleGo;
	public Text				resumePopupTitleText;
	public Text				resumePopupSinglePaperLengthText;
	public Text				resumePopupDoublePaperLengthText;
	public Image			resumePopupItemImage;
	public Text				resumePopupItemText;
	public Sprite[]			resumeItemSprites;

	public GameObject			menuRootGo;
	public GameObject			menuOrigin;
	public CatMenu				catMenu;
	public ItemMenu				itemMenu;
	public LocationMenu			locationMenu;
	public SettingsMenu			settingsMenu;
	public EventAdControl		eventAdControl;
	public Button				moreAppliButton;
	public Text					moreAppliText;
	public GameObject			adReceiveRootGo;
	public Text					adReceiveText;
	public RewardAdControl		rewardAdControl;
	public HelpControl			helpControl;

	public AudioSource		mainBGMSource;
	public AudioSource		subBGMSource;
	public AudioSource		gameSESource;
    public AudioSource		systemSESource;

	public AudioClip[]	normalBGMs;
	public AudioClip	hightensionBGM;

	public AudioClip	seOk;
	public AudioClip	seCancel;
	public AudioClip	seSuck;
	public AudioClip	seBlink;
	public AudioClip	sePaper;
	public AudioClip	seTrip;

	public Texture2D	clearTex;

    /// <summary>
    /// Set by the focus and pause callbacks; MainFlow skips all per-frame work while it is true.
    /// </summary>
    private bool bAppPaused;
    [HideInInspector]public bool bPaused;
	private float pauseTime;
    /// <summary>
    /// Game pause state saved when the app lost focus, so that regaining focus unpauses only if the
    /// game was not already paused by a menu or scene.
    /// </summary>
    private bool bPrevPause;
    [HideInInspector]public DirectorMode curDirectorMode;
	/// <summary>
	/// True from the share button until ShareProc ends; MainFlow runs no gameplay update meanwhile.
	/// </summary>
	private bool bShareProcessing;

	/// <summary>
	/// Set by DirectorInit when the last pull is over 15 h ago. The first pad touch clears it, and
	/// while set the pad is drawn low and auto-pull is off.
	/// </summary>
	private bool	bSleeping;

	private bool	bPrevExcite;
	private bool	bInHightensionScene;
	private bool	bTripEndTrigger;
	private GameDef.AdID	eventAd;
	private bool	bAdEndTrigger;

	/// <summary>
	/// Set after the first gameplay update in Play mode; tutorial steps in DirectorUpdate wait for
	/// it so they do not open before anything is drawn.
	/// </summary>
	private	bool	bPlayUpdated;
	private float	playTimeTemp;
				
	private float	wakeupStartTime;

	/// <summary>
	/// Filled by ResumeGame with the offline result; DirectorUpdate opens the popup once nothing
	/// blocks it, and bResumePopupOpened stops further credit until it closes.
	/// </summary>
	private bool	bResumePopupTrigger;
	private int	autoPulledPaperLength;
	private GameDef.ItemID	autoGetItemId;
	private int autoGetItemNum;
	private bool	bResumePopupOpened;

	/// <summary>
	/// Editor mouse emulation: whether the button is held, and the position at press time that
	/// later frames compare against.
	/// </summary>
	private bool	bMyMouseTouched;
	private Vector2	prevMyMousePos;

	private bool	bSystemMyTouch;
	private MyTouch	systemMyTouch;

	private StageSceneID curStageScene;
	private bool				bSceneChangingDone;
	private Coroutine			sceneChangeProc;

	/// <summary>
	/// Last slider distance; MainCameraSetDefault restores it on each scene change, so zoom
	/// survives scene switches.
	/// </summary>
	private float				mainCamDefaultDistance;
	private Vector2				mainCamControlPos;
	private bool				bMainCameraMoving;
	private Vector2				cameraControlStartPos;

	/// <summary>
	/// Each music source has a direction flag, start time and duration, plus a start volume for
	/// fading out. SoundUpdate recomputes volume from these every frame using unscaled time, so
	/// fades still run while ShareProc sets timeScale to 0.
	/// </summary>
	public AudioClip	curMainBGM;
	public bool			bMainBGMFadeIn;
	private float				mainBGMFadeStartTime;
	private float				mainBGMFadeDuration;
	private float				mainBGMFadeStartVolume;
	public bool			bSubBGMFadeIn;
	private float				subBGMFadeStartTime;
	private float				subBGMFadeDuration;
	private float				subBGMFadeStartVolume;

	/// <summary>
	/// Shared save data, changed in place by pulling, catching, trips and offline credit.
	/// </summary>
	private UserGameData		refUgd;

    private NikukyuPhase        nikukyuPhase;
    private float               nikukyuTouchPos;
    private float               nikukyuTouchSpeed;
    private float               nikukyuTouchTime;
    private bool                bRightHandDown;

    /// <summary>
    /// pullDownPos is a 0 to 1 pull cycle: from 0 to 0.9 the pad travels down, and from 0.9 to 1 it
    /// springs back. Speeds are in those units per second.
    /// </summary>
    private float               prevPullDownSamplingTime;
    private float               prevPullDownPos;
    /// <summary>
    /// nikukyuReturnSpeed is at least NIKUKYU_RETURN_SPEED_MIN, so a slow stroke still snaps back
    /// within 0.05 s.
    /// </summary>
    private float               pullDownPos;
    private float               pullDownSpeed;
    private float               nikukyuReturnSpeed;
    
	/// <summary>
	/// Last time the finger speed rose or held; a drop only takes effect 0.25 s after it.
	/// </summary>
	private float				pullSpeedDownStartTime;
	private float				nikukyuSleepTime;

	private float				paperSoundTime;

	/// <summary>
	/// Per-frame speed sum and frame count for the current averaging window, and the list of up to
	/// five finished window averages.
	/// </summary>
	private float				pulldownAveSpeedStartTime;
    private float               pulldownAveSpeed;
	private int					pulldownAveCount;
	private List<float>			pulldownAveList;

	/// <summary>
	/// Fraction of paper not yet banked into paperLength, kept below 1 after each bank.
	/// </summary>
	private float				localPaperLength;
	/// <summary>
	/// exciteValue eases between 0 and 1 toward bExcite, starting from exciteActionStartValue at
	/// exciteChangeStartTime, and is passed to mainCatControl.
	/// </summary>
	private bool				bExcite;
	private float				nonExciteTime;
	private float				exciteChangeStartTime;
	private float				exciteValue;
	private float				exciteActionStartValue;
	private float				exciteActionDuration;

	/// <summary>
	/// Paper length saved up for the lottery. It grows only while the pad was touched within 5 s,
	/// and LotteryUpdate spends it in whole units.
	/// </summary>
	private float	lotteryPaperLength;
	private float	lotteryTime;
	/// <summary>
	/// A draw made at catch time is held here and used by the next LotteryUpdate instead of drawing
	/// again.
	/// </summary>
	private bool	bItemPreOrder;
	private Lottery.LotInfo preOrderItemInfo;

	/// <summary>
	/// Miss counter for bonus items, started at 1 when LotteryUpdate draws a bonus. bBonusAppeared
	/// is true while a bonus image is live and is passed to Draw.
	/// </summary>
	private int	bonusEntryCount;
	private bool bBonusAppeared;

	/// <summary>
	/// Item count multiplier indexed by presentId, so a draw of 2 units in a present with
	/// multiplier 5 spawns one image worth 10 items.
	/// </summary>
	private int[] presentItemMag = new int[] {
		3,3,5,10
	};

	/// <summary>
	/// Free image objects kept per ItemImageID, plus the live list. Removals are queued during the
	/// update loop and applied after it, because the foreach cannot change the list it walks.
	/// </summary>
	private Queue<GameObject>[]		freeItemImageGoList;
	private Queue<ItemImageObj>		freeItemImageObjs;
	private List<ItemImageObj>		itemImageObjs;
	private Queue<ItemImageObj>		removeItemImageObjs;
	/// <summary>
	/// Pool of sorting orders 100, 105 up to 345; each live image borrows one, which limits live
	/// images to ITEM_IMAGE_NUM_MAX.
	/// </summary>
	private Queue<int>				itemImageOrders;

	private Queue<GameObject>		freeCatchItemGos;
	private Queue<CatchItemObj>		freeCatchItemObjs;
	private List<CatchItemObj>		catchItemObjs;
	private Queue<CatchItemObj>		removeCatchItemObjs;

	/// <summary>
	/// Two candidate maximum scales per item, in row itemId - 1; CatchItemEntry picks one of the
	/// two columns at random.
	/// </summary>
	float[,] catchItemInfo = new float[,] {
		{50.0f, 70.0f},
		{50.0f, 80.0f},
		{80.0f, 80.0f},
		{50.0f, 70.0f},
		{50.0f, 70.0f},
		{60.0f, 60.0f},
		{50.0f, 80.0f},
		{60.0f, 80.0f},
		{60.0f, 60.0f},
		{70.0f, 70.0f},
		{50.0f, 80.0f},
		{50.0f, 70.0f},
		{50.0f, 70.0f},
		{70.0f, 100.0f},
		{60.0f, 80.0f},
		{60.0f, 80.0f},
		{60.0f, 80.0f},
	};
	
	/// <summary>
	/// Achievement type per item, indexed by item id - 1 in ItemImageCatch and ResumeGame.
	/// </summary>
	private GameDef.AchievementTypeID[] itemAchievementTypeTable = new GameDef.AchievementTypeID[] {
		GameDef.AchievementTypeID.Fukuro,
		GameDef.AchievementTypeID.Nuigurumi,
		GameDef.AchievementTypeID.Kanzume,
		GameDef.AchievementTypeID.Hako,
		GameDef.AchievementTypeID.Himo,
		GameDef.AchievementTypeID.Kotatsu,
		GameDef.AchievementTypeID.Omocha,
		GameDef.AchievementTypeID.Hane,
		GameDef.AchievementTypeID.Soujiki,
		GameDef.AchievementTypeID.Nabe,
		GameDef.AchievementTypeID.Ball,
		GameDef.AchievementTypeID.Nezumi,
		GameDef.AchievementTypeID.Kotori,
		GameDef.AchievementTypeID.Maguro,
		GameDef.AchievementTypeID.Shake,
		GameDef.AchievementTypeID.Aji,
		GameDef.AchievementTypeID.Iwashi,
	};

	/// <summary>
	/// Shown lines oldest first, free pool, lines held until play unpauses, and a removal queue
	/// used after the display loop.
	/// </summary>
	private List<InfoTextObj>		    activeInfoTexts;
	private Queue<InfoTextObj>		    freeInfoTexts;
	private Queue<InfoTextObj>		    stockInfoTexts;
	private Queue<InfoTextObj>		    removeInfoTexts;

	/// <summary>
	/// Music state saved on entering the location menu or the Ad scene and restored on leaving, so
	/// a track that was fading out stays off.
	/// </summary>
	private AudioClip	prevMainBGM;
	private bool		bPrevMainBGMFadeIn;
	private bool		bPrevSubBGMFadeIn;

	/// <summary>
	/// A tap counts only after a touch begin is seen in the current mode, so the touch that opened
	/// a tutorial or help page does not also close it.
	/// </summary>
	private bool		bTutorialTouchBegan;
	private int			helpPage;
	private bool		bHelpTouchBegan;

	/// <summary>
	/// Init builds the pools and default state before any frame. MainFlow then waits one frame
	/// before DirectorInit reads save data and sets up the scene.
	/// </summary>
	void Start () {
        Init();
		StartCoroutine(MainFlow());
	}

	/// <summary>
	/// Losing focus pauses the game and records whether it was already paused; regaining focus
	/// unpauses only when it was not, so a menu pause survives an app switch.
	/// </summary>
	void OnApplicationFocus(bool hasFocus)
	{
		bAppPaused = !hasFocus;
        if (bAppPaused)
		{
            bPrevPause = bPaused;
            if (!bPaused)
            {
                SetPause(true);
            }
		} 
        else 
        {
            if (!bPrevPause)
            {
                SetPause(false);
            }
		}
	}

	/// <summary>
	/// Same handling as focus loss. SetPause ignores repeated states, so Resume runs once per real
	/// unpause.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
        bAppPaused = pauseStatus;
        if (bAppPaused)
		{
            bPrevPause = bPaused;
            if (!bPaused)
            {
                SetPause(true);
            }
        } 
        else 
        {
            if (!bPrevPause)
            {
                SetPause(false);
            }
        }
	}

    /// <summary>
    /// Each subsystem Init allocates the lists that Resume and the update methods iterate, so all
    /// of them must run before the first pause or frame.
    /// </summary>
    private void Init()
    {
		if (SystemCommon.GetInstance() != null)
		{
			refUgd = SystemCommon.GetInstance().userGameData;
		}

		bAppPaused = false;
        bPaused = false;
		bShareProcessing = false;

		SystemCommon.CameraSetting(mainCamera);
		SystemCommon.CameraSetting(uiCamera);
		SystemCommon.CameraSetting(overlayCamera);
		SystemCommon.CameraSetting(farCamera);
		
		mainCamDefaultDistance = MAIN_CAM_DIST_MIN;

		bMyMouseTouched = false;

		SoundInit();
		MainCameraMoveInit();
		StageSceneInit();
		PaperPullingInit();
		LotteryInit();
		ItemImageObjInit();
		CatchItemEffInit();
		InfoTextInit();
    }

    /// <summary>
    /// Repeated calls with the same state return at once. Unpausing runs Resume before clearing the
    /// flag, so Resume still has the pauseTime stored at pause.
    /// </summary>
    public void SetPause(bool pauseStatus)
    {
        if (bPaused == pauseStatus)
        {
            return;
        }

        if (pauseStatus)
        {
            pauseTime = Time.time;
        } else {
            Resume();
        }

        bPaused = pauseStatus;
    }

    /// <summary>
    /// Time.time keeps running while paused, so every stored absolute timestamp is pushed forward
    /// by the pause length. For example, lotteryTime 10 after a 4 s pause becomes 14, and the 1 s
    /// draw gap counts only unpaused time. ResumeGame then credits offline progress from the wall
    /// clock.
    /// </summary>
    private void Resume()
    {
        float offset = Time.time - pauseTime;

        wakeupStartTime += offset;

        nikukyuTouchTime += offset;
        prevPullDownSamplingTime += offset;
        pullSpeedDownStartTime += offset;
        nikukyuSleepTime += offset;

        pulldownAveSpeedStartTime += offset;

        nonExciteTime += offset;
        exciteChangeStartTime += offset;

        lotteryTime += offset;
        // Live items, catch effects and info lines hold their own start times, so they are shifted
        // too; otherwise a caught item or a message would finish instantly after a long pause.
        foreach (ItemImageObj itemObj in itemImageObjs)
        {
            itemObj.inTargetTime += offset;
        }

        foreach (CatchItemObj catchEffObj in catchItemObjs)
        {
            catchEffObj.time += offset;
        }

        foreach (InfoTextObj infoText in activeInfoTexts)
        {
            infoText.time += offset;
        }
        
        ResumeGame();
    }

    /// <summary>
    /// Rebuilt once per frame at the start of MainFlow, so the camera and pulling code read the
    /// same snapshot. On a device only touch 0 is used, and with no touch the snapshot stays a
    /// default value with bSystemMyTouch false.
    /// </summary>
    private void MyTouchUpdate()
	{
		bSystemMyTouch = false;
		systemMyTouch = new MyTouch();

		if(UnityEngine.Input.touchCount > 0){
			UnityEngine.Touch touch = UnityEngine.Input.GetTouch(0);
			
			switch(touch.phase)
			{
			    case UnityEngine.TouchPhase.Began:	systemMyTouch.phase = MyTouch.Phase.Began;break;
			    case UnityEngine.TouchPhase.Moved:	systemMyTouch.phase = MyTouch.Phase.Moved;break;
			    case UnityEngine.TouchPhase.Stationary:	systemMyTouch.phase = MyTouch.Phase.Stationary;break;
			    case UnityEngine.TouchPhase.Ended:	systemMyTouch.phase = MyTouch.Phase.Ended;break;
			    case UnityEngine.TouchPhase.Canceled:	systemMyTouch.phase = MyTouch.Phase.Canceled;break;
			} 
            
			systemMyTouch.position = touch.position;
			
			bSystemMyTouch = true;
		}
        else if (Application.isEditor) 
        {
			//	Windows editor
			if(!bMyMouseTouched){
				// A press starts the emulated touch and records the press position, which later
				// frames compare against to choose Moved or Stationary.
				if (UnityEngine.Input.GetMouseButtonDown(0)) {
					bMyMouseTouched = true;
					systemMyTouch.phase = MyTouch.Phase.Began;
                    
					systemMyTouch.position = prevMyMousePos = UnityEngine.Input.mousePosition;
					bSystemMyTouch = true;
                }
            }
			else
			{
				if(UnityEngine.Input.GetMouseButtonUp(0)){
					bMyMouseTouched = false;
					systemMyTouch.phase = MyTouch.Phase.Ended;
					systemMyTouch.position = UnityEngine.Input.mousePosition;
					bSystemMyTouch = true;
				} else  if (UnityEngine.Input.GetMouseButton(0)) {
					systemMyTouch.position = UnityEngine.Input.mousePosition;
					if (prevMyMousePos == systemMyTouch.position) {
						systemMyTouch.phase = MyTouch.Phase.Stationary;
					} else {
						systemMyTouch.phase = MyTouch.Phase.Moved;
					}
					bSystemMyTouch = true;
				} else {
					bMyMouseTouched = false;
					systemMyTouch.phase = MyTouch.Phase.Ended;
					systemMyTouch.position = UnityEngine.Input.mousePosition;
					bSystemMyTouch = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns the frame snapshot by value. When bTouch is false the returned struct is a default
	/// and should not be acted on.
	/// </summary>
	public MyTouch GetMyTouch(out bool bTouch)
    {
		bTouch = bSystemMyTouch;
		return systemMyTouch;
	}

	/// <summary>
	/// Does nothing for the current cat. Otherwise it rebuilds the dream friends in shuffled order,
	/// leaving out the new cat itself, and sets their state to match whether a high-tension scene
	/// is up.
	/// </summary>
	public void ChangeMyCat(GameDef.CatID nextCatId)
	{
		if (refUgd.playerData.myCatId == (int)nextCatId) {
			return;
		}

		refUgd.playerData.myCatId = (int)nextCatId;
		mainCatControl.SetCat(refUgd.playerData.myCatId);

		UserGameDataHelper ugdh = SystemCommon.GetInstance().ugdHelper;
		UserGameData.FriendData[] fdarray = new UserGameData.FriendData[ugdh.friends.Count];
		ugdh.friends.Values.CopyTo(fdarray, 0);

		// Shuffles by swapping each slot with a random slot anywhere in the array.
		for (int i = 0; i < fdarray.Length; i++)
		{
			int j = UnityEngine.Random.Range(0, fdarray.Length);
			UserGameData.FriendData temp = fdarray[j];
			fdarray[j] = fdarray[i];
			fdarray[i] = temp;
		}
		
		dreamControl.ClearFriends();
		for (int i = 0; i < fdarray.Length; i++)
		{
			if (fdarray[i].id == refUgd.playerData.myCatId) {
				continue;
			}
			dreamControl.AddFriend((GameDef.CatID)fdarray[i].id);
		}
		if (!bInHightensionScene) {
			dreamControl.SetFriendsState(false);
		} else {
			dreamControl.SetFriendsState(true);
		}
	}

    /// <summary>
    /// Runs once after the first frame. It loads the cat, item counts and shuffled friends into the
    /// dream view, decides awake or asleep from time since the last pull, and resets scenes,
    /// effects and panels. It ends with ResumeGame so offline time is credited at launch.
    /// </summary>
    private void DirectorInit()
    {
		UserGameDataHelper ugdh = SystemCommon.GetInstance().ugdHelper;

		mainCatControl.SetCat(refUgd.playerData.myCatId);
		// Items with no saved entry are shown with a count of 0.
		for (int i = (int)GameDef.ItemID.Fukuro; i < (int)GameDef.ItemID.Last; i++) {
			int count = 0;
			if (ugdh.items.ContainsKey(i)) {
				count = ugdh.items[i].count;
			}
			dreamControl.SetItemCount((GameDef.ItemID)i, count);
		}

		UserGameData.FriendData[] fdarray = new UserGameData.FriendData[ugdh.friends.Count];
		ugdh.friends.Values.CopyTo(fdarray, 0);

		for (int i = 0; i < fdarray.Length; i++)
		{
			int j = UnityEngine.Random.Range(0, fdarray.Length);
			UserGameData.FriendData temp = fdarray[j];
			fdarray[j] = fdarray[i];
			fdarray[i] = temp;
		}
		
		for (int i = 0; i < fdarray.Length; i++)
		{
			if (fdarray[i].id == refUgd.playerData.myCatId) {
				continue;
			}
			dreamControl.AddFriend((GameDef.CatID)fdarray[i].id);
		}

		dreamControl.SetFriendsState(false);

		// Over 15 h since the last pull puts the cat to sleep, choosing Sleep1 about two thirds of
		// the time and Sleep2 otherwise.
		System.DateTime prev = System.DateTime.FromBinary(refUgd.playerData.latestPullDateBin);
		System.TimeSpan wait = System.DateTime.Now.Subtract(prev);
		double offsetSec = wait.TotalSeconds;
		if (offsetSec < AUTO_PULL_DURATION_MAX) {
			mainCatControl.SetPhase(MainCatControl.Phase.Normal);
			bSleeping = false;
		} else {
			if (UnityEngine.Random.Range(0f, 1f) >= 0.3333333f) {
				mainCatControl.SetPhase(MainCatControl.Phase.Sleep1);
			} else {
				mainCatControl.SetPhase(MainCatControl.Phase.Sleep2);
			}
			bSleeping = true;
			nikukyuSleepTime = Time.time;
		}

		// Outside high tension the room is shown without a fade, and any stored trip or ad is
		// dropped. In high tension the scene is left Idle for DirectorUpdate to choose.
		if (!refUgd.playerData.bHightension) {
			SetStageScene(StageSceneID.DefaultRoom, true);
			if (refUgd.playerData.tripId != 0) {
				refUgd.playerData.tripId = 0;
			}
			if (refUgd.playerData.presentAd != 0) {
				refUgd.playerData.presentAd = 0;
			}
		}
		bInHightensionScene = false;

		curDirectorMode = DirectorMode.Play;

		bPlayUpdated = false;
		playTimeTemp = 0f;

		bTripEndTrigger = false;

		bAdEndTrigger = false;
		eventAd = GameDef.AdID.None;

		// Puts the wake window 190 s in the past, so play starts in DefaultRoom unless excitement
		// begins.
		wakeupStartTime = Time.time - WAKEUP_DURATION - 10f;
		
		effLaserGo.SetActive(false);
		effLaserGo.GetComponent<Laser>().Clean();

		effFountainGo.SetActive(false);

		effFireworksGo.SetActive(false);
		effFireworksGo.GetComponent<FireWorks>().Clean();

		tripRootGo.SetActive(false);

		farCamera.gameObject.SetActive(false);
		effCloudGo.SetActive(false);

		ResumePopupClose();
		MenuClose();
		CatMenuClose();
		ItemMenuClose();
		LocationMenuClose();
		SettingsMenuClose();
		
		eventAdControl.gameObject.SetActive(false);
		helpControl.gameObject.SetActive(false);

		AdPresentConfirmClose();
		rewardAdControl.gameObject.SetActive(false);

		ResumeGame();
    }

    /// <summary>
    /// Same-mode calls return at once, so panels are not reopened. The first switch closes what the
    /// old mode opened; leaving the location menu brings back the music saved on entry, or fades
    /// the main track out if it was off.
    /// </summary>
    public void SetDirectorMode(DirectorMode mode)
    {
        if (mode == curDirectorMode)
        {
            return;
        }

		switch (curDirectorMode) {
		case DirectorMode.Play:
			break;
		case DirectorMode.CatMenu:
			CatMenuClose();
			break;
		case DirectorMode.ItemMenu:
			ItemMenuClose();
			break;
		case DirectorMode.LocationMenu:
			LocationMenuClose();
			if (bPrevMainBGMFadeIn) {
				SoundMainFadeIn(prevMainBGM, 0.5f);
			} else {
				SoundMainFadeOut(1f);
			}
			if (bPrevSubBGMFadeIn) {
				SoundSubFadeIn(hightensionBGM, 0.5f);
			}
			break;
		case StageMain.DirectorMode.Tutorial:
			helpControl.gameObject.SetActive(false);
			break;
		case StageMain.DirectorMode.Help:
			helpControl.gameObject.SetActive(false);
			break;
		}

    	switch (mode) {
    	case DirectorMode.Play:
            mainCamera.enabled = true;
            SetPause(false);
    		break;
    	case DirectorMode.CatMenu:
    		CatMenuOpen();
            SetPause(true);
    		mainCamera.enabled = false;
    		break;
    	case DirectorMode.ItemMenu:
    		ItemMenuOpen();
            SetPause(true);
    		mainCamera.enabled = false;
    		break;
    	// Saves the music state, then fades out whatever is playing before the location menu
    	// opens.
    	case DirectorMode.LocationMenu:
			prevMainBGM = curMainBGM;
			bPrevMainBGMFadeIn = bMainBGMFadeIn;
			bPrevSubBGMFadeIn = bSubBGMFadeIn;
			if (bMainBGMFadeIn) {
				SoundMainFadeOut(1f);
			}
			if (bSubBGMFadeIn) {
				SoundSubFadeOut(1f);
			}

    		LocationMenuOpen();
            SetPause(true);
    		mainCamera.enabled = false;
    		break;
		case DirectorMode.Tutorial:
			helpControl.gameObject.SetActive(true);
			// The page shown is the stored step plus one, and DirectorUpdate stores the next step
			// right after this call. Step 0 shows page 1 and saves 1, and step 5 shows page 6 and
			// saves -1.
			helpControl.ChangePage(refUgd.playerData.tutorial + 1, false);
            SetPause(true);

			bTutorialTouchBegan = false;
			break;
		case DirectorMode.Help:
			helpPage = 1;
			helpControl.gameObject.SetActive(true);
			helpControl.ChangePage(helpPage, true);
			SetPause(true);

			bHelpTouchBegan = false;
			break;
    	}
    	curDirectorMode = mode;
    }

    /// <summary>
    /// Only Play mode does work here. Trip, ad and high-tension decisions are made here, but scene
    /// visuals change in the ChangeSceneProc coroutine.
    /// </summary>
    private void DirectorUpdate()
    {
    	switch (curDirectorMode) {
    	case DirectorMode.Play:

            if (!bPaused)
            {
                // Moves whole seconds of unpaused play into totalPlayTime and carries the
                // fraction, so 1.3 s adds 1 and keeps 0.3.
                playTimeTemp += Time.deltaTime;
                if (playTimeTemp >= 1f)
                {
                    float plusSecond = Mathf.Floor(playTimeTemp);
                    playTimeTemp -= plusSecond;

                    refUgd.playerData.totalPlayTime += (int)plusSecond;
                }

                // Any pad activity wakes a sleeping cat.
                if (bSleeping) {
                    if (nikukyuPhase != NikukyuPhase.Idle)
                    {
                        mainCatControl.SetPhase(MainCatControl.Phase.Normal);
                        bSleeping = false;
                    }
                }
            }

    		// On the frame excitement ends, the wake window restarts, so DreamField stays up for
    		// 180 s after the excitement.
    		if (bPrevExcite && !bExcite) {
    			wakeupStartTime = Time.time;
    		}
    		
            if (refUgd.playerData.bHightension)
            {
				// An awake cat gets one random high-tension scene per bonus, with the sub track
				// fading in over the main track. A sleeping cat is sent back to the room until it
				// wakes.
				if (!bSleeping) {
					if (!bInHightensionScene) {
						StageSceneID[] hightensions = new StageSceneID[] {
							StageSceneID.HighTensionLaser,
							StageSceneID.HighTensionFountain,
							StageSceneID.HighTensionFireworks,
							StageSceneID.HighTensionSky,
						};
						int hIndex = UnityEngine.Random.Range(0, hightensions.Length);
						SetStageScene(hightensions[hIndex]);

						bInHightensionScene = true;
						mainCatControl.SetPhase(MainCatControl.Phase.Excite);
						dreamControl.SetFriendsState(true);
						SoundSubFadeIn(hightensionBGM);
						SoundMainFadeOut();
					}
				} else {
					// A sleeping cat in high tension is held in the room and the sub track fades,
					// and bInHightensionScene is cleared so a new effect is picked once it wakes.
					if (curStageScene != StageSceneID.DefaultRoom) {
						SetStageScene(StageSceneID.DefaultRoom);
						SoundSubFadeOut();
						bInHightensionScene = false;
					}
				}
            }
            else
            {
				// A stored trip pauses play and runs the Trip scene. bInHightensionScene is set so
				// that the cat and friends are reset once the trip and any ad are done.
				if (refUgd.playerData.tripId != 0) {
					if (curStageScene != StageSceneID.Trip) {
						SetPause(true);
						SetStageScene(StageSceneID.Trip);
						bInHightensionScene = true;
					}
					// ChangeSceneProc raises this when the trip animation ends. A cat that joined
					// is added to the dream view unless it is already there, and the trip is
					// cleared.
					if (bTripEndTrigger) {
						if (refUgd.playerData.bBecomeFriend) {
							Trip.TripInfo tripInfo = Trip.GetTripInfo((GameDef.TripID)refUgd.playerData.tripId);
							if (!dreamControl.HasFriend(tripInfo.friend)) {
								dreamControl.AddFriend(tripInfo.friend);
							}
						}
						refUgd.playerData.tripId = 0;
						bTripEndTrigger = false;
					}
				}
				if (refUgd.playerData.tripId == 0) {
					// presentAd is resolved once. Video falls back to Banner when no video can be
					// shown, and Banner falls back to None when the banner is not ready; the
					// stored value is then cleared.
					if (refUgd.playerData.presentAd != 0) {
						GameDef.AdID adId = (GameDef.AdID)refUgd.playerData.presentAd;
						AdManager adMng = SystemCommon.GetInstance().adManager;
						if (adId == GameDef.AdID.Video) {
							if (!adMng.MaioCanShow()) {
								adId = GameDef.AdID.Banner;
							}
						}
						if (adId == GameDef.AdID.Banner) {
							if (!adMng.RectBannerIsReady()) {
								adId = GameDef.AdID.None;
							}
						}
						eventAd = adId;
						refUgd.playerData.presentAd = 0;
					}
					if (eventAd != GameDef.AdID.None) {
						if (curStageScene != StageSceneID.Ad) {
							SetPause(true);
							SetStageScene(StageSceneID.Ad);
						}
						if (bAdEndTrigger) {
							eventAd = GameDef.AdID.None;
							bAdEndTrigger = false;
						}
					}
					// With no trip or ad waiting, play unpauses and stocked messages are posted.
					// The scene then follows the wake window: DreamField with a new track while
					// excited or within 180 s, otherwise the room with the music faded.
					if (eventAd == GameDef.AdID.None) {
						if (bPaused) {
							SetPause(false);
							StockInfoEntry();
						}
						// Same wake test as the paper sound in PaperPullingUpdate.
						bool bWakeUp = bExcite || ((Time.time - wakeupStartTime) < WAKEUP_DURATION);
						if (bWakeUp) {
							if (curStageScene != StageSceneID.DreamField) {
								SetStageScene(StageSceneID.DreamField);
								SoundPlayMainBGM();
							}
						} else {
							if (curStageScene != StageSceneID.DefaultRoom) {
								SetStageScene(StageSceneID.DefaultRoom);
								SoundMainFadeOut();
							}
						}
					}
					// After a trip or once a bonus ends, the cat and friends return to normal.
					if (bInHightensionScene) {
						mainCatControl.SetPhase(MainCatControl.Phase.Normal);
						dreamControl.SetFriendsState(false);
						bInHightensionScene = false;
					}
				}
            }
    		bPrevExcite = bExcite;

			// The welcome-back popup waits until play is unpaused, no trip or ad is waiting
			// outside high tension, and the menu is closed.
			if (bResumePopupTrigger && !bResumePopupOpened && !bPaused) {
				if (refUgd.playerData.bHightension || (refUgd.playerData.tripId == 0 && eventAd == GameDef.AdID.None)) {
					if (!menuRootGo.activeInHierarchy) {
						ResumePopupOpen();
						bResumePopupTrigger = false;
					}
				}
			}
    		if(!bResumePopupOpened && !bPaused){
				if (refUgd.playerData.bHightension || (refUgd.playerData.tripId == 0 && eventAd == GameDef.AdID.None)) {
					if (!menuRootGo.activeInHierarchy) {
						if (bPlayUpdated) {
							// Each step opens Tutorial mode, which pauses play, so the next step
							// waits until the page is closed; step -1 matches no case.
							switch (refUgd.playerData.tutorial) {
							case 0:
								SetDirectorMode(StageMain.DirectorMode.Tutorial);
								refUgd.playerData.tutorial = 1;
								break;
							case 1:
								SetDirectorMode(StageMain.DirectorMode.Tutorial);
								refUgd.playerData.tutorial = 2;
								break;
							// Step 2 waits until an item image has fallen below
							// TUTORIAL_ITEM_DETECT_Y; the break only leaves the for loop.
							case 2:
								for (int i = 0; i < itemImageObjs.Count; i++) {
									if (itemImageObjs[i].itemImageGo.transform.position.y < TUTORIAL_ITEM_DETECT_Y) {
										SetDirectorMode(StageMain.DirectorMode.Tutorial);
										refUgd.playerData.tutorial = 3;
										break;
									}
								}
								break;
							case 3:
								SetDirectorMode(StageMain.DirectorMode.Tutorial);
								refUgd.playerData.tutorial = 4;
								break;
							case 4:
								SetDirectorMode(StageMain.DirectorMode.Tutorial);
								refUgd.playerData.tutorial = 5;
								break;
							case 5:
								SetDirectorMode(StageMain.DirectorMode.Tutorial);
								refUgd.playerData.tutorial = -1;
								break;
							}
						}
					}
				}
    		}
    		break;
    	}
    }
    
    /// <summary>
    /// Credits pulling done while away, counting only time after both the last pull and the last
    /// resume, with a cap of 15 h. For example, with last pull 10:00, last resume 12:00 and now
    /// 13:00, offsetSec is 3 h but only 1 h is credited.
    /// </summary>
    private void ResumeGame()
    {
		// Returns with no pull date stored. While the popup is waiting or open it also returns
		// without moving the resume stamp, so the skipped time is counted by a later call.
		if (refUgd.playerData.latestPullDateBin == 0) {
			return;
		}
		// Any earlier credit that is still waiting to be shown is kept rather than overwritten.
		if (bResumePopupTrigger || bResumePopupOpened) {
			return;
		}

		System.DateTime prev = System.DateTime.FromBinary(refUgd.playerData.latestPullDateBin);
		System.TimeSpan wait = System.DateTime.Now.Subtract(prev);
		double offsetSec = wait.TotalSeconds;
		if (offsetSec > AUTO_PULL_DURATION_MAX) {
			offsetSec = AUTO_PULL_DURATION_MAX;
		}

		// The first call only stores the resume stamp and credits nothing.
		if (refUgd.playerData.latestResumeDateBin == 0) {
			refUgd.playerData.latestResumeDateBin = System.DateTime.Now.ToBinary();
			return;
		}

		System.DateTime latestResume = System.DateTime.FromBinary(refUgd.playerData.latestResumeDateBin);

		refUgd.playerData.latestResumeDateBin = System.DateTime.Now.ToBinary();

		// latest is the capped end of the away time. Subtracting the last resume removes time
		// already credited by an earlier resume, and a result of 0 or less means nothing new.
		System.DateTime latest = prev.Add(new System.TimeSpan(0,0,(int)offsetSec));
		System.TimeSpan effectOffset = latest.Subtract(latestResume);
		double effectOffsetSec = effectOffset.TotalSeconds;
		if (effectOffsetSec <= 0.0) {
			return;
		}
		// For example, if the last pull was 20 h ago, the cap sets latest to 5 h ago; with a
		// resume stamp 8 h ago, 3 h is credited.
		offsetSec = System.Math.Min(offsetSec, effectOffsetSec);

		UserGameDataHelper ugdh = SystemCommon.GetInstance().ugdHelper;

		GameHelper.PlLvInfo plLvInfo = GameHelper.GetPlLvInfoFast(refUgd.playerData.nekoLevel, refUgd.playerData.paperLength);
		
		float friendPaperSpeed = GameHelper.GetFriendPaperSpeed(ugdh.friends.Count);	//	友だち効果
		
		// Offline earnings use a tenth of the unpaid capped absence in seconds times the level's top
		// speed. Example: 3 hours gives 10800 * 0.1 = 1080, so a speedMax of 2 adds 2160; the
		// friend speed is then added on top to give lotLength.
		int plusLength = (int)((offsetSec * GameDef.AUTO_WORKING_K) * (double)plLvInfo.speedMax);
		// The credited length is added to paperLength right away, and achievements are checked
		// against the new total.
		int lotLength = (int)((offsetSec * GameDef.AUTO_WORKING_K) * (double)friendPaperSpeed + (double)plusLength);

		refUgd.playerData.paperLength += (ulong)lotLength;

		LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("achivement");
		// A nonzero result is the length milestone just reached and is shown as an important
		// message.
		ulong reachedLength = SystemCommon.GetInstance().ugdHelper.CheckAchievementPaperLength(refUgd.playerData.paperLength);
		if (reachedLength > 0) {
			string text = "<color=yellow>" + string.Format(dic.GetText("paperLength"), reachedLength.ToString()) + "</color>";
			InfoTextEntry(text, INFOTEXT_IMPORTANT_DISP_DURATION);
		}

		GameDef.ItemID	autoGetItemId = GameDef.ItemID.None;
		int				autoGetItemNum = 0;
		// Leaving items and the welcome-back popup both require at least 600 seconds of unpaid
		// capped absence.
		if (offsetSec >= GameDef.RESUME_INFO_DURATION_MIN) {
			// Leaving items are drawn from the lottery using the level part of the length,
			// plusLength; the friend part does not count.
			autoGetItemId = SystemCommon.GetInstance().lottery.GetLeavingItem(plusLength, out autoGetItemNum);
			if (autoGetItemNum > 0) {
				UserGameData.ItemData item = ugdh.AddItems(autoGetItemId, autoGetItemNum);
				dreamControl.SetItemCount(autoGetItemId, item.count);
				LocalizeDictionary itemNameDic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("itemName");
				string itemNameKey = GameDef.itemNameKey[(int)autoGetItemId - 1];
				int reachedCount = ugdh.CheckAchievementItem(itemAchievementTypeTable[item.id - 1], item.count);
				if (reachedCount > 0) {
					string text = "<color=yellow>" + string.Format(dic.GetText("itemNum"), 
						itemNameDic.GetText(itemNameKey), reachedCount.ToString()) + "</color>";
					InfoTextEntry(text, INFOTEXT_IMPORTANT_DISP_DURATION);
				}
			}
		}

		// Stores the result for the popup; DirectorUpdate opens it once nothing blocks it.
		if (offsetSec >= GameDef.RESUME_INFO_DURATION_MIN) {
			//	おかえりポップアップ
			this.autoPulledPaperLength = lotLength;
			this.autoGetItemId = autoGetItemId;
			this.autoGetItemNum = autoGetItemNum;
			this.bResumePopupTrigger = true;
		}
	}
	
    /// <summary>
    /// Shows the single layout with only length when no item was won; otherwise it shows the double
    /// layout with the item sprite at index item id - 1 and the count.
    /// </summary>
    private void ResumePopupOpen()
    {
		LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
		resumePopupTitleText.text = dic.GetText("ResumeTitle");
		if (autoGetItemId == GameDef.ItemID.None) {
			resumePopupSinglePaperLengthText.text = "+" + autoPulledPaperLength + "m";
			resumePopupSingleGo.SetActive(true);
			resumePopupDoubleGo.SetActive(false);
		} else {
			resumePopupDoublePaperLengthText.text = "+" + autoPulledPaperLength + "m";
			resumePopupItemImage.sprite = resumeItemSprites[(int)autoGetItemId-1];
			resumePopupItemText.text = "+" + autoGetItemNum;
			resumePopupSingleGo.SetActive(false);
			resumePopupDoubleGo.SetActive(true);
		}
		resumePopupRootGo.SetActive(true);
		bResumePopupOpened = true;
	}
	
    private void ResumePopupClose()
    {
		resumePopupRootGo.SetActive(false);
		bResumePopupOpened = false;
	}

	public void OnClickResumePopupBackButton()
	{
		ResumePopupClose();
	}

	/// <summary>
	/// Resets the pan target and pitch and yaw, but keeps the slider distance; called at the start
	/// of every scene set-up.
	/// </summary>
	private void MainCameraSetDefault()
	{
		mainCamTarget.position = mainCamTargetDefaultPos;
		LookAt look = mainCamera.GetComponent<LookAt>();
		look.rotate = mainCamDefaultRotation;
		look.distance = mainCamDefaultDistance;
	}

	private void MainCameraMoveInit()
	{
		mainCamControlPos = Vector2.zero;
        bMainCameraMoving = false;
	}

    /// <summary>
    /// Rotates the control vector by the default camera yaw so drags move along the view, then
    /// scales x by 6 and z by 4 around the default target. Control (1, 0) at yaw -39.8 rotates to
    /// about (0.77, 0, 0.64), an offset of about (4.6, 0, 2.6).
    /// </summary>
    private Vector3 MainCamControlPosToWorld(Vector2 cpos)
    {
        Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, mainCamDefaultRotation.y, 0), Vector3.one);
		Vector3 v = m.MultiplyVector(new Vector3(cpos.x, 0, cpos.y));
		return new Vector3(v.x * CAMERA_XDIST_MAX, 0, v.z * CAMERA_ZDIST_MAX) + mainCamTargetDefaultPos;
    }

	/// <summary>
	/// An open menu cancels panning. A drag inside the control band moves the target at once, and
	/// once the finger is off the offset eases back to the default target.
	/// </summary>
	private void MainCameraMoveUpdate()
	{
		bool bTouch = false;
    	MyTouch touch = GetMyTouch(out bTouch);
		if (bTouch) {
			if (menuRootGo.activeInHierarchy) {
				bMainCameraMoving = false;
			} else {
				switch (touch.phase) {
				case MyTouch.Phase.Began:
					{
						Vector2 screenPos = uiCamera.ScreenToWorldPoint(touch.position);
						// Only the y band is tested, so a press anywhere across the screen width
						// inside it starts a pan, including on the pad region from -50 down to
						// -180.
						if (Mathf.Abs(CAMERA_CONTROL_ORG_Y - screenPos.y) <= CAMERA_CONTROL_RADIUS) {
							cameraControlStartPos = screenPos;
							bMainCameraMoving = true;
						}
					}
					break;
				case MyTouch.Phase.Stationary:
					break;
				case MyTouch.Phase.Moved:
					if (bMainCameraMoving)
					{
						Vector2 screenPos = uiCamera.ScreenToWorldPoint(touch.position);
						// Offset from the press point in radius units, clamped to length 1; a
						// 115-unit drag right gives control (0.5, 0).
						Vector2 disVec = (screenPos - cameraControlStartPos) / CAMERA_CONTROL_RADIUS;
						mainCamControlPos = Vector2.ClampMagnitude(disVec, 1.0f);

                        mainCamTarget.position = MainCamControlPosToWorld(mainCamControlPos);
					}
					break;
				case MyTouch.Phase.Ended:
				case MyTouch.Phase.Canceled:
					bMainCameraMoving = false;
					break;
				}
			}
		}

		// Each axis steps toward zero by CAMERA_RETURN_SPEED * deltaTime and snaps to zero when
		// closer than one step. At 60 fps, x 0.3 moves about 0.0167 per frame and reaches zero in
		// 18 frames.
		if (!bMainCameraMoving) {
			if (mainCamControlPos.x != 0 || mainCamControlPos.y != 0) {
				float speed = CAMERA_RETURN_SPEED * Time.deltaTime;
				float disX = -mainCamControlPos.x;
				if (Mathf.Abs(mainCamControlPos.x) >= speed) {
					if (mainCamControlPos.x > 0) {
						disX = -speed;
					} else {
						disX = speed;
					}
				}
				float disY = -mainCamControlPos.y;
				if (Mathf.Abs(mainCamControlPos.y) >= speed) {
					if (mainCamControlPos.y > 0) {
						disY = -speed;
					} else {
						disY = speed;
					}
				}
				
				mainCamControlPos.x += disX;
				mainCamControlPos.y += disY;

				mainCamTarget.position = MainCamControlPosToWorld(mainCamControlPos);
			}
		}
	}

	/// <summary>
	/// Start times are set one full duration in the past, so SoundUpdate treats both sources as
	/// finished fade-outs at volume 0.
	/// </summary>
	private void SoundInit()
	{
		curMainBGM = null;
		bMainBGMFadeIn = false;
		mainBGMFadeStartTime = Time.unscaledTime - BGM_FADE_DURATION;
		mainBGMFadeDuration = BGM_FADE_DURATION;
		bSubBGMFadeIn = false;
		subBGMFadeStartTime = Time.unscaledTime - BGM_FADE_DURATION;
		subBGMFadeDuration = BGM_FADE_DURATION;
		
		mainBGMSource.loop = true;
		subBGMSource.loop = true;
	}

	/// <summary>
	/// Picks a random track. If it matches the current one, the next index is used with
	/// wrap-around, so with two or more tracks the same track does not play twice in a row.
	/// </summary>
	private void SoundPlayMainBGM()
	{
		int index = UnityEngine.Random.Range(0, normalBGMs.Length);
		if (normalBGMs[index] == curMainBGM) {
			index++;
			if (index >= normalBGMs.Length) {
				index = 0;
			}
		}
		SoundMainFadeIn(normalBGMs[index]);
	}

	/// <summary>
	/// Plays the clip over the main source at full volume and marks the main fade as a 1 s fade-in
	/// started now.
	/// </summary>
	public void SoundMainOneShot(AudioClip clip)
	{
		bMainBGMFadeIn = true;
		mainBGMFadeStartTime = Time.unscaledTime;
		mainBGMFadeDuration = 1f;
		
		mainBGMSource.volume = 1f;
		mainBGMSource.PlayOneShot(clip);
	}

	/// <summary>
	/// Replaces the clip and restarts it at volume 0; SoundUpdate then ramps the volume to 1 over
	/// the duration.
	/// </summary>
	public void SoundMainFadeIn(AudioClip clip, float duration = BGM_FADE_DURATION)
	{
		bMainBGMFadeIn = true;
		mainBGMFadeStartTime = Time.unscaledTime;
		mainBGMFadeDuration = duration;
		
		mainBGMSource.clip = clip;
		mainBGMSource.volume = 0f;
		curMainBGM = clip;
		mainBGMSource.Play();
	}

	/// <summary>
	/// Captures the current volume so the ramp starts wherever a partial fade-in left it; the
	/// source stops only when the fade completes.
	/// </summary>
	public void SoundMainFadeOut(float duration = BGM_FADE_DURATION)
	{
		bMainBGMFadeIn = false;
		mainBGMFadeStartTime = Time.unscaledTime;
		mainBGMFadeDuration = duration;
		mainBGMFadeStartVolume = mainBGMSource.volume;
	}
	
	public void SoundSubFadeIn(AudioClip clip, float duration = BGM_FADE_DURATION)
	{
		bSubBGMFadeIn = true;
		subBGMFadeStartTime = Time.unscaledTime;
		subBGMFadeDuration = duration;
		
		subBGMSource.clip = clip;
		subBGMSource.volume = 0f;
		subBGMSource.Play();
	}

	public void SoundSubFadeOut(float duration = BGM_FADE_DURATION)
	{
		bSubBGMFadeIn = false;
		subBGMFadeStartTime = Time.unscaledTime;
		subBGMFadeDuration = duration;
		subBGMFadeStartVolume = subBGMSource.volume;
	}

	/// <summary>
	/// A fade-in ramps from 0 to 1 regardless of the present volume. A fade-out lerps from the
	/// captured volume to 0 and then stops the source; from 0.6 over 3 s it is 0.3 at 1.5 s.
	/// </summary>
	private void SoundUpdate()
	{
		if (bMainBGMFadeIn) {
			float elapsed = Time.unscaledTime - mainBGMFadeStartTime;
			if (elapsed >= mainBGMFadeDuration) {
				mainBGMSource.volume = 1f;
			} else {
				float r = elapsed / mainBGMFadeDuration;
				mainBGMSource.volume = Mathf.Lerp(0f, 1f, r);
			}
		} else {
			float elapsed = Time.unscaledTime - mainBGMFadeStartTime;
			if (elapsed >= mainBGMFadeDuration) {
				// Stop is called only while the volume is still nonzero, so it runs on the first
				// frame after the fade ends and not every frame.
				if (mainBGMSource.volume != 0f) {
					mainBGMSource.Stop();
				}
				mainBGMSource.volume = 0f;
			} else {
				float r = elapsed / mainBGMFadeDuration;
				mainBGMSource.volume = Mathf.Lerp(mainBGMFadeStartVolume, 0f, r);
			}
		}

		if (bSubBGMFadeIn) {
			float elapsed = Time.unscaledTime - subBGMFadeStartTime;
			if (elapsed >= subBGMFadeDuration) {
				subBGMSource.volume = 1f;
			} else {
				float r = elapsed / subBGMFadeDuration;
				subBGMSource.volume = Mathf.Lerp(0f, 1f, r);
			}
		} else {
			float elapsed = Time.unscaledTime - subBGMFadeStartTime;
			if (elapsed >= subBGMFadeDuration) {
				if (subBGMSource.volume != 0f) {
					subBGMSource.Stop();
				}
				subBGMSource.volume = 0f;
			} else {
				float r = elapsed / subBGMFadeDuration;
				subBGMSource.volume = Mathf.Lerp(subBGMFadeStartVolume, 0f, r);
			}
		}
	}

	private void StageSceneInit()
	{
		curStageScene = StageSceneID.Idle;
		dreamRootGo.SetActive(true);
		bSceneChangingDone = true;
	}

	/// <summary>
	/// Stops an unfinished change, so only one transition coroutine runs; the new one starts from
	/// whatever colours the stopped one left.
	/// </summary>
	private void SetStageScene(StageSceneID sceneId, bool bNoTransition = false)
	{
		if (!bSceneChangingDone) {
			StopCoroutine(sceneChangeProc);
		}
		bSceneChangingDone = false;
		sceneChangeProc = StartCoroutine(ChangeSceneProc(sceneId, bNoTransition));
	}

	/// <summary>
	/// First removes the outgoing scene's effects, then stores the new scene at once, so
	/// DirectorUpdate stops asking for it while the fade runs. bSceneChangingDone is set one frame
	/// after the new scene finishes setting up.
	/// </summary>
	private IEnumerator ChangeSceneProc (StageSceneID sceneId, bool bNoTransition) {
		switch (curStageScene) {
		case StageSceneID.HighTensionLaser:			
			effLaserGo.SetActive(false);
			effLaserGo.GetComponent<Laser>().Clean();
			break;
		case StageSceneID.HighTensionFountain:
			effFountainGo.SetActive(false);
			break;
		case StageSceneID.HighTensionFireworks:
			effFireworksGo.SetActive(false);
			effFireworksGo.GetComponent<FireWorks>().Clean();
			break;
		case StageSceneID.HighTensionSky:
			farCamera.gameObject.SetActive(false);
			effCloudGo.SetActive(false);
			break;
		}

		// Each visual case lerps camera background, floor, wall and large-floor colours from their
		// current values to fixed targets, then sets the targets exactly and turns unseen parts
		// off.
		curStageScene = sceneId;
		switch (curStageScene) {
		case StageSceneID.DefaultRoom:
			mainPapaerGo.SetActive(true);
			MainCameraSetDefault();

			// With bNoTransition the 1 s fade is skipped and the colours jump to their targets;
			// the dream root is hidden only after the colours are set.
			float duration = 1f;
			float startTime = Time.time;
			mainCamera.clearFlags = CameraClearFlags.SolidColor;
			Color prevMainBgC = mainCamera.backgroundColor;
			Color nextMainBgC = new Color32(255, 240, 156, 0);
			Color prevDefaultFloorC = defaultFloorMCF.color;
			Color nextDefaultFloorC = new Color(1f, 1f, 1f, 1f);
			defaultFloorMCF.gameObject.SetActive(true);
			Color prevDefaultWallC = defaultWallMCF.color;
			Color nextDefaultWallC = prevDefaultWallC;
			nextDefaultWallC.a = 1f;
			defaultWallMCF.gameObject.SetActive(true);
			Color prevLargeFloorC = largeFloorMCF.color;
			Color nextLargeFloorC = prevLargeFloorC;
			nextLargeFloorC.a = 0f;
			if (!bNoTransition) {
				while (Time.time - startTime < duration) {
					float rate = Mathf.Clamp01((Time.time - startTime) / duration);
					mainCamera.backgroundColor = Color.Lerp(prevMainBgC, nextMainBgC, rate);
					defaultFloorMCF.color = Color.Lerp(prevDefaultFloorC, nextDefaultFloorC, rate);
					defaultWallMCF.color = Color.Lerp(prevDefaultWallC, nextDefaultWallC, rate);
					largeFloorMCF.color = Color.Lerp(prevLargeFloorC, nextLargeFloorC, rate);
					yield return null;
				}
			}
			mainCamera.backgroundColor = nextMainBgC;
			defaultFloorMCF.color = nextDefaultFloorC;
			defaultWallMCF.color = nextDefaultWallC;
			largeFloorMCF.color = nextLargeFloorC;
			
			largeFloorMCF.gameObject.SetActive(false);
			dreamRootGo.SetActive(false);
			toiletControl.SetPhase(ToiletControl.Phase.Normal);
			break;
		case StageSceneID.DreamField:
			mainPapaerGo.SetActive(true);
			MainCameraSetDefault();

			float duration2 = 1f;
			float startTime2 = Time.time;
			Color prevMainBgC2 = mainCamera.backgroundColor;
			Color nextMainBgC2 = new Color32(58, 185, 70, 0);
			Color prevDefaultFloorC2 = defaultFloorMCF.color;
			Color nextDefaultFloorC2 = new Color(1f, 1f, 1f, 1f);
			defaultFloorMCF.gameObject.SetActive(true);
			Color prevDefaultWallC2 = defaultWallMCF.color;
			Color nextDefaultWallC2 = prevDefaultWallC2;
			nextDefaultWallC2.a = 0f;
			Color prevLargeFloorC2 = largeFloorMCF.color;
			Color nextLargeFloorC2 = new Color(1f, 1f, 1f, 1f);
			largeFloorMCF.gameObject.SetActive(true);
			dreamRootGo.SetActive(true);
			if (!bNoTransition) {
				while (Time.time - startTime2 < duration2) {
					float rate = Mathf.Clamp01((Time.time - startTime2) / duration2);
					mainCamera.backgroundColor = Color.Lerp(prevMainBgC2, nextMainBgC2, rate);
					defaultFloorMCF.color = Color.Lerp(prevDefaultFloorC2, nextDefaultFloorC2, rate);
					defaultWallMCF.color = Color.Lerp(prevDefaultWallC2, nextDefaultWallC2, rate);
					largeFloorMCF.color = Color.Lerp(prevLargeFloorC2, nextLargeFloorC2, rate);
					yield return null;
				}
			}
			mainCamera.backgroundColor = nextMainBgC2;
			defaultFloorMCF.color = nextDefaultFloorC2;
			defaultWallMCF.color = nextDefaultWallC2;
			largeFloorMCF.color = nextLargeFloorC2;

			mainCamera.clearFlags = CameraClearFlags.Skybox;
			defaultWallMCF.gameObject.SetActive(false);
			toiletControl.SetPhase(ToiletControl.Phase.Normal);
			break;
		// The high-tension cases take no bNoTransition shortcut and always fade over 3 s before
		// starting their effect.
		case StageSceneID.HighTensionLaser:
			mainPapaerGo.SetActive(true);
			MainCameraSetDefault();

			float duration3 = 3f;
			float startTime3 = Time.time;
			mainCamera.clearFlags = CameraClearFlags.SolidColor;
			Color prevMainBgC3 = mainCamera.backgroundColor;
			Color nextMainBgC3 = new Color32(0, 0, 0, 0);
			Color prevDefaultFloorC3 = defaultFloorMCF.color;
			Color nextDefaultFloorC3 = new Color(0.1f, 0.1f, 0.1f, 1f);
			defaultFloorMCF.gameObject.SetActive(true);
			Color prevDefaultWallC3 = defaultWallMCF.color;
			Color nextDefaultWallC3 = prevDefaultWallC3;
			nextDefaultWallC3.a = 0f;
			Color prevLargeFloorC3 = largeFloorMCF.color;
			Color nextLargeFloorC3 = new Color(0.1f, 0.1f, 0.1f, 1f);
			largeFloorMCF.gameObject.SetActive(true);
			dreamRootGo.SetActive(true);
				while (Time.time - startTime3 < duration3) {
					float rate = Mathf.Clamp01((Time.time - startTime3) / duration3);
					mainCamera.backgroundColor = Color.Lerp(prevMainBgC3, nextMainBgC3, rate);
					defaultFloorMCF.color = Color.Lerp(prevDefaultFloorC3, nextDefaultFloorC3, rate);
					defaultWallMCF.color = Color.Lerp(prevDefaultWallC3, nextDefaultWallC3, rate);
					largeFloorMCF.color = Color.Lerp(prevLargeFloorC3, nextLargeFloorC3, rate);
					yield return null;
				}
			mainCamera.backgroundColor = nextMainBgC3;
			defaultFloorMCF.color = nextDefaultFloorC3;
			defaultWallMCF.color = nextDefaultWallC3;
			largeFloorMCF.color = nextLargeFloorC3;

			defaultWallMCF.gameObject.SetActive(false);
			toiletControl.SetPhase(ToiletControl.Phase.Laser);
			
			effLaserGo.SetActive(true);
			Laser laser = effLaserGo.GetComponent<Laser>();
			laser.Reset();
			break;
		case StageSceneID.HighTensionFountain:
			mainPapaerGo.SetActive(true);
			MainCameraSetDefault();

			float duration4 = 3f;
			float startTime4 = Time.time;
			Color prevMainBgC4 = mainCamera.backgroundColor;
			Color nextMainBgC4 = new Color32(58, 185, 70, 0);
			Color prevDefaultFloorC4 = defaultFloorMCF.color;
			Color nextDefaultFloorC4 = new Color(1f, 1f, 1f, 1f);
			defaultFloorMCF.gameObject.SetActive(true);
			Color prevDefaultWallC4 = defaultWallMCF.color;
			Color nextDefaultWallC4 = prevDefaultWallC4;
			nextDefaultWallC4.a = 0f;
			Color prevLargeFloorC4 = largeFloorMCF.color;
			Color nextLargeFloorC4 = new Color(1f, 1f, 1f, 1f);
			largeFloorMCF.gameObject.SetActive(true);
			dreamRootGo.SetActive(true);
			while (Time.time - startTime4 < duration4) {
				float rate = Mathf.Clamp01((Time.time - startTime4) / duration4);
				mainCamera.backgroundColor = Color.Lerp(prevMainBgC4, nextMainBgC4, rate);
				defaultFloorMCF.color = Color.Lerp(prevDefaultFloorC4, nextDefaultFloorC4, rate);
				defaultWallMCF.color = Color.Lerp(prevDefaultWallC4, nextDefaultWallC4, rate);
				largeFloorMCF.color = Color.Lerp(prevLargeFloorC4, nextLargeFloorC4, rate);
				yield return null;
			}
			mainCamera.backgroundColor = nextMainBgC4;
			defaultFloorMCF.color = nextDefaultFloorC4;
			defaultWallMCF.color = nextDefaultWallC4;
			largeFloorMCF.color = nextLargeFloorC4;

			defaultWallMCF.gameObject.SetActive(false);
			mainCamera.clearFlags = CameraClearFlags.Skybox;
			toiletControl.SetPhase(ToiletControl.Phase.Fountain);
			effFountainGo.SetActive(true);
			ParticleSystem ps = effFountainGo.GetComponent<ParticleSystem>();
			ps.Clear();
			ps.Stop();
			ps.Play();
			break;
		// The far camera is turned on before the fade, and the floors fade to clear.
		case StageSceneID.HighTensionSky:
			mainPapaerGo.SetActive(true);
			MainCameraSetDefault();
			farCamera.gameObject.SetActive(true);
			effCloudGo.SetActive(true);

			float duration5 = 3f;
			float startTime5 = Time.time;
			Color prevMainBgC5 = mainCamera.backgroundColor;
			Color nextMainBgC5 = new Color32(0, 188, 234, 0);
			Color prevDefaultFloorC5 = defaultFloorMCF.color;
			Color nextDefaultFloorC5 = prevDefaultFloorC5;
			nextDefaultFloorC5.a = 0f;
			Color prevDefaultWallC5 = defaultWallMCF.color;
			Color nextDefaultWallC5 = prevDefaultWallC5;
			nextDefaultWallC5.a = 0f;
			Color prevLargeFloorC5 = largeFloorMCF.color;
			Color nextLargeFloorC5 = prevLargeFloorC5;
			nextLargeFloorC5.a = 0f;
			dreamRootGo.SetActive(true);
			while (Time.time - startTime5 < duration5) {
				float rate = Mathf.Clamp01((Time.time - startTime5) / duration5);
				mainCamera.backgroundColor = Color.Lerp(prevMainBgC5, nextMainBgC5, rate);
				defaultFloorMCF.color = Color.Lerp(prevDefaultFloorC5, nextDefaultFloorC5, rate);
				defaultWallMCF.color = Color.Lerp(prevDefaultWallC5, nextDefaultWallC5, rate);
				largeFloorMCF.color = Color.Lerp(prevLargeFloorC5, nextLargeFloorC5, rate);
				yield return null;
			}
			mainCamera.backgroundColor = nextMainBgC5;
			defaultFloorMCF.color = nextDefaultFloorC5;
			defaultWallMCF.color = nextDefaultWallC5;
			largeFloorMCF.color = nextLargeFloorC5;
			defaultFloorMCF.gameObject.SetActive(false);
			defaultWallMCF.gameObject.SetActive(false);
			largeFloorMCF.gameObject.SetActive(false);
			toiletControl.SetPhase(ToiletControl.Phase.Normal);
			// The far camera draws the sky colour and the main camera clears depth only, so the
			// room draws over the sky.
			mainCamera.clearFlags = CameraClearFlags.Depth;
			farCamera.clearFlags = CameraClearFlags.SolidColor;
			farCamera.backgroundColor = new Color32(0, 188, 234, 0);
			break;
		case StageSceneID.HighTensionFireworks:
			mainPapaerGo.SetActive(true);
			MainCameraSetDefault();

			float duration6 = 3f;
			float startTime6 = Time.time;
			mainCamera.clearFlags = CameraClearFlags.SolidColor;
			Color prevMainBgC6 = mainCamera.backgroundColor;
			Color nextMainBgC6 = new Color32(0, 0, 0, 0);
			Color prevDefaultFloorC6 = defaultFloorMCF.color;
			Color nextDefaultFloorC6 = new Color(0.3f, 0.3f, 0.3f, 1f);
			defaultFloorMCF.gameObject.SetActive(true);
			Color prevDefaultWallC6 = defaultWallMCF.color;
			Color nextDefaultWallC6 = prevDefaultWallC6;
			nextDefaultWallC6.a = 0f;
			Color prevLargeFloorC6 = largeFloorMCF.color;
			Color nextLargeFloorC6 = new Color(0.3f, 0.3f, 0.3f, 1f);
			largeFloorMCF.gameObject.SetActive(true);
			dreamRootGo.SetActive(true);
			while (Time.time - startTime6 < duration6) {
				float rate = Mathf.Clamp01((Time.time - startTime6) / duration6);
				mainCamera.backgroundColor = Color.Lerp(prevMainBgC6, nextMainBgC6, rate);
				defaultFloorMCF.color = Color.Lerp(prevDefaultFloorC6, nextDefaultFloorC6, rate);
				defaultWallMCF.color = Color.Lerp(prevDefaultWallC6, nextDefaultWallC6, rate);
				largeFloorMCF.color = Color.Lerp(prevLargeFloorC6, nextLargeFloorC6, rate);
				yield return null;
			}
			mainCamera.backgroundColor = nextMainBgC6;
			defaultFloorMCF.color = nextDefaultFloorC6;
			defaultWallMCF.color = nextDefaultWallC6;
			largeFloorMCF.color = nextLargeFloorC6;
	
			defaultWallMCF.gameObject.SetActive(false);
			toiletControl.SetPhase(ToiletControl.Phase.HanabiNormal);
			effFireworksGo.SetActive(true);
			break;
		// The trip background loads in the background while the camera swings in over 2.5 s toward
		// the cats' watch point. It keeps spinning for at least 0.5 s more and until the load is
		// done, then TripControl runs until IsDone before the stage is restored and
		// bTripEndTrigger is raised.
		case StageSceneID.Trip:
			MenuClose();
			mainPapaerGo.SetActive(false);
			uiCamera.enabled = false;
			mainCatControl.SetPhase(MainCatControl.Phase.Trip);
			gameSESource.PlayOneShot(seTrip);

			ResourceRequest resReq = Resources.LoadAsync<Sprite>(Trip.GetTripImagePath((GameDef.TripID)refUgd.playerData.tripId));
			
			// duration and startTime are the locals declared in the DefaultRoom case, which share
			// the switch block's scope; they are assigned fresh here.
			duration = 2.5f;
			startTime = Time.time;
			Vector3 camPosA = mainCamTarget.position;
			LookAt lookat = mainCamera.GetComponent<LookAt>();
			float camRotXA = lookat.rotate.x;
			float camRotXB = mainCamTripRotX;
			float camDistA = lookat.distance;
			float camDistB = 0.4f;
			float camRotY = lookat.rotate.y;
			while (Time.time - startTime < duration) {
				float rate = Mathf.Clamp01((Time.time - startTime) / duration);
				var camPosB = catsWatchPoint.position;
				mainCamTarget.position = Vector3.Lerp(camPosA, camPosB, rate);
				lookat.rotate = new Vector3(Mathf.Lerp(camRotXA, camRotXB, rate), camRotY, 0f);
				lookat.distance = Mathf.Lerp(camDistA, camDistB, rate);
				// Yaw turns at 100 degrees per second, and the loop adds 360 whenever it drops
				// below 180.
				camRotY -= (100f * Time.deltaTime);
				while (camRotY < 180f) {
					camRotY += 360f;
				}
				yield return null;
			}
			mainCamTarget.position = catsWatchPoint.position;
			lookat.rotate = new Vector3(camRotXB, camRotY, 0f);
			lookat.distance = camDistB;

			// The spin continues until both the extra 0.5 s has passed and the background request
			// is done, so bgSpr is loaded before use.
			startTime = Time.time;
			duration = 0.5f;
			while (Time.time - startTime < duration || !resReq.isDone) {
				mainCamTarget.position = catsWatchPoint.position;
				lookat.rotate = new Vector3(camRotXB, camRotY, 0f);
				camRotY -= (100f * Time.deltaTime);
				while (camRotY < 180f) {
					camRotY += 360f;
				}
				yield return null;
			}
			
			defaultFloorMCF.gameObject.SetActive(false);
			defaultWallMCF.gameObject.SetActive(false);
			dreamRootGo.SetActive(false);
			Sprite bgSpr = resReq.asset as Sprite;
			
			overlayCamera.gameObject.SetActive(true);
			tripRootGo.SetActive(true);
			TripControl tripControl = tripRootGo.GetComponent<TripControl>();
			tripControl.Init((GameDef.TripID)refUgd.playerData.tripId, (GameDef.CatID)refUgd.playerData.myCatId, (GameDef.CatID)refUgd.playerData.tripCatId, refUgd.playerData.bBecomeFriend, bgSpr);

			// Waits on TripControl; while the trip plays the game stays paused and no gameplay
			// update runs, since Trip is not a playable scene in MainFlow.
			yield return new WaitUntil (() => tripControl.IsDone());
			
			overlayCamera.gameObject.SetActive(false);
			tripRootGo.SetActive(false);
			tripControl.ClearBG();
			Resources.UnloadAsset(bgSpr);
			
			mainPapaerGo.SetActive(true);
			MainCameraSetDefault();

			uiCamera.enabled = true;
			bTripEndTrigger = true;
			break;
		// Saves the music and fades it out over 0.5 s, then fades the ad panel in over 1.5 s and
		// opens it. After 1 s touches are allowed, and it waits for a full tap made while no ad
		// video is showing.
		case StageSceneID.Ad:
			MenuClose();
			eventAdControl.gameObject.SetActive(true);

            prevMainBGM = curMainBGM;
			bPrevMainBGMFadeIn = bMainBGMFadeIn;
			bPrevSubBGMFadeIn = bSubBGMFadeIn;
			if (bMainBGMFadeIn) {
				SoundMainFadeOut(0.5f);
			}
			if (bSubBGMFadeIn) {
				SoundSubFadeOut(0.5f);
			}
			float duration7 = 1.5f;
			float startTime7 = Time.time;
			Image rootImage = eventAdControl.GetComponent<Image>();
			Color rootImageColorA = rootImage.color;
			rootImageColorA.a = 0f;
			Color rootImageColorB = rootImageColorA;
			rootImageColorB.a = 1f;
			while (Time.time - startTime7 < duration7) {
				float rate = Mathf.Clamp01((Time.time - startTime7) / duration7);
				rootImage.color = Color.Lerp(rootImageColorA, rootImageColorB, rate);
				yield return null;
			}
			rootImage.color = rootImageColorB;
			// A Video ad is opened in video mode; eventAd was already reduced to Banner or None in
			// DirectorUpdate when a video could not be shown.
			eventAdControl.Open(eventAd == GameDef.AdID.Video);
			yield return new WaitForSeconds(1f);
			eventAdControl.TouchOn();

			// A tap must start and end while no video is showing; a begin seen earlier makes a
			// later end count.
			bool bTouchBegan7 = false;
			while (true) {
				if (!(SystemCommon.GetInstance().adManager.MaioIsShowing())) {
					if (UnityEngine.Input.touchCount > 0) {
						UnityEngine.Touch touchInfo = UnityEngine.Input.GetTouch(0);
						if (touchInfo.phase == UnityEngine.TouchPhase.Began) {
							bTouchBegan7 = true;
						} else if (bTouchBegan7 && touchInfo.phase == UnityEngine.TouchPhase.Ended) {
							break;
						}
					}
					if (UnityEngine.Application.isEditor) {
						if (UnityEngine.Input.GetMouseButtonDown(0)) {
							bTouchBegan7 = true;
						} else if (bTouchBegan7 && UnityEngine.Input.GetMouseButtonUp(0)) {
							break;
						}
					}
				}
				yield return null;
			}

			// Brings back the music saved on entry, or fades the main track out if it had been
			// off, before closing the panel and raising bAdEndTrigger.
			if (bPrevMainBGMFadeIn) {
				SoundMainFadeIn(prevMainBGM, 0.5f);
			} else {
				SoundMainFadeOut(1f);
			}
			if (bPrevSubBGMFadeIn) {
				SoundSubFadeIn(hightensionBGM, 0.5f);
			}

			yield return new WaitForSeconds(0.5f);
			eventAdControl.Close();
			eventAdControl.gameObject.SetActive(false);
			bAdEndTrigger = true;
			break;
		}
		// One extra frame before marking the change done.
		yield return null;
		bSceneChangingDone = true;
	}

    /// <summary>
    /// Times are set in the past, so the pad starts idle, with auto-pull after 5 s untouched. The
    /// paper sound can play at once, and the excitement ramp counts as already finished.
    /// </summary>
    private void PaperPullingInit()
    {
        nikukyuPhase = NikukyuPhase.Idle;
		bRightHandDown = true;
		nikukyuTouchSpeed = 0f;
		nikukyuTouchTime = Time.time - 100f;
		pullSpeedDownStartTime = Time.time;

		pullDownPos = 0f;
		pullDownSpeed = 0f;
		prevPullDownSamplingTime = -PULLDOWN_SAMPLING_INTERVAL;
		
		nonExciteTime = Time.time;
		bExcite = false;
		exciteValue = 0f;
		exciteChangeStartTime = -EXCITE_CHANGE_ACTION_DURATION;
		
		localPaperLength = 0f;

		pulldownAveSpeedStartTime = Time.time;
		pulldownAveSpeed = 0f;
		pulldownAveCount = 0;
		pulldownAveList = new List<float>(5);

		paperSoundTime = -PAPER_SOUND_INTERVAL;
    }

    /// <summary>
    /// Per frame it applies the touch to the pad and updates the pull position. It then coasts or
    /// springs back after release, draws the pad, and updates the speed average and excitement.
    /// Last it updates the level, banks paper length and adds to the lottery length.
    /// </summary>
    private void PaperPullingUpdate()
    {
		// Ended lasts a single frame, so a new press can start a stroke on the next frame.
		if (nikukyuPhase == NikukyuPhase.Ended) {
			nikukyuPhase = NikukyuPhase.Idle;
		}
		
		bool bTouch = false;
		MyTouch touch = GetMyTouch (out bTouch);
		if (bTouch) {
			// An open menu turns the touch into Canceled, which ends a pull in progress and starts
			// nothing from Idle.
			if (menuRootGo.activeInHierarchy) {
				touch.phase = MyTouch.Phase.Canceled;
			}
			switch (nikukyuPhase) {
			case NikukyuPhase.Idle:
			case NikukyuPhase.Ended:
				if (touch.phase == MyTouch.Phase.Began || touch.phase == MyTouch.Phase.Stationary || touch.phase == MyTouch.Phase.Moved) {
					Vector2 touchPos = uiCamera.ScreenToWorldPoint(touch.position);
					float minX = -NIKUKYU_RADIUS;
					float maxX = NIKUKYU_RADIUS;
					float minY = -450f;
					float maxY = -180f;
					// Hit box is x from -60 to 60 and y from -450 to -180 in UI space. Moved and
					// Stationary also start a stroke, so a finger sliding onto the pad picks it
					// up.
					if (touchPos.x >= minX && touchPos.x <= maxX && touchPos.y >= minY && touchPos.y <= maxY) {
						nikukyuPhase = NikukyuPhase.Began;
						nikukyuTouchPos = touchPos.y;
						nikukyuTouchTime = Time.time;
						prevPullDownSamplingTime = Time.time;
						prevPullDownPos = pullDownPos;
						// Paper sound only when the paper is already moving at 0.2 or more, 2 s
						// apart, and only in the quiet room, not while awake or in high tension.
						if (pullDownSpeed >= 0.2f && Time.time - paperSoundTime >= PAPER_SOUND_INTERVAL) {
							bool bWakeUp = bExcite || ((Time.time - wakeupStartTime) < WAKEUP_DURATION);
							if (!bWakeUp && !refUgd.playerData.bHightension) {
								gameSESource.PlayOneShot(sePaper);
								paperSoundTime = Time.time;
							}
						}
					}
				}
				break;
			case NikukyuPhase.Began:
			case NikukyuPhase.Stationary:
			case NikukyuPhase.Drag:
					Vector2 touchPos2 = uiCamera.ScreenToWorldPoint(touch.position);
					// Finger speed in pull units per second is the downward move divided by 150 *
					// deltaTime. 5 units down in a 1/60 s frame gives 5 / 2.5 = 2, and the clamp
					// to 0 through 4 makes upward motion 0.
					float curSpeed = Mathf.Clamp((nikukyuTouchPos - touchPos2.y) / (NIKUKYU_SLIDE_LENGTH * Time.deltaTime), 0f, PULLDOWN_SPEED_MAX);
					// A rise applies at once and restarts the 0.25 s timer; a drop applies only
					// after the timer has run.
					if (nikukyuTouchSpeed > curSpeed) {
						if (Time.time - pullSpeedDownStartTime >= PULL_SPEED_DOWN_DELAY) {
							nikukyuTouchSpeed = curSpeed;
						}
					} else {
						nikukyuTouchSpeed = curSpeed;
						pullSpeedDownStartTime = Time.time;
					}
					nikukyuTouchPos = touchPos2.y;

					// anim2Pos is the share of the down stroke done. Reaching 1 hands over to
					// Return with the overshoot carried: at speed 2 with pos 0.93, sample is
					// 0.0167 and the return starts at about 0.933.
					float pos = pullDownPos + nikukyuTouchSpeed * Time.deltaTime; 
					float returnLimitPos = NIKUKYU_RETURN_POS;
					float anim2Pos = pos / returnLimitPos;
					if (anim2Pos >= 1f) {
						// sample is the overshoot past the stroke end divided by speed, close to
						// the time already spent past it.
						float sample = (anim2Pos - 1f) / nikukyuTouchSpeed;

						pullDownSpeed = nikukyuTouchSpeed;
						nikukyuPhase = NikukyuPhase.Return;
						nikukyuReturnSpeed = Mathf.Max(pullDownSpeed, NIKUKYU_RETURN_SPEED_MIN);
						pullDownPos = Mathf.Min(NIKUKYU_RETURN_POS + (sample * nikukyuReturnSpeed), 1f);
						prevPullDownSamplingTime = Time.time;
					} else {
						// zenryou equals pos here, so the pad only moves forward; a slower finger
						// cannot pull it back up.
						float zenryou = Mathf.Lerp(0f, returnLimitPos, anim2Pos);
						if (pullDownPos < zenryou) {
							pullDownPos = zenryou;
						}
						
						// Began, Ended and Canceled all go to the default branch, which ends the
						// stroke.
						switch (touch.phase)
						{
						case MyTouch.Phase.Stationary:
							nikukyuPhase = NikukyuPhase.Stationary;
							break;
						case MyTouch.Phase.Moved:
							nikukyuPhase = NikukyuPhase.Drag;
							break;
						default:
							nikukyuPhase = NikukyuPhase.Ended;
							break;
						}
					}
					break;
			}
		}

		// True when the pad has not been pressed for 5 s; it turns on auto-pull, stops lottery
		// length from growing and resets excitement.
		bool bTouchIdle = ((Time.time - nikukyuTouchTime) >= 5f);

		if (nikukyuPhase != NikukyuPhase.Return) {
		switch (nikukyuPhase) {
		case NikukyuPhase.Idle:
		case NikukyuPhase.Ended:
			// A released pad coasts under BRAKE: this frame moves dt * (v - 0.5 * BRAKE * dt),
			// never backward.
			float curPos = (pullDownPos + Mathf.Max(Time.deltaTime * (pullDownSpeed - 0.5f * PULLDOWN_BRAKE * Time.deltaTime), 0f));
			if (curPos >= NIKUKYU_RETURN_POS) {
				// If coasting would pass 0.9 this frame, solve 0.9 = pos + v*t - 1.5*t^2 for the
				// crossing time t and start Return from that moment with the speed reduced by
				// BRAKE * t. At pos 0.85 and v 1, t is about 0.054 s.
				float s2 = Mathf.Sqrt(pullDownSpeed*pullDownSpeed + 2f*PULLDOWN_BRAKE*(pullDownPos - NIKUKYU_RETURN_POS));
				float root1 = (-pullDownSpeed + s2) / -PULLDOWN_BRAKE;
				float root2 = (-pullDownSpeed - s2) / -PULLDOWN_BRAKE;
				float sample = (root1 >= 0f ? root1 : root2);
				prevPullDownSamplingTime = (Time.time - Time.deltaTime) + sample;
				pullDownSpeed = Mathf.Max(pullDownSpeed - PULLDOWN_BRAKE * sample, 0f);
				nikukyuPhase = NikukyuPhase.Return;
				nikukyuReturnSpeed = Mathf.Max(pullDownSpeed, NIKUKYU_RETURN_SPEED_MIN);
				pullDownPos = Mathf.Min(NIKUKYU_RETURN_POS + ((Time.time - prevPullDownSamplingTime) * nikukyuReturnSpeed), 1f);
			} else {
				pullDownPos = Mathf.Min(curPos, NIKUKYU_RETURN_POS);
			
				// Otherwise speed moves by BRAKE per second toward a floor. The floor is 0
				// normally and 4 when idle and awake, so from rest auto-pull reaches top speed in
				// about 1.33 s.
				float min = 0f;
				if (bTouchIdle && !bSleeping) {
					min = PULLDOWN_IDLE_SPEED_MAG;
				}
				if (pullDownSpeed >= min) {
					pullDownSpeed = Mathf.Max(pullDownSpeed - PULLDOWN_BRAKE * Time.deltaTime, min);
				} else {
					pullDownSpeed = Mathf.Min(pullDownSpeed + PULLDOWN_BRAKE * Time.deltaTime, min);
				}
			}
			break;
		case NikukyuPhase.Began:
		case NikukyuPhase.Stationary:
		case NikukyuPhase.Drag:
			// While held, speed is measured from position change over each window of at least 0.25
			// s and capped at 4; this measured speed is what coasting uses after release.
			if (Time.time - prevPullDownSamplingTime >= PULLDOWN_SAMPLING_INTERVAL) {
				float diffTime = Time.time - prevPullDownSamplingTime;
				pullDownSpeed = Mathf.Min((pullDownPos - prevPullDownPos) / diffTime, PULLDOWN_SPEED_MAX);
				prevPullDownSamplingTime = Time.time;
				prevPullDownPos = pullDownPos;
			}
			break;
		}
		}

		// Return lasts (1 - 0.9) / returnSpeed, for example 0.05 s at speed 2. Any time left over
		// is used to coast the next stroke from 0, and the pulling hand alternates.
		if (nikukyuPhase == NikukyuPhase.Return) {
			float diffTime = Time.time - prevPullDownSamplingTime;
			float zenpanTime = (1f - NIKUKYU_RETURN_POS) / nikukyuReturnSpeed;
			if (diffTime >= zenpanTime) {
				nikukyuPhase = NikukyuPhase.Idle;
				// hanpanTime is time past the return, used to place the new stroke with the same
				// braked motion as coasting.
				float hanpanTime = diffTime - zenpanTime;
				pullDownPos = Mathf.Min(Mathf.Max(hanpanTime * (pullDownSpeed - 0.5f * PULLDOWN_BRAKE * hanpanTime), 0f), NIKUKYU_RETURN_POS);
				pullDownSpeed = Mathf.Max(pullDownSpeed - (PULLDOWN_BRAKE * hanpanTime), 0f);
				bRightHandDown = !bRightHandDown;
			} else {
				pullDownPos = Mathf.Min(NIKUKYU_RETURN_POS + (nikukyuReturnSpeed * diffTime), 1f);
			}
		}
		
		// Awake and touched within 5 s, the pad follows the pull at alpha 0.25. When idle it rests
		// at full alpha, and while asleep it sits at y -360 with the arrow and target marker
		// hidden.
		if (!bSleeping) {
			if (!bTouchIdle) {
				if (nikukyuPhase != NikukyuPhase.Return) {
					float anim1Pos = (pullDownPos / NIKUKYU_RETURN_POS);
					float nikukyuY = Mathf.Lerp(NIKUKYU_ORG_Y, NIKUKYU_ORG_Y - NIKUKYU_SLIDE_LENGTH, anim1Pos);
					nikukyuGo.transform.localPosition = new Vector3(0f, nikukyuY, 0f);
					nikukyuGo.transform.localScale = Vector3.one;
				} else {
					// During return the pad moves back up. Its scale dips to 0.3 halfway, since
					// |cos(pi * t)| is 0 at t 0.5, and returns to 1 at the end.
					float anim3Pos = (pullDownPos - NIKUKYU_RETURN_POS) / (1f - NIKUKYU_RETURN_POS);
					float nikukyuY = Mathf.Lerp(NIKUKYU_ORG_Y - NIKUKYU_SLIDE_LENGTH, NIKUKYU_ORG_Y, anim3Pos);
					float cosMag = Mathf.Abs(Mathf.Cos(Mathf.PI * anim3Pos));
					float nikukyuScale = Mathf.Lerp(0.3f, 1f, cosMag);
					nikukyuGo.transform.localPosition = new Vector3(0f, nikukyuY, 0f);
					nikukyuGo.transform.localScale = new Vector3(nikukyuScale, nikukyuScale, nikukyuScale);
				}
				nikukyuRe.color = new Color(1f, 1f, 1f, 0.25f);
				arrowRe.color = new Color(1f, 1f, 1f, 0.25f);
			} else {
				nikukyuGo.transform.localPosition = new Vector3(0f, NIKUKYU_ORG_Y, 0f);
				nikukyuGo.transform.localScale = Vector3.one;
				nikukyuRe.color = new Color(1f, 1f, 1f, 1f);
				arrowRe.color = new Color(1f, 1f, 1f, 1f);
			}
			
			Color targetMarkerColor = targetMarkerRe.color;
			targetMarkerColor.a = 1f;
			targetMarkerRe.color = targetMarkerColor;
		} else {
			nikukyuGo.transform.localPosition = new Vector3(0f, -360f, 0f);
			nikukyuGo.transform.localScale = Vector3.one;
			nikukyuRe.color = new Color(1f, 1f, 1f, 1f);
			arrowRe.color = new Color(1f, 1f, 1f, 0f);
			
			Color targetMarkerColor = targetMarkerRe.color;
			targetMarkerColor.a = 0f;
			targetMarkerRe.color = targetMarkerColor;
		}

		// Closes a 1 s window and appends its average to the rolling list, keeping five; the frame
		// that closes a window adds no sample.
		if (Time.time - pulldownAveSpeedStartTime >= PULLDOWN_AVE_SAMP_DURATION) {
			// If no frames were counted in the window, the average is 0. The result then goes into
			// the five-entry rolling list.
			float aveSpeed = (pulldownAveCount > 0 ? pulldownAveSpeed / pulldownAveCount : 0f);
			if (pulldownAveList.Count >= 5) {
				pulldownAveList.RemoveAt(0);
			}
			pulldownAveList.Add(aveSpeed);
			pulldownAveSpeedStartTime = Time.time;
			pulldownAveSpeed = 0f;
			pulldownAveCount = 0;
		} else {
			pulldownAveSpeed += pullDownSpeed;
			pulldownAveCount += 1;
		}
		
		// Passed to the cat with exciteValue. The current stroke maps to 0 through 0.5, plus 0.5
		// when bRightHandDown is false, so pos 0.6 gives 0.3 or 0.8.
		float upPercentage = 0.5f * pullDownPos;
		if (!bRightHandDown) {
			upPercentage += 0.5f;
		}
		
		float ave = 0f;
		for (int i = 0; i < pulldownAveList.Count; i++) {
			ave += pulldownAveList[i];
		}
		if (pulldownAveList.Count > 0) {
			ave /= pulldownAveList.Count;
		}

		// Excitement needs recent touch and an average of the last five windows of at least 1.5;
		// either failing restarts the 5 s count.
		if (bTouchIdle || ave < 1.5f) {
			nonExciteTime = Time.time;
		}
		float duration = Time.time - nonExciteTime;

		if (duration > EXCITE_ENABLE_DURATION) {
			if (!bExcite) {
				bExcite = true;
				exciteChangeStartTime = Time.time;
				exciteActionStartValue = exciteValue;
				// Ramp time scales with the distance left, so a fresh change from 0.4 to 1 takes
				// 0.9 s.
				exciteActionDuration = (1f - exciteValue) / EXCITE_ACTION_SPEED;
			}
			if (Time.time - exciteChangeStartTime < exciteActionDuration) {
				float rate = Mathf.Clamp01((Time.time - exciteChangeStartTime) / exciteActionDuration);
				exciteValue = Mathf.Lerp(exciteActionStartValue, 1f, rate);
			} else {
				exciteValue = 1f;
			}
		} else {
			if (bExcite) {
				bExcite = false;
				exciteChangeStartTime = Time.time;
				exciteActionStartValue = exciteValue;
				exciteActionDuration = exciteValue / EXCITE_ACTION_SPEED;
			}
			if (Time.time - exciteChangeStartTime < exciteActionDuration) {
				float rate = Mathf.Clamp01((Time.time - exciteChangeStartTime) / exciteActionDuration);
				exciteValue = Mathf.Lerp(exciteActionStartValue, 0f, rate);
			} else {
				exciteValue = 0f;
			}
		}
		mainCatControl.SetParam(exciteValue, upPercentage);
		
		// The level is re-derived from total length every frame. A change is saved, and a message
		// appears only for levels above 1.
		GameHelper.PlLvInfo plLvInfo = GameHelper.GetPlLvInfoFast(refUgd.playerData.nekoLevel, refUgd.playerData.paperLength);
		if (refUgd.playerData.nekoLevel != plLvInfo.level) {
			refUgd.playerData.nekoLevel = plLvInfo.level;
			
			if (refUgd.playerData.nekoLevel > 1) {
                LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
				string text = "<color=yellow>" + dic.GetText("CatSkillUp") + "</color>";
				InfoTextEntry(text, INFOTEXT_IMPORTANT_DISP_DURATION);
			}
		}
		
		UserGameDataHelper ugdh = SystemCommon.GetInstance().ugdHelper;
	
		// Paper rate is the level's speedMax times speed / 4, plus the friend speed. speedMax 2 at
		// pull speed 2 gives 1 plus the friend part per second.
		float paperSpeedRate = (pullDownSpeed / PULLDOWN_SPEED_MAX);
		float plusLengthSpeed = (plLvInfo.speedMax * paperSpeedRate);
		float friendPaperSpeed = GameHelper.GetFriendPaperSpeed(ugdh.friends.Count);
		
		float totalSpeed = plusLengthSpeed + friendPaperSpeed;
		
		// wakeupV drives the visual launch speed, capped at 5. realV feeds the lottery uncapped,
		// and both are multiplied by 10 in high tension; the friend speed adds paper but not
		// lottery length.
		float wakeupV = plusLengthSpeed;
		float realV = plusLengthSpeed;
		if (refUgd.playerData.bHightension) {
			wakeupV = plusLengthSpeed * HIGHTENSION_PAPER_SPEED_MAGNIFICATION;
			realV = plusLengthSpeed * HIGHTENSION_PAPER_SPEED_MAGNIFICATION;
		}

		wakeupV = Mathf.Min(wakeupV, PAPER_VISUAL_SPEED_MAX);

		// In high tension at speed 2 or more, the launch angle turns at 360 degrees per second up
		// to 178; otherwise it returns to 0 at the same rate.
		float launchAngle = paperControl.launchAngle;
		if (!refUgd.playerData.bHightension || pullDownSpeed < 2f) {
			launchAngle = Mathf.Max(launchAngle - 180f * Time.deltaTime / 0.5f, 0f);	//	0.5s
		} else {
			launchAngle = Mathf.Min(launchAngle + 180f * Time.deltaTime / 0.5f, 178f);	//	0.5s
		}
		paperControl.launchAngle = launchAngle;
		paperControl.launchSpeed = wakeupV;

		// Banks whole units: 2.7 adds 2 to paperLength, keeps 0.7 and stamps latestPullDateBin,
		// which ResumeGame and DirectorInit measure away time from.
		localPaperLength += totalSpeed * Time.deltaTime;
		if (localPaperLength >= LOTTERY_PAPER_UNIT_LENGTH) {
			int addPaperLength = Mathf.FloorToInt(localPaperLength);
			localPaperLength -= addPaperLength;
			refUgd.playerData.paperLength += (ulong)addPaperLength;
			refUgd.playerData.latestPullDateBin = System.DateTime.Now.ToBinary();
			
			LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("achivement");
			ulong reachedLength = SystemCommon.GetInstance().ugdHelper.CheckAchievementPaperLength(refUgd.playerData.paperLength);
			if (reachedLength > 0) {
				string text = "<color=yellow>" + string.Format(dic.GetText("paperLength"), reachedLength.ToString()) + "</color>";
				InfoTextEntry(text, INFOTEXT_IMPORTANT_DISP_DURATION);
			}
		}

		// Lottery length grows only with a pad touch in the last 5 s, so auto-pulling adds paper
		// but no items.
		if (!bTouchIdle) {
			lotteryPaperLength += realV * Time.deltaTime;
		}
	}

    /// <summary>
    /// Fills slots from the lowest digit, leaving slots 3, 7 and so on enabled without a digit as
    /// separators. Once the digits run out the remaining slots hide, but at least one digit shows,
    /// so 0 reads as 0.
    /// </summary>
    private void UpdatePaperLengthDisplay(ulong length)
    {
		int digitCount = 0;
		for (int i = 0; i < lengthDigits.Length; i++) {
			if (length == 0 && digitCount > 0) {
				lengthDigits[i].enabled = false;
				lengthDigitsShadow[i].enabled = false;
			} else {
				lengthDigits[i].enabled = true;
				lengthDigitsShadow[i].enabled = true;
				// For 12345, slots 0 to 2 show 5, 4 and 3, slot 3 is a separator, slots 4 and 5
				// show 2 and 1, and the rest hide. For 123, slot 3 hides because the digits ran
				// out first.
				if ((i+1) % 4 != 0) {
					int digit = (int)(length % 10);
					lengthDigits[i].sprite = digits[digit];
					lengthDigitsShadow[i].sprite = digits[digit];
					length /= 10;
					digitCount++;
				}
			}
		}
    }

	/// <summary>
	/// Creates the per-image free queues and fills the order pool with 50 distinct sorting orders.
	/// </summary>
	private void ItemImageObjInit()
	{
		freeItemImageGoList = new Queue<GameObject>[(int)ItemImageID.Last];
		for (int i = 0; i < (int)ItemImageID.Last; i++) {
			freeItemImageGoList[i] = new Queue<GameObject>();
		}
		freeItemImageObjs = new Queue<ItemImageObj>();
		itemImageObjs = new List<ItemImageObj>();
		removeItemImageObjs = new Queue<ItemImageObj>();

		bBonusAppeared = false;

		// Orders are five apart from 100, and CatchEff.SetOrder applies them to each live image.
		itemImageOrders = new Queue<int>(ITEM_IMAGE_NUM_MAX);
		for (int i = 0; i < ITEM_IMAGE_NUM_MAX; i++) {
			itemImageOrders.Enqueue(i * 5 + 100);
		}
	}

	/// <summary>
	/// Reuses a pooled image of the same kind or creates one with an "eff" child placed 100 below.
	/// It borrows a sorting order, randomises sway and fall speed, and spawns at y 590. The order
	/// pool must not be empty; LotteryUpdate checks this before calling.
	/// </summary>
	private ItemImageObj ItemImageObjEntry(Lottery.LotInfo lotInfo, int num)
	{
		int itemImageId = 0;
		if (lotInfo.presentId > GameDef.PresentID.NonBox) {
			// Image IDs: present boxes occupy 0-2 (presentId - 1), and items follow from 3 (itemId
			// + 2), matching the ItemImageID order. A NonBox present shows its item.
			itemImageId = (int)lotInfo.presentId - 1;
		} else {
			itemImageId = 3 + (int)lotInfo.itemId - 1;
		}

		// A reused image keeps the eff child made when it was first created and finds it by that
		// name.
		GameObject newGo = null;
		GameObject newEffGo = null;
		if (freeItemImageGoList[itemImageId].Count > 0) {
			newGo = freeItemImageGoList[itemImageId].Dequeue();
			newEffGo = newGo.transform.FindChild ("eff").gameObject;
		} else {
			newGo = GameObject.Instantiate<GameObject>(itemImagePrefabs[itemImageId]);
			
			newEffGo = GameObject.Instantiate<GameObject>(itemImageEffPrefab);

			newEffGo.name = "eff";
			newEffGo.transform.parent = newGo.transform;
			newEffGo.transform.localPosition = new Vector3(0, -100f, 0);
			newEffGo.transform.localScale = new Vector3(1f, 1f, 1f);
			newEffGo.SetActive(true);
		}
		
		newGo.transform.parent = imageRoot;
		newGo.transform.localScale = Vector3.one;
		newGo.SetActive(true);

		// The order is returned to the pool in ItemImageObjRelease.
		int order = itemImageOrders.Dequeue();
		CatchEff catchEff = newGo.GetComponent<CatchEff>();
		catchEff.SetOrder(order);

		ItemImageObj obj;
		if (freeItemImageObjs.Count > 0) {
			obj = freeItemImageObjs.Dequeue();
		} else {
			obj = new ItemImageObj();
		}
		obj.itemImageGo = newGo;
		obj.lotInfo = lotInfo;
		obj.inTarget = false;
		obj.itemImageId = itemImageId;
		obj.num = num;
		obj.xAmpDeg = UnityEngine.Random.Range(-180f, 180f);
		obj.xAmplitude = UnityEngine.Random.Range(ITEM_AMP_MIN, ITEM_AMP_MAX);
		obj.xAmpSpeed = UnityEngine.Random.Range(ITEM_AMP_SPEED_MIN, ITEM_AMP_SPEED_MAX);
		obj.ySpeed = -UnityEngine.Random.Range(ITEM_Y_SPEED_MIN, ITEM_Y_SPEED_MAX);
		obj.effGo = newEffGo;
		obj.effRe = newEffGo.GetComponent<SpriteRenderer>();
		obj.effAnim = newEffGo.GetComponent<Animator>();
		obj.effOn = false;
		obj.effRe.enabled = false;
		
		// The start x range widens by the sway amplitude; amplitude 100 gives x from -169.3 to
		// 169.3.
		float posX = UnityEngine.Random.Range(-69.333336f - obj.xAmplitude, 69.333336f + obj.xAmplitude);
		newGo.transform.position = new Vector3(posX, ITEM_ENTRY_START_Y, 0f);
		
		obj.xSpeed = 0f;
		obj.linerPos = new Vector3(posX, ITEM_ENTRY_START_Y, 0f);

		itemImageObjs.Add(obj);

		// Marks that a bonus is on screen so the next draws pass true to Draw.
		if (lotInfo.bonusId != Lottery.BonusID.None) {
			bBonusAppeared = true;
		}

		return obj;
	}

	/// <summary>
	/// Returns the sorting order, parks the object under disableObjects in its per-image queue, and
	/// clears the bonus flag if this image carried a bonus.
	/// </summary>
	private void ItemImageObjRelease(ItemImageObj itemObj)
	{
		if (itemObj.lotInfo.bonusId != Lottery.BonusID.None) {
			bBonusAppeared = false;
		}

		CatchEff catchEff = itemObj.itemImageGo.GetComponent<CatchEff>();
		itemImageOrders.Enqueue(catchEff.order);
		itemObj.itemImageGo.SetActive(false);
		itemObj.itemImageGo.transform.parent = disableObjects;
		freeItemImageGoList[itemObj.itemImageId].Enqueue(itemObj.itemImageGo);
		freeItemImageObjs.Enqueue(itemObj);
		itemImageObjs.Remove(itemObj);
	}

	/// <summary>
	/// Moves each live image down its path with a cosine sway. It catches images inside the target
	/// circle, drops those past the bottom, and shrinks caught ones into the pad.
	/// </summary>
	private void ItemImageObjUpdate()
	{
		float speedRate = Mathf.Clamp01(pullDownSpeed / PULLDOWN_SPEED_MAX);
		float maxYSpeedMag = Mathf.Lerp(1f, ITEM_SPEED_MAG_MAX, speedRate);

		//	catch
		foreach (ItemImageObj itemObj in itemImageObjs) {
			if (!itemObj.inTarget) {
				itemObj.xAmpDeg += itemObj.xAmpSpeed * Time.deltaTime;
				while (itemObj.xAmpDeg < -180f) itemObj.xAmpDeg += 360f;
				while (itemObj.xAmpDeg > 180f) itemObj.xAmpDeg -= 360f;
				// Near the pad items slow down: r is distance / 500 clamped to 1, and the factor
				// lerps from maxYSpeedMag at the pad to 1 using r squared. At top speed, 250 units
				// away gives 0.2 + 0.8 * 0.25 = 0.4.
				float distY = Mathf.Abs(itemObj.itemImageGo.transform.position.y - NIKUKYU_ORG_Y);
				float r = Mathf.Clamp01(distY / 500f);
				float rpow = r * r;
				float ySpeedMag = Mathf.Lerp(maxYSpeedMag, 1f, rpow);
				itemObj.linerPos = itemObj.linerPos + 
					new Vector3(itemObj.xSpeed * Time.deltaTime, 
					            itemObj.ySpeed * ySpeedMag * Time.deltaTime, 
					            0f);
				// The catch test uses the drawn position including sway, as of the last frame.
				if (Vector2.Distance(itemObj.itemImageGo.transform.position,
				                     new Vector2(0f, NIKUKYU_ORG_Y)) <= TARGET_RADIUS) {
					itemObj.inTarget = true;
					itemObj.inTargetTime = Time.time;
					itemObj.linerPos = itemObj.itemImageGo.transform.position;
					itemObj.effRe.enabled = false;
					itemObj.effOn = false;
					ItemImageCatch(itemObj);
				} else if (itemObj.itemImageGo.transform.position.y <= ITEM_ENTRY_END_Y) {
					if (itemObj.lotInfo.bonusId != Lottery.BonusID.None) {
						bonusEntryCount++;
						if (bonusEntryCount > 3) {
							bonusEntryCount = 0;
							SystemCommon.GetInstance().lottery.NextBonus();
						}
					}
					removeItemImageObjs.Enqueue(itemObj);
				} else {
					// The sway phase advances by xAmpSpeed degrees per second and wraps to -180
					// through 180; the drawn x is linerPos.x plus cos(phase) * amplitude.
					float dispXdiff = Mathf.Cos(Mathf.Deg2Rad * itemObj.xAmpDeg) * itemObj.xAmplitude;
					itemObj.itemImageGo.transform.position = itemObj.linerPos + new Vector3 (dispXdiff, 0f, 0f);
					// Shine strength is speedRate times (1 - r squared), so it is strongest for
					// items near the pad while pulling fast. At 0.01 and above it shows with alpha
					// 0.8 times that and animation speed from 0.1 to 2.
					float shineSpeedRatio = speedRate * (1f - rpow);
					if (shineSpeedRatio < 0.01f && itemObj.effOn) {
						itemObj.effRe.enabled = false;
						itemObj.effOn = false;
					} else if (shineSpeedRatio >= 0.01f && !itemObj.effOn) {
						itemObj.effRe.enabled = true;
						itemObj.effOn = true;
					}
					if (shineSpeedRatio >= 0.01f) {
						float shineAlpha = shineSpeedRatio * 0.8f;
						Color color = itemObj.effRe.color;
						color.a = shineAlpha;
						itemObj.effRe.color = color;
						float shineSpeed = Mathf.Lerp(0.1f, 2f, shineSpeedRatio);
						itemObj.effAnim.speed = shineSpeed;
					} else {
						Color color = itemObj.effRe.color;
						if (color.a > 0) {
							float a = Mathf.Max(0f, color.a - 1f * Time.deltaTime);
							color.a = a;
							itemObj.effRe.color = color;
						}
					}
				}
			} else {
				// A caught item shrinks to 0 while sliding from the catch point to the pad over
				// 0.5 s, then is released.
				float catchRate = (Time.time - itemObj.inTargetTime) / 0.5f;
				if (catchRate >= 1f) {
					removeItemImageObjs.Enqueue(itemObj);
				} else {
					float elapsed = Mathf.Clamp01(catchRate);
					float scaleRate = 1f - elapsed;
					itemObj.itemImageGo.transform.localScale = 
						new Vector3(scaleRate, scaleRate, scaleRate);
					itemObj.itemImageGo.transform.position = 
						Vector3.Lerp(itemObj.linerPos, new Vector3(0f, NIKUKYU_ORG_Y, 0f), elapsed);
				}
			}
		}
		// Released after the loop, since releasing removes from the list being walked.
		while (removeItemImageObjs.Count > 0) {
			ItemImageObj obj = removeItemImageObjs.Dequeue();
			ItemImageObjRelease(obj);
		}
		
	}

	/// <summary>
	/// Adds the items, launches catch sprites, plays a sound and posts a line. It then checks
	/// achievements, draws ahead for the next lottery, and starts, counts down or ends high
	/// tension.
	/// </summary>
	private void ItemImageCatch(ItemImageObj itemObj)
	{
		UserGameDataHelper ugdh = SystemCommon.GetInstance().ugdHelper;

		UserGameData.ItemData itemData = ugdh.AddItems(itemObj.lotInfo.itemId, itemObj.num);
		dreamControl.SetItemCount(itemObj.lotInfo.itemId, itemData.count);
		CatchItemEntry((int)itemObj.lotInfo.itemId, itemObj.num);
		gameSESource.PlayOneShot(seSuck);
		LocalizeDictionary itemNameDic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("itemName");
		string itemNameKey = GameDef.itemNameKey[(int)itemObj.lotInfo.itemId - 1];

		string text = "<color=white>" + itemNameDic.GetText(itemNameKey) + " +" + itemObj.num + "</color>";
		InfoTextEntry(text, INFOTEXT_DISP_DURATION);

		// A reached count of 1 is shown as a first-item message, and higher counts as a count
		// milestone.
		int reachedCount = ugdh.CheckAchievementItem(itemAchievementTypeTable[itemData.id-1], itemData.count);
		if (reachedCount > 0) {
			LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("achivement");
			string achiText;
			if (reachedCount == 1) {
				achiText = "<color=yellow>" + string.Format(dic.GetText("firstItem"), itemNameDic.GetText(itemNameKey)) + "</color>";
			} else {
				achiText = "<color=yellow>" + string.Format(dic.GetText("itemNum"), itemNameDic.GetText(itemNameKey), reachedCount.ToString()) + "</color>";
			}
			InfoTextEntry(achiText, INFOTEXT_IMPORTANT_DISP_DURATION);
		}
		
		// Draws the next lot now so InformMouseCheck can react at catch time; LotteryUpdate uses
		// this lot instead of drawing again.
		if (!bItemPreOrder) {
			preOrderItemInfo = SystemCommon.GetInstance().lottery.Draw(refUgd.playerData.bHightension || bBonusAppeared);
			bItemPreOrder = true;
			//	holydayとかをみて通知アイテム取得
            InformMouseCheck(preOrderItemInfo);
		}
		
		// A bonus item caught while already in high tension is consumed and cleared, so it does
		// not restart the bonus.
		if (refUgd.playerData.bHightension && itemObj.lotInfo.bonusId != Lottery.BonusID.None) {        
            SystemCommon.GetInstance().lottery.ConsumeBonus();
			itemObj.lotInfo.bonusId = Lottery.BonusID.None;
		}

		// A new bonus turns on high tension and clears any trip and friend result. BIG lasts 30
		// catches and rolls for a trip; any other bonus lasts 10. The countdown below includes
		// this catch.
		if (itemObj.lotInfo.bonusId != Lottery.BonusID.None) {
			refUgd.playerData.bHightension = true;
			SystemCommon.GetInstance().lottery.ConsumeBonus();
			refUgd.playerData.tripId = 0;
			refUgd.playerData.tripCatId = 0;
			refUgd.playerData.bBecomeFriend = false;
			if (itemObj.lotInfo.bonusId == Lottery.BonusID.BIG) {
				refUgd.playerData.hightensionItemCount = BIG_ITEM_NUM;
				float tripIndexRand = UnityEngine.Random.Range(0f, 1f);
				float rate = TRIP_NONE_WEIGHT;
				// Players under PREFERENTIOAL_DURATION of play with at most two friends get a roll
				// of 1, which passes every threshold, so they travel and meet the trip's cat if it
				// is not a friend yet.
				if (refUgd.playerData.totalPlayTime < GameDef.PREFERENTIOAL_DURATION &&
					ugdh.friends.Count <= 2)
				{
					tripIndexRand = 1f;
				}
				if (tripIndexRand >= rate) {
					// Takes the tripIndex-th unlocked location in enumeration order; with no
					// locations nothing matches and tripId stays 0, so no trip.
					int tripIndex = UnityEngine.Random.Range(0, ugdh.locations.Count);
					int index = 0;
					foreach (KeyValuePair<int, UserGameData.LocationData> pair in ugdh.locations) {
						if (tripIndex == index) {
							refUgd.playerData.tripId = (int)pair.Value.id;
							break;
						}
						index++;
					}
					rate += TRIP_NONE_FRIEND_WEIGHT;
					if (tripIndexRand >= rate) {
						Trip.TripInfo tripInfo = Trip.GetTripInfo((GameDef.TripID)refUgd.playerData.tripId);
						if (tripInfo.friend != GameDef.CatID.None && !ugdh.friends.ContainsKey((int)tripInfo.friend)) {
							refUgd.playerData.tripCatId = (int)tripInfo.friend;
							rate += TRIP_NOT_BECOME_FRIEND_WEIGHT;
							if (tripIndexRand >= rate) {
								refUgd.playerData.bBecomeFriend = true;
							}
						}
					}
				}
			} else {
				refUgd.playerData.hightensionItemCount = REG_ITEM_NUM;
			}
			// DirectorUpdate resolves the stored ad only after any trip is done.
			refUgd.playerData.presentAd = (int)itemObj.lotInfo.adId;
		}
			
		// When the countdown reaches 0 the bonus ends: the count is tallied, the next bonus is
		// drawn and the sub track fades. The location count rises and a joined cat becomes a
		// friend, with their messages stocked to show when play unpauses after the trip or ad.
		if (refUgd.playerData.bHightension) {
			refUgd.playerData.hightensionItemCount--;
			if (refUgd.playerData.hightensionItemCount <= 0) {
				refUgd.playerData.hightensionCount++;
				bonusEntryCount = 0;
				SystemCommon.GetInstance().lottery.NextBonus();
				refUgd.playerData.bHightension = false;
				SoundSubFadeOut(0.5f);
				
				// A location count of 0 before this increment posts the new-location message.
				if (refUgd.playerData.tripId != 0) {
					if (ugdh.locations[refUgd.playerData.tripId].count == 0) {
						LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
						string text2 = "<color=orange>" + dic.GetText("AddLocation") + "</color>";
						InfoTextStock(text2, INFOTEXT_IMPORTANT_DISP_DURATION);
					}
					// Stops the counter at int.MaxValue instead of letting it wrap.
					if (ugdh.locations[refUgd.playerData.tripId].count < int.MaxValue) {
						ugdh.locations[refUgd.playerData.tripId].count++;
					}
				}

				// bBecomeFriend is only set when the trip's cat was not a friend at roll time.
				if (refUgd.playerData.bBecomeFriend) {
					LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
					UserGameData.FriendData fd = new UserGameData.FriendData();
					Trip.TripInfo tripInfo = Trip.GetTripInfo((GameDef.TripID)refUgd.playerData.tripId);
					fd.id = (int)tripInfo.friend;
					ugdh.friends.Add(fd.id, fd);
					string text2 = "<color=orange>" + dic.GetText("AddFriends") + "</color>";
					InfoTextStock(text2, INFOTEXT_IMPORTANT_DISP_DURATION);
				}
			}
		}
	}

    /// <summary>
    /// informMouse.AddMouse is called with probability rate. The rate is 0 in high tension. For an
    /// item lot with bonusGame set, it rises from 0.1 four games before bonusGame to 0.5 at or past
    /// it; otherwise any present gives 0.4.
    /// </summary>
    private void InformMouseCheck(Lottery.LotInfo lotInfo)
    {
        
		//	マウス取得
		if (refUgd.playerData.bHightension)
        {
			return;
		}

		// With bonusGame 20 and gameCounter 18, bonusRest is 2 and the rate is 0.3; a rest above 4
		// gives 0 unless the present check applies.
		float rate = 0f;
		if (lotInfo.itemId != GameDef.ItemID.None && refUgd.playerData.bonusGame >= 0) {
            int bonusRest = refUgd.playerData.bonusGame - refUgd.playerData.gameCounter;
            if (bonusRest <= 4)
            {
                if (bonusRest <= 0)
                {
                    rate = 0.5f;
                }
                else if (bonusRest == 1)
                {
                    rate = 0.4f;
                }
                else if (bonusRest == 2)
                {
                    rate = 0.3f;
                }
                else if (bonusRest == 3)
                {
                    rate = 0.2f;
                }
                else if (bonusRest == 4)
                {
                    rate = 0.1f;
                }
            }
		}
		// holidayの場合
		if (rate == 0f && lotInfo.presentId != GameDef.PresentID.None) {
			rate = 0.4f;
		}

		// One uniform roll in 0 to 1 per checked lot.
		float mouseRand = UnityEngine.Random.Range(0f, 1f);
		if (mouseRand < rate) {
            informMouse.AddMouse();
		}
	}

	/// <summary>
	/// Empty lists and pools; catch sprites are created on demand in CatchItemEntry.
	/// </summary>
	private void CatchItemEffInit()
	{
		catchItemObjs = new List<CatchItemObj>();
		freeCatchItemObjs = new Queue<CatchItemObj>();
		freeCatchItemGos = new Queue<GameObject>();
		removeCatchItemObjs = new Queue<CatchItemObj>();
	}

	/// <summary>
	/// Launches one sprite per caught item, so a catch of 10 shows 10. Each starts hidden at the
	/// pad, flies up at 600 to 1000 with up to 80 sideways, and appears 0.5 s plus 0.2 s per index
	/// later.
	/// </summary>
	private void CatchItemEntry(int itemId, int num)
	{
		for (int i = 0; i < num; i++) {
			GameObject catchItemGo = null;
			if (freeCatchItemGos.Count > 0) {
				catchItemGo = freeCatchItemGos.Dequeue();
			} else {
				catchItemGo = GameObject.Instantiate<GameObject>(catchEffPrefab);
			}

            catchItemGo.transform.parent = catchEffRoot;
			catchItemGo.transform.position = new Vector3(0f, NIKUKYU_ORG_Y, 0f);
			catchItemGo.transform.localScale = Vector3.zero;
			SpriteRenderer sRe = catchItemGo.GetComponent<SpriteRenderer>();
			// Picks one of two sprite sets at random and a random horizontal flip; sprites are
			// indexed by itemId - 1.
			if (UnityEngine.Random.Range(0, 2) == 0) {
				sRe.sprite = catchItem1Sprites[itemId-1];
			} else {
				sRe.sprite = catchItem2Sprites[itemId-1];
			}
			sRe.flipX = (UnityEngine.Random.Range(0, 2) != 0);
			catchItemGo.SetActive(false);

			CatchItemObj obj = null;
			if (freeCatchItemObjs.Count > 0) {
				obj = freeCatchItemObjs.Dequeue();
			} else {
				obj = new CatchItemObj();
			}

			obj.go = catchItemGo;
			obj.vec = new Vector2(UnityEngine.Random.Range(-80f, 80f), UnityEngine.Random.Range(600f, 1000f));
            obj.angle = UnityEngine.Random.Range(-180f, 180f);
            obj.angleSpeed = UnityEngine.Random.Range(-180f, 180f);
			int sizeRand = UnityEngine.Random.Range(0,2);
			// Chooses one of the item's two scale options at random.
			obj.maxScale = catchItemInfo[itemId-1,sizeRand];

			obj.time = Time.time;
			// With 10 items the last one appears 2.3 s after the catch.
			obj.delay = 0.2f * i + 0.5f;

			catchItemObjs.Add(obj);
		}
	}

	/// <summary>
	/// Hides and parks the sprite and returns both the sprite and the object to their pools.
	/// </summary>
	private void CatchItemRelease(CatchItemObj catchEffObj)
	{
		catchEffObj.go.SetActive(false);
		catchEffObj.go.transform.parent = disableObjects;
		freeCatchItemGos.Enqueue(catchEffObj.go);
		catchItemObjs.Remove(catchEffObj);
		freeCatchItemObjs.Enqueue(catchEffObj);
	}

	/// <summary>
	/// Skips each sprite until its delay passes, then scales, moves, spins and pulls it down at 500
	/// per second squared. An upward speed of 800 peaks after 1.6 s.
	/// </summary>
	private void CatchItemUpdate()
	{
		foreach (CatchItemObj catchEffObj in catchItemObjs) {
			if ((Time.time - catchEffObj.time) < catchEffObj.delay) {
				continue;
			} 
			if (!catchEffObj.go.activeInHierarchy) {
				catchEffObj.go.SetActive(true);
			}

			float rate = Mathf.Clamp01((Time.time - catchEffObj.time) / 0.5f);
			float scaleRate = catchEffObj.maxScale * rate;
			catchEffObj.go.transform.localScale = new Vector3(scaleRate, scaleRate, scaleRate);

			Vector3 pos = catchEffObj.go.transform.position;
			// Removal is based on the position from the previous frame, so a sprite gets one last
			// move after crossing -980 before release.
			if (pos.y < -980f) {
				removeCatchItemObjs.Enqueue(catchEffObj);
			}
			pos += new Vector3 (catchEffObj.vec.x, catchEffObj.vec.y, 0f) * Time.deltaTime;
			catchEffObj.go.transform.position = pos;
			catchEffObj.go.transform.localRotation = Quaternion.Euler(0f, 0f, catchEffObj.angle);
			// Fixed downward acceleration of 500 units per second squared.
			catchEffObj.vec.y += -500f * Time.deltaTime;
			catchEffObj.angle += catchEffObj.angleSpeed * Time.deltaTime;
			
		}
		while (removeCatchItemObjs.Count > 0) {
			CatchItemObj catchEffObj = removeCatchItemObjs.Dequeue();
			CatchItemRelease(catchEffObj);
		}
	}

	/// <summary>
	/// The last draw time is set 1 s back, so the first draw is not delayed; no held draw at start.
	/// </summary>
	private void LotteryInit()
	{
		lotteryPaperLength = 0f;
		lotteryTime = Time.time - LOTTERY_INTERVAL_MIN;
		bItemPreOrder = false;
		bonusEntryCount = 0;
	}

	/// <summary>
	/// Draws only when at least one unit of length is saved, 1 s has passed since the last draw,
	/// and a sorting order is free. lottery.Update runs every frame even when no draw happens.
	/// </summary>
	private void LotteryUpdate()
	{
		SystemCommon.GetInstance().lottery.Update();
		if (lotteryPaperLength < LOTTERY_PAPER_UNIT_LENGTH) {
			return;
		}
		if (Time.time - lotteryTime < LOTTERY_INTERVAL_MIN) {
			return;
		}
		if (itemImageOrders.Count == 0) {
			return;
		}

		// Spends all whole units at once: 3.4 gives unit 3 and keeps 0.4, and the spawned count is
		// unit times the present multiplier.
		int unit = Mathf.FloorToInt(lotteryPaperLength);
		lotteryPaperLength -= unit;

		Lottery.LotInfo lotInfo;
		if (!bItemPreOrder) {
			lotInfo = SystemCommon.GetInstance().lottery.Draw(refUgd.playerData.bHightension || bBonusAppeared);
			//	取れるアイテムのチェック
			InformMouseCheck(lotInfo);
            
		} else {
			lotInfo = preOrderItemInfo;
			bItemPreOrder = false;
		}
		
		// Starts the bonus miss counter at 1 the first time a bonus is drawn; ItemImageObjUpdate
		// raises it on each miss.
		if (lotInfo.bonusId != Lottery.BonusID.None && bonusEntryCount == 0) {
			bonusEntryCount = 1;
		}
		lotteryTime = Time.time;
		if (lotInfo.itemId != GameDef.ItemID.None) {
			int mag = 1;
			if (lotInfo.presentId != GameDef.PresentID.None) {
				// presentItemMag is indexed by the raw presentId, so index 0 is a NonBox present.
				mag = presentItemMag[(int)lotInfo.presentId];
			}
			ItemImageObjEntry(lotInfo, unit * mag);
		}
	}
	
	/// <summary>
	/// Ten pooled objects cover five shown lines plus five stocked ones.
	/// </summary>
	private void InfoTextInit()
	{
		activeInfoTexts = new List<InfoTextObj>(INFO_DISP_NUM_MAX);
		stockInfoTexts = new Queue<InfoTextObj>();
		freeInfoTexts = new Queue<InfoTextObj>(INFO_DISP_NUM_MAX + INFO_STOCK_NUM_MAX);
		for (int i = 0; i < INFO_DISP_NUM_MAX + INFO_STOCK_NUM_MAX; i++) {
			freeInfoTexts.Enqueue(new InfoTextObj());
		}
		removeInfoTexts = new Queue<InfoTextObj>();
	}

	/// <summary>
	/// With five lines shown, the oldest is reused for the new text instead of taking from the
	/// pool.
	/// </summary>
	private void InfoTextEntry(string text, float duration)
	{
		InfoTextObj obj = null;
		if (activeInfoTexts.Count >= INFO_DISP_NUM_MAX) {
			obj = activeInfoTexts[0];
			activeInfoTexts.RemoveAt(0);
		} else {
			obj = freeInfoTexts.Dequeue();
		}
		
		obj.text = text;
		obj.time = Time.time;
		obj.duration = duration;
		
		activeInfoTexts.Add(obj);
	}
	
	/// <summary>
	/// Drops the message when five are already stocked.
	/// </summary>
	private void InfoTextStock(string text, float duration)
	{
		InfoTextObj obj = null;
		if (stockInfoTexts.Count >= INFO_STOCK_NUM_MAX) {
			return;
		}
		
		obj = freeInfoTexts.Dequeue();
		obj.text = text;
		obj.time = 0f;
		obj.duration = duration;
		
		stockInfoTexts.Enqueue(obj);
	}

	/// <summary>
	/// Reposts each stocked line with a fresh time and returns its stock object to the pool.
	/// </summary>
	private void StockInfoEntry()
	{
		while (stockInfoTexts.Count > 0) {
			InfoTextObj obj = stockInfoTexts.Dequeue();
			InfoTextEntry(obj.text, obj.duration);
			freeInfoTexts.Enqueue(obj);
		}
	}

	private void InfoTextRelease(InfoTextObj obj)
	{
		activeInfoTexts.Remove(obj);
		freeInfoTexts.Enqueue(obj);
	}

	/// <summary>
	/// Joins unexpired lines oldest first with newlines and releases expired ones after the loop.
	/// </summary>
	private void InfoTextUpdate()
	{
		string text = string.Empty;
		foreach (InfoTextObj obj in activeInfoTexts) {
			if ((Time.time - obj.time) >= obj.duration) {
				removeInfoTexts.Enqueue(obj);
			} else {
                if (text.Length != 0)
                {
                    text += "\n";
                }
				text += obj.text;
			}
		}
		while (removeInfoTexts.Count > 0) {
			InfoTextRelease(removeInfoTexts.Dequeue());
		}
		infoText.text = text;
	}

	/// <summary>
	/// Shows the badge once AD_PRESENT_DURATION seconds have passed since the last ad present and
	/// at least one bonus has finished; SetActive runs only on a change.
	/// </summary>
	private void UIUpdate()
	{
		System.DateTime prev = System.DateTime.FromBinary(refUgd.playerData.latestAdPresentDateBin);
		System.TimeSpan wait = System.DateTime.Now.Subtract(prev);
		double offsetSec = wait.TotalSeconds;
		if (offsetSec >= GameDef.AD_PRESENT_DURATION && refUgd.playerData.hightensionCount > 0) {
			if (!adPresentBadgeImage.gameObject.activeSelf) {
				adPresentBadgeImage.gameObject.SetActive(true);
			}
		} else {
			if (adPresentBadgeImage.gameObject.activeSelf) {
				adPresentBadgeImage.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Squares the slider value for finer control near the cat: 0.5 gives 0.25, so distance 2.5 +
	/// 0.25 * 49.5 = 14.875. The result becomes the default kept across scene changes.
	/// </summary>
	public void OnViewSliderValueChanged()
	{
		float v = Mathf.Clamp01(viewSlider.value);
		v *= v;
		float cameraDistance = Mathf.Lerp(MAIN_CAM_DIST_MIN, MAIN_CAM_DIST_MAX, v);
		mainCamera.GetComponent<LookAt>().distance = cameraDistance;
		mainCamDefaultDistance = cameraDistance;
	}

	public void OnClickMenuButton()
	{
		systemSESource.PlayOneShot(seOk);
		MenuOpen();
	}
	
	
	
	/// <summary>
	/// Keeps the menu origin at least 4 above the banner height, raising it but never lowering it,
	/// then shows the banner if it is ready.
	/// </summary>
	public void MenuOpen()
	{
		AdManager adManager = SystemCommon.GetInstance().adManager;
		float barHeight = adManager.GetSmartBannerGameScreenHeight();
		RectTransform menuOriginRe = menuOrigin.GetComponent<RectTransform>();
		// Only raises the origin, so a taller bar earlier leaves the menu high afterwards.
		if (barHeight + 4f > menuOriginRe.anchoredPosition.y) {
			Vector2 v = menuOriginRe.anchoredPosition;
			v.y = barHeight + 4f;
			menuOriginRe.anchoredPosition = v;
		}

		LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
		moreAppliText.text = dic.GetText("MoreAppli");
		menuRootGo.SetActive(true);
		if (adManager.SmartBannerIsReady()) {
			adManager.ShowSmartBanner();
		}
	}
	
	/// <summary>
	/// Also closes the ad-present confirm and settings panels and hides the banner.
	/// </summary>
	public void MenuClose()
	{
		AdPresentConfirmClose();
		SettingsMenuClose();
		menuRootGo.SetActive(false);
		AdManager adManager = SystemCommon.GetInstance().adManager;
		adManager.HideSmartBanner();
	}

	private void CatMenuOpen()
	{
		catMenu.gameObject.SetActive(true);
		catMenu.Open();
		mainCamera.enabled = false;
	}

	private void CatMenuClose()
	{
		catMenu.gameObject.SetActive(false);
		mainCamera.enabled = true;
	}

	private void ItemMenuOpen()
	{
		itemMenu.gameObject.SetActive(true);
		itemMenu.Open();
		mainCamera.enabled = false;
	}

	private void ItemMenuClose()
	{
		itemMenu.gameObject.SetActive(false);
		mainCamera.enabled = true;
	}

	private void LocationMenuOpen()
	{
		locationMenu.gameObject.SetActive(true);
		locationMenu.Open();
		mainCamera.enabled = false;
	}

	private void LocationMenuClose()
	{
		locationMenu.gameObject.SetActive(false);
		mainCamera.enabled = true;
	}

	private void SettingsMenuOpen()
	{
		settingsMenu.gameObject.SetActive(true);
		settingsMenu.Open();
	}
	
	private void SettingsMenuClose()
	{
		settingsMenu.gameObject.SetActive(false);
	}

	private void AdPresentConfirmOpen()
	{
		LocalizeDictionary dic = SystemCommon.GetInstance().lclMng.GetLocalizeDictionary("textData");
		adReceiveText.text = dic.GetText("AdPresent");
		adReceiveRootGo.SetActive(true);
	}
	
	private void AdPresentConfirmClose()
	{
		adReceiveRootGo.SetActive(false);
	}
	
	public void OnClickMenuBack()
	{
		systemSESource.PlayOneShot(seOk);
		MenuClose();
	}

	/// <summary>
	/// Turns the menu raycaster off so buttons cannot be pressed again until ShareProc turns it
	/// back on.
	/// </summary>
	public void OnClickMenuShare()
	{
		systemSESource.PlayOneShot(seOk);
		
		//	処理中は押せないようにする
		menuRootGo.transform.parent.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
		bShareProcessing = true;
		StartCoroutine(ShareProc());
	}

	public void OnClickMenuSettings()
	{
		systemSESource.PlayOneShot(seOk);
		SettingsMenuOpen();
	}

	/// <summary>
	/// The raycaster stays off; MainFlow sees Exit on its next frame and leaves for the title
	/// scene.
	/// </summary>
	public void OnClickMenuExit()
	{
		systemSESource.PlayOneShot(seOk);

		//	処理中は押せないようにする
		menuRootGo.transform.parent.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
		SetDirectorMode(DirectorMode.Exit);
		AdManager adManager = SystemCommon.GetInstance().adManager;
		adManager.HideSmartBanner();
	}

	public void OnClickMenuHome()
	{
		systemSESource.PlayOneShot(seOk);
		SetDirectorMode(DirectorMode.Play);
		MenuClose();
	}

	/// <summary>
	/// The mode is set first and then MenuClose hides the menu panel and banner; the same pattern
	/// holds for the item and location buttons.
	/// </summary>
	public void OnClickMenuCat()
	{
		systemSESource.PlayOneShot(seOk);
		SetDirectorMode(DirectorMode.CatMenu);
		MenuClose();
	}

	public void OnClickMenuItem()
	{
		systemSESource.PlayOneShot(seOk);
		SetDirectorMode(DirectorMode.ItemMenu);
		MenuClose();
	}

	public void OnClickMenuLocation()
	{
		systemSESource.PlayOneShot(seOk);
		SetDirectorMode(DirectorMode.LocationMenu);
		MenuClose();
	}

	public void OnClickMenuMoreAppli()
	{
		systemSESource.PlayOneShot(seOk);
		SystemCommon.GetInstance().adManager.GFOfferWallShow();
	}

	public void OnClickMenuAdPresent()
	{
		systemSESource.PlayOneShot(seOk);
		AdPresentConfirmOpen();
	}

	public void OnClickAdPresentConfirmWatch()
	{
		systemSESource.PlayOneShot(seOk);
		AdPresentConfirmClose();
		StartCoroutine(AdRewardProc());
	}

	public void OnClickAdPresentConfirmBack()
	{
		systemSESource.PlayOneShot(seCancel);
		AdPresentConfirmClose();
	}
	
	/// <summary>
	/// Starts faded out to white, waits a frame, then runs DirectorInit and fades in. Each frame
	/// while the app has focus it reads touch, runs the director and sound, and then the
	/// mode-specific updates.
	/// </summary>
	IEnumerator MainFlow()
	{
		FadeManager.GetInstance().White();
		FadeManager.GetInstance().FadeOut(0);
		yield return null;
		DirectorInit();
        FadeManager.GetInstance().FadeIn(1f);
        while (true)
		{
            if (!bAppPaused)
            {
				MyTouchUpdate();
                DirectorUpdate();
                SoundUpdate();
			
				// Exit fades the screen in 0.25 s and both tracks in 1 s, driving SoundUpdate by
				// hand for the second, then loads the title scene and ends the coroutine.
				if (curDirectorMode == DirectorMode.Exit) {
					FadeManager.GetInstance().FadeOut(0.25f);
					SoundMainFadeOut(1f);
					SoundSubFadeOut(1f);
					float fadeStartTime = Time.time;
					while (Time.time - fadeStartTime <= 1f) {
						SoundUpdate();
						yield return null;
					}
					SoundUpdate();
					SystemCommon.GetInstance().GoToSceneStart("title");
					yield break;
				}
				// No gameplay, tutorial or help handling runs while sharing or while settings are
				// open.
				if (!bShareProcessing && !settingsMenu.gameObject.activeInHierarchy) {
					if (curDirectorMode == DirectorMode.Play) {
						switch (curStageScene) {
						case StageSceneID.DefaultRoom:
						case StageSceneID.DreamField:
						case StageSceneID.HighTensionLaser:
						case StageSceneID.HighTensionFountain:
						case StageSceneID.HighTensionSky:
						case StageSceneID.HighTensionFireworks:
							UIUpdate();
							MainCameraMoveUpdate();
							PaperPullingUpdate();
							LotteryUpdate();
							ItemImageObjUpdate();
							CatchItemUpdate();
							InfoTextUpdate();
                            UpdatePaperLengthDisplay(refUgd.playerData.paperLength);
							bPlayUpdated = true;
							break;
						}
					} else if (curDirectorMode == DirectorMode.Tutorial) {
						// The tutorial closes on a full tap once helpControl allows touches.
						if (helpControl.IsTouchEnable())
						{
							if (UnityEngine.Input.touchCount > 0) {
								UnityEngine.Touch touchInfo = UnityEngine.Input.GetTouch(0);
								if (touchInfo.phase == UnityEngine.TouchPhase.Began) {
									bTutorialTouchBegan = true;
								} else if (bTutorialTouchBegan && touchInfo.phase == UnityEngine.TouchPhase.Ended) {
									SetDirectorMode(DirectorMode.Play);
								}
							}
							if (UnityEngine.Application.isEditor) {
								if (UnityEngine.Input.GetMouseButtonDown(0)) {
									bTutorialTouchBegan = true;
								} else if (bTutorialTouchBegan && UnityEngine.Input.GetMouseButtonUp(0)) {
									SetDirectorMode(DirectorMode.Play);
								}
							}
						}
					} else if (curDirectorMode == DirectorMode.Help) {
						// Each full tap shows the next help page; a tap past the last page returns
						// to Play.
						if (UnityEngine.Input.touchCount > 0) {
							UnityEngine.Touch touchInfo = UnityEngine.Input.GetTouch(0);
							if (touchInfo.phase == UnityEngine.TouchPhase.Began) {
								bHelpTouchBegan = true;
							}
							if (bHelpTouchBegan && touchInfo.phase == UnityEngine.TouchPhase.Ended) {
								helpPage += 1;
								if (helpPage > helpControl.helpPageGos.Length) {
									SetDirectorMode(DirectorMode.Play);
								} else {
									helpControl.ChangePage(helpPage, true);
									bHelpTouchBegan = false;
								}
							}
						}
						if (UnityEngine.Application.isEditor) {
							if (UnityEngine.Input.GetMouseButtonDown(0)) {
								bHelpTouchBegan = true;
							} else if (bHelpTouchBegan && UnityEngine.Input.GetMouseButtonUp(0)) {
								helpPage += 1;
								if (helpPage > helpControl.helpPageGos.Length) {
									SetDirectorMode(DirectorMode.Play);
								} else {
									helpControl.ChangePage(helpPage, true);
									bHelpTouchBegan = false;
								}
							}
						}
					}
            	}
			}
            yield return null;
		}
    }

	/// <summary>
	/// Saves the music and fades it out, then fades the reward panel in over 1.5 s and opens it.
	/// After 1 s touches are allowed, and it waits for a full tap made while no reward video is
	/// showing before restoring music and closing.
	/// </summary>
	IEnumerator AdRewardProc()
    {
		rewardAdControl.gameObject.SetActive(true);
		AudioClip savedMainBGM = curMainBGM;
		bool bSavedMainBGMFadeIn = bMainBGMFadeIn;
		bool bSavedSubBGMFadeIn = bSubBGMFadeIn;
		if (bMainBGMFadeIn) {
			SoundMainFadeOut(0.5f);
		}
		if (bSubBGMFadeIn) {
			SoundSubFadeOut(0.5f);
		}
		float duration = 1.5f;
		float startTime = Time.time;
		Image rootImage = rewardAdControl.GetComponent<Image>();
		Color rootImageColorA = rootImage.color;
		rootImageColorA.a = 0f;
		Color rootImageColorB = rootImageColorA;
		rootImageColorB.a = 1f;
		while (Time.time - startTime < duration) {
			float rate = Mathf.Clamp01((Time.time - startTime) / duration);
			rootImage.color = Color.Lerp(rootImageColorA, rootImageColorB, rate);
			yield return null;
		}
		rootImage.color = rootImageColorB;
		rewardAdControl.Open();
		yield return new WaitForSeconds(1f);
		rewardAdControl.TouchOn();
		
		// A tap must start and end while no reward video is showing.
		bool bTouchBegan = false;
		while (true) {
			if (!(SystemCommon.GetInstance().adManager.MaioRewardIsShowing())) {
				if (UnityEngine.Input.touchCount > 0) {
					UnityEngine.Touch touchInfo = UnityEngine.Input.GetTouch(0);
					if (touchInfo.phase == UnityEngine.TouchPhase.Began) {
						bTouchBegan = true;
					} else if (bTouchBegan && touchInfo.phase == UnityEngine.TouchPhase.Ended) {
						break;
					}
				}
				if (UnityEngine.Application.isEditor) {
					if (UnityEngine.Input.GetMouseButtonDown(0)) {
						bTouchBegan = true;
					} else if (bTouchBegan && UnityEngine.Input.GetMouseButtonUp(0)) {
						break;
					}
				}
			}
			yield return null;
		}
		
		if (bSavedMainBGMFadeIn) {
			SoundMainFadeIn(savedMainBGM, 0.5f);
		} else {
			SoundMainFadeOut(1f);
		}
		if (bSavedSubBGMFadeIn) {
			SoundSubFadeIn(hightensionBGM, 0.5f);
		}
		
		yield return new WaitForSeconds(0.5f);
		rewardAdControl.Close();
		rewardAdControl.gameObject.SetActive(false);
	}


	/// <summary>
	/// Stops game time and fades the music out, waiting in real time because timeScale is 0. It
	/// captures the screen, shares it if the file appears within 10 s, brings the music back, then
	/// restores time, the raycaster and the menu.
	/// </summary>
	IEnumerator ShareProc()
	{
		MenuClose();
		// Gameplay timers based on Time.time stop here, while the fades in SoundUpdate use
		// unscaled time and keep running.
		Time.timeScale = 0f;
		bool bSavedMainBGMFadeIn = bMainBGMFadeIn;
		bool bSavedSubBGMFadeIn = bSubBGMFadeIn;
		if (bMainBGMFadeIn) {
			SoundMainFadeOut(0.5f);
		}
		if (bSubBGMFadeIn) {
			SoundSubFadeOut(0.5f);
		}
		yield return new WaitForSecondsRealtime(0.5f);
		
		string imagePath = Application.persistentDataPath + "/captureImage.png";
		// Deletes the old capture so the existence check below finds only the new file.
		if (System.IO.File.Exists(imagePath)) {
			System.IO.File.Delete(imagePath);
		}
		Application.CaptureScreenshot("captureImage.png");
		
		float captureStartTime = Time.unscaledTime;
		bool bExist = false;
		// Polls each frame for up to 10 s of real time; without the file nothing is shared.
		while (Time.unscaledTime - captureStartTime < 10f) {
			if (System.IO.File.Exists(imagePath)) {
				bExist = true;
				break;
			}
			yield return null;
		}
		
		if (bExist){
			string shareText = string.Empty;
			string shareUrl = GameDef.STORE_URL;
			if (LocalizeSettings.GetInstance().CurrentLanguage == Language.JP) {
				shareText = "「トイレットペーパートリップ」 現在の紙の長さ" + refUgd.playerData.paperLength + "m  #猫 #アプリ ";
			} else {
				shareText = "\"Toilet Paper Trip\" Current paper length " + refUgd.playerData.paperLength + "m  #cat #apps ";
			}
			SocialConnector.SocialConnector.Share (shareText, shareUrl, imagePath);
			yield return null;
		}
		
		// The main track fades back in with curMainBGM, which SoundMainFadeOut leaves unchanged,
		// so the same track resumes.
		if (bSavedMainBGMFadeIn) {
			SoundMainFadeIn(curMainBGM, 0.5f);
		}
		if (bSavedSubBGMFadeIn) {
			SoundSubFadeIn(hightensionBGM, 0.5f);
		}
		
		yield return new WaitForSecondsRealtime(0.5f);
		
		// Restores normal time before reopening the menu and allowing presses again.
		Time.timeScale = 1f;
		menuRootGo.transform.parent.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
		MenuOpen();
		bShareProcessing = false;
	}
}
