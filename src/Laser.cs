/*
 * Draws a color-cycling laser from a tracked marker. Each frame the tip swings up and down and
 * changes length on two separate phase cycles. Tip positions are sampled into a short history, and
 * a four-vertex mesh stretches from where the tip was about one second ago (transparent) to where
 * it is now. On each wrap of the swing cycle, if enough time has passed, a pooled fish sprite
 * appears near the marker, fades in, fades out and returns to the pool. Reset and Clean bracket
 * each use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 捜査結果レーザー
public class Laser : MonoBehaviour {

	// 位置を保存する最小間隔
	private const float POS_SAMPLE_INTERVAL = 0.2f;
	// レーザー生成サンプリング時間
	private const float SAMPLE_DURATION = 1.0f;

	// 上下動のサイクル
	private const float UPDAOWN_CYCLE = 0.8f;
	// 上下動の振れ角の最小値
	private const float UPDAOWN_DEG_MIN = 3.0f;
	// 上下動の振れ角の最大値
	private const float UPDAOWN_DEG_MAX = 30.0f;
	// 長さのサイクルの最小値
	private const float LENGTH_CYCLE_MIN = 1.0f;
	// 長さのサイクルの最大値
	private const float LENGTH_CYCLE_MAX = 4.0f;
	// 長さのサイクルを変える間隔
	private const float LENGTH_CYCLE_CHANGE_INTERVAL = 5.0f;
	// レーザーの長さの最小値
	private const float LENGTH_MIN = 2.4f;
	// レーザーの長さの最大値
	private const float LENGTH_MAX = 3.2f;
	// レーザーの色が変化するのにかかる時間(秒)
	private const float COLOR_CYCLE = 3.0f;

	// 証拠魚の存在時間
	private const float FISH_LIFE_TIME = 3.0f;
	// 証拠魚のフェードイン・アウトにかける時間
	private const float FISH_FADE_TIME = 0.5f;
	// 証拠魚の新規登場間隔の最低値
	private const float FISH_MIN_INTERVAL = 1.5f;

	private const float FISH_X_MIN = 0.08f;
	private const float FISH_X_MAX = 0.75f;
	private const float FISH_Y_MIN = 0.5f;
	private const float FISH_Y_MAX = 1.5f;
	private const float FISH_Z_MIN = 0.0f;
	private const float FISH_Z_MAX = 0.5f;
	private const float FISH_SCALE_MIN = 0.8f;
	private const float FISH_SCALE_MAX = 2.0f;

	// 証拠魚発生の為の参照トランスフォーム(追跡マーカー)
	public Transform constrant;
	// 発生源のスプライトレンダラ
	public SpriteRenderer laserSourceRe;
	// レーザー上の証拠魚のプレハブ
	public GameObject laserFishPrefab;
	// カメラのオブジェクト
	public GameObject cameraGo;

	// 位置・色の履歴
	private struct PosRec {
		public Vector3 pos;
		public Color col;
		public float time;
	}
	/// <summary>
	/// Samples are at least 0.2 s apart, oldest first. The first Update adds one, and at most one
	/// stale head entry is dropped per frame.
	/// </summary>
	private List<PosRec> posHistory;

	/// <summary>
	/// updown_t and length_t are phases in [0,1) for the swing and the length cycles. lengthCycle
	/// is the current length period in seconds, eased from startLengthCycle toward
	/// targetLengthCycle as lengthCycle_t goes from 0 to 1.
	/// </summary>
	private float updown_t;
	private float lengthCycle;
	private float startLengthCycle;
	private float targetLengthCycle;
	private float lengthCycle_t;
	private float length_t;
	private float targetChangelengthTime;
	private float colorH;
	private Mesh laserMesh;

	// レーザー上を流れる証拠魚
	private class LaserFishObj {
		public SpriteRenderer re;
		public float time;
	}
	/// <summary>
	/// Fish are queued in spawn order and all share one lifetime, so expired fish are always at the
	/// front. freeFishObjs holds deactivated fish for reuse.
	/// </summary>
	private Queue<LaserFishObj> activefishObjs;
	private Queue<LaserFishObj> freeFishObjs;

	private float prevFishEntryTime;

	void Start() {

		posHistory = new List<PosRec>(6);
		Vector3[] vertices = new Vector3[4] {
			Vector3.zero,
			Vector3.zero,
			Vector3.zero,
			Vector3.zero
		};
		Color[] colors = new Color[4] {
			Color.clear, Color.clear,
			Color.clear, Color.clear
		};
		// Two triangles, 0-1-2 and 2-1-3, form a quad. Update rewrites vertex 2 as the tail and
		// vertex 3 as the tip; 0 and 1 stay at zero.
		int[] tris = new int[6] {
			0, 1, 2, 2, 1, 3
		};
		laserMesh = new Mesh();
		laserMesh.Clear();
		laserMesh.vertices = vertices;
		laserMesh.colors = colors;
		laserMesh.triangles = tris;
		GetComponent<MeshFilter>().mesh = laserMesh;

		MeshRenderer re = GetComponent<MeshRenderer>();
		re.sortingLayerName = "NearLayer";
		re.sortingOrder = 10001;

		activefishObjs = new Queue<LaserFishObj>();
		freeFishObjs = new Queue<LaserFishObj>();

		// Backdating by FISH_MIN_INTERVAL lets the first swing wrap spawn a fish at once.
		prevFishEntryTime = Time.time - FISH_MIN_INTERVAL;

		Reset();
	}

	void OnDestroy() {
		if (laserMesh != null) {
			Destroy(laserMesh);
			laserMesh = null;
		}
	}

	// 捜査開始前に初期化処理
	public void Reset() {
		updown_t = 0;
		length_t = 0;

		lengthCycle = 1.0f;
		startLengthCycle = lengthCycle;
		targetLengthCycle = lengthCycle;
		lengthCycle_t = 0.0f;
		// Backdating by the change interval makes the next Update pick a new length-period target
		// immediately.
		targetChangelengthTime = Time.time - LENGTH_CYCLE_CHANGE_INTERVAL;
		colorH = 0;

		laserSourceRe.gameObject.SetActive(true);
	}

	// 捜査終了後の片付け
	public void Clean() {
		while (activefishObjs.Count > 0) {
			FishRelease();
		}
		laserSourceRe.gameObject.SetActive(false);
	}

	void Update() {
		// 発生源のマーカー追跡
		transform.position = constrant.position;
		// Every 5 s, pick a random length period and restart the ease toward it from the current
		// value.
		if (Time.time - targetChangelengthTime >= LENGTH_CYCLE_CHANGE_INTERVAL) {
			startLengthCycle = lengthCycle;
			targetLengthCycle = Random.Range(LENGTH_CYCLE_MIN, LENGTH_CYCLE_MAX);
			lengthCycle_t = 0.0f;
			targetChangelengthTime = Time.time;
		}
		colorH += Time.deltaTime / COLOR_CYCLE;
		if (colorH > 1) {
			colorH -= 1;
		}
		Color newColor = Color.HSVToRGB(colorH, 1, 1);

		// Lerp clamps its t, so once lengthCycle_t passes 1 the period just holds at the target.
		// At 60 fps each step is about 0.0033, reaching 1 after 5 s.
		lengthCycle_t += Mathf.Clamp01( (1.0f * Time.deltaTime) / LENGTH_CYCLE_CHANGE_INTERVAL);
		lengthCycle = Mathf.Lerp(startLengthCycle, targetLengthCycle, lengthCycle_t);

		// With a 2 s period, length_t gains 0.5 per second. Subtracting the floor keeps only the
		// fraction even after a long frame.
		length_t += Time.deltaTime / lengthCycle;
		if (length_t > 1.0f) {
			length_t -= Mathf.Floor(length_t);
		}

		updown_t += Time.deltaTime / UPDAOWN_CYCLE;
		if (updown_t > 1.0f) {
			updown_t -= Mathf.Floor(updown_t);
			// Swing wraps come every 0.8 s and spawns need 1.5 s, so after a spawn the next one
			// comes at the second wrap, 1.6 s later.
			if (Time.time - prevFishEntryTime >= FISH_MIN_INTERVAL) {
				FishEntry(newColor);
				prevFishEntryTime = Time.time;
			}
		}

		// |sin| gives two peaks per cycle: a phase of 0 or 0.5 gives 3 degrees, and 0.25 or 0.75
		// gives 30. Length ranges from 2.4 to 3.2 the same way.
		float deltaAngle = Mathf.Lerp(UPDAOWN_DEG_MIN, UPDAOWN_DEG_MAX, Mathf.Abs(Mathf.Sin(2 * Mathf.PI * updown_t)));
		float length = Mathf.Lerp(LENGTH_MIN, LENGTH_MAX, Mathf.Abs(Mathf.Sin(2 * Mathf.PI * length_t)));
		// The tip is (length,0,0) rotated about z and offset to the marker. For example, length
		// 3.2 at 30 degrees lands about (2.77, 1.6, 0) from it.
		Matrix4x4 m = Matrix4x4.TRS(transform.position, Quaternion.Euler(0, 0, deltaAngle), Vector3.one);
		Vector3 newPos = m.MultiplyPoint(new Vector3(length, 0, 0));
		PosRec posrec;
		posrec = new PosRec();
		posrec.pos = newPos;
		posrec.col = newColor;
		posrec.time = Time.time;
		// The first frame always adds a sample, so posHistory[0] below exists.
		if (posHistory.Count == 0 || Time.time - posHistory[posHistory.Count - 1].time >= POS_SAMPLE_INTERVAL) {
			posHistory.Add(posrec);
		}

		laserSourceRe.color = newColor;

		// 位置の記録
		Vector3[] vertices = laserMesh.vertices;
		Color[] colors = laserMesh.colors;

		float laserTime = Time.time - SAMPLE_DURATION;
		// vertices[2] 始点のポイント
		float t = (laserTime - posHistory[0].time) / POS_SAMPLE_INTERVAL;
		// With a single sample there is nothing to interpolate, so the tail sits on the tip.
		if (posHistory.Count < 2) {
			// 始点0の位置に寄せる
			vertices[2] = newPos;
			Color sclr = newColor;
			sclr.a = 0;
			colors[0] = colors[2] = sclr;
		} else {
			// 現時刻の直前と直後の位置の補間
			vertices[2] = Vector3.Lerp(
				posHistory[0].pos,
				posHistory[1].pos,
				t);
			Color col = Color.Lerp(
				posHistory[0].col,
				posHistory[1].col,
				t);
			// Tail vertices 0 and 2 get alpha 0 while tip vertices get full color, so the laser
			// fades toward its old end.
			col.a = 0;
			colors[0] = colors[2] = col;
		}
		vertices[3] = newPos;
		colors[1] = newColor;
		colors[3] = newColor;

		laserMesh.vertices = vertices;
		laserMesh.colors = colors;
		laserMesh.RecalculateBounds();

		// Dropping the head once the second sample is no newer than laserTime keeps laserTime
		// between the first two samples.
		if (posHistory.Count >= 2 && posHistory[1].time <= laserTime) {
			posHistory.RemoveAt(0);
		}

		// 証拠魚
		int relNum = 0;
		foreach(var laserFishObj in activefishObjs) {
			float deltaTime = Time.time - laserFishObj.time;
			// Expired fish are only counted here, because dequeuing while iterating the queue
			// would throw.
			if (deltaTime >= FISH_LIFE_TIME) {
				// 寿命が尽きた
				relNum++;
			} else if (deltaTime >= (FISH_LIFE_TIME - FISH_FADE_TIME)) {
				// フェードアウト
				Color col = laserFishObj.re.color;
				// Alpha changes by deltaTime/0.5 per frame: it rises from 0 over the first 0.5 s
				// and falls to 0 over the last 0.5 s of the 3 s life.
				col.a = Mathf.Max(col.a - Time.deltaTime / FISH_FADE_TIME, 0.0f);
				laserFishObj.re.color = col;
			} else {
				// フェードイン
				Color col = laserFishObj.re.color;
				col.a = Mathf.Min(col.a + Time.deltaTime / FISH_FADE_TIME, 1.0f);
				laserFishObj.re.color = col;
			}
		}
		// Expired fish are the oldest, at the front, so relNum dequeues remove exactly them.
		for (; relNum > 0; relNum--) {
			FishRelease();
		}

	}

	// 証拠魚の生成
	private void FishEntry(Color col) {
		LaserFishObj laserFishObj = null;
		if (freeFishObjs.Count > 0) {
			laserFishObj = freeFishObjs.Dequeue();
		}
		else {
			// プレハブから新規に作る
			GameObject go = Object.Instantiate(laserFishPrefab);
			laserFishObj = new LaserFishObj();
			laserFishObj.re = go.GetComponent<SpriteRenderer>();
			laserFishObj.re.GetComponent<Billboard>().cameraGo = cameraGo;
		}
		laserFishObj.re.gameObject.SetActive(true);

		Vector3 entryPos = new Vector3();
		entryPos.x = Random.Range(FISH_X_MIN, FISH_X_MAX);
		entryPos.y = Random.Range(FISH_Y_MIN, FISH_Y_MAX);
		entryPos.z = Random.Range(FISH_Z_MIN, FISH_Z_MAX);
		laserFishObj.re.transform.position = constrant.position + entryPos;

		float scale = Random.Range(FISH_SCALE_MIN, FISH_SCALE_MAX);
		laserFishObj.re.transform.localScale = new Vector3(scale, scale, scale);

		Color fishColor = col;
		fishColor.a = 0;
		// The fish starts transparent in the current laser color, and Update's fade-in brings it
		// to full alpha.
		laserFishObj.re.color = fishColor;

		laserFishObj.time = Time.time;

		activefishObjs.Enqueue(laserFishObj);
	}

	// 証拠魚の画面上からの除去
	private void FishRelease() {
		// Queue.Dequeue throws on an empty queue, so callers must check the count first.
		LaserFishObj laserFishObj = activefishObjs.Dequeue();
		laserFishObj.re.gameObject.SetActive(false);
		freeFishObjs.Enqueue(laserFishObj);
	}

}
