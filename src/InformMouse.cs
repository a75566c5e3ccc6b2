/*
 * Runs a pool of up to three mouse sprites. Each walks in from positive local x, waits at a stop
 * slot, and leaves after several games. AddMouse moves a mouse from freeMouses to activeMouses.
 * Update walks, stops and fades the active mice each frame and counts those whose fade-out has
 * finished; ReleaseMouse then returns that many from the front of activeMouses. The queue keeps
 * arrival order, so the oldest mice sit at the front, expire first and are the ones released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InformMouse : MonoBehaviour {
	private const int MOUSE_NUM_MAX	= 3;
	private const float TOP_X		= -0.2f;
	private const float LAST_X		= 0.2f;
	private const float ENTRY_X		= 0.5f;
	private const float RELEASE_X	= -0.4f;

	private const float FADE_DURATION	= 0.5f;
	private const float SPEED			= 0.2f;

	public GameObject	informMousePrefab;
	public GameObject	cameraGo;
	public AudioSource	gameSeSource;
	public AudioClip	seTachidomari;

	//================
	public class Mouse {
		public GameObject	go;
		public Animator		animator;
		public Billboard	bb;
		public int			entryGame;
		public Color		col;
		public bool			bFirstStop;
	}

	Queue<Mouse>		activeMouses;
	Queue<Mouse>		freeMouses;
	Queue<Mouse>		removeMouses;

	int			isRunningHash;

	// Use this for initialization
	void Start () {
		Init();
	}

	void Init() {
		activeMouses	= new Queue<Mouse>(MOUSE_NUM_MAX);
		freeMouses		= new Queue<Mouse>(MOUSE_NUM_MAX);

		// Every instance is created up front, inactive and parented here. AddMouse only reuses
		// these instances.
		for(int i = 0; i < MOUSE_NUM_MAX; ++i) {
			GameObject go;
			go					= GameObject.Instantiate(informMousePrefab);
			go.SetActive(false);
			go.transform.parent	= this.transform;
			Mouse m				= new Mouse();
			m.go				= go;
			m.animator			= go.GetComponent<Animator>();
			m.bb				= go.GetComponent<Billboard>();
			m.bb.cameraGo		= cameraGo;
			m.col				= Color.clear;
			freeMouses.Enqueue(m);
		}
		isRunningHash		= Animator.StringToHash("isRunning");
	}

	public void AddMouse() {
		// Does nothing while all three mice are active.
		if(freeMouses.Count == 0) {
			return;
		}

		UserGameData ugd = SystemCommon.GetInstance().userGameData;

		Mouse m;
		m					= freeMouses.Dequeue();
		m.go.transform.localPosition	= new Vector3(ENTRY_X, 0, 0);
		m.go.SetActive(true);
		m.animator.SetBool(isRunningHash, true);
		m.entryGame	= ugd.playerData.gameCounter;
		// Alpha starts at 0 so that Update fades the mouse in.
		m.col		= new Color(1,1,1,0);
		m.bFirstStop	= true;

		activeMouses.Enqueue(m);
	}

	public void ReleaseMouse() {
		Mouse m;
		// Dequeue takes the front entry, which is the oldest mouse. Update calls this only as many
		// times as mice have finished fading.
		m					= activeMouses.Dequeue();
		m.go.SetActive(false);
		freeMouses.Enqueue(m);
	}

	// Update is called once per frame
	void Update () {
		UserGameData ugd = SystemCommon.GetInstance().userGameData;
		int releaseMouseCount	= 0;
		int stopCount			= 0;

		foreach(Mouse m in activeMouses) {
			// A mouse expires after five more games: with entryGame 10, it expires once
			// gameCounter reaches 15.
			if(m.entryGame + 4 < ugd.playerData.gameCounter) {
				// An expired mouse keeps walking toward negative x and starts fading only after
				// passing RELEASE_X.
				if(m.go.transform.localPosition.x <= RELEASE_X) {
					// Fades out over FADE_DURATION seconds.
					m.col.a -= Time.deltaTime / FADE_DURATION;
					if(m.col.a <= 0) {
						releaseMouseCount++;
					}
					else {
						m.bb.SetColor(m.col);
					}
				}
				m.animator.SetBool(isRunningHash, true);
				Vector3	v	= m.go.transform.localPosition;
				v.x			-= SPEED * Time.deltaTime;
				m.go.transform.localPosition = v;
			}
			else {
				// Slots are spread evenly from TOP_X to LAST_X by queue position among the
				// unexpired mice; with three mice they sit at -0.2, 0 and 0.2. At SPEED 0.2, a
				// mouse starting at ENTRY_X reaches the front slot after 3.5 seconds.
				float stopX	= Mathf.Lerp(TOP_X, LAST_X, ((float)stopCount) / ((float)MOUSE_NUM_MAX-1) );

				if(m.go.transform.localPosition.x <= stopX) {
					m.animator.SetBool(isRunningHash, false);
					// The sound plays only on the first stop after AddMouse.
					if(m.bFirstStop) {
						gameSeSource.PlayOneShot(seTachidomari);
						m.bFirstStop = false;
					}
				}
				else {
					m.animator.SetBool(isRunningHash, true);
					Vector3	v	= m.go.transform.localPosition;
					v.x			-= SPEED * Time.deltaTime;
					m.go.transform.localPosition = v;
				}
				// Fades in over FADE_DURATION seconds.
				m.col.a += Time.deltaTime / FADE_DURATION;
				if(m.col.a > 1.0f) { m.col.a = 1.0f; }
				m.bb.SetColor(m.col);
				++stopCount;
			}
		}
		// Mice are released after the foreach because dequeuing while the queue is being
		// enumerated throws.
		for(int i = 0; i < releaseMouseCount; ++i) {
			ReleaseMouse();
		}
	}
}
