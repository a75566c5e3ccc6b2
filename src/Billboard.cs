/*
 * Turns a group of sprites and particles to face a camera and sorts its renderers by their depth
 * from that camera. Start records each renderer's authored sortingOrder. Each Update then rotates
 * the object unless bbDisable is set, and adds a depth-based base to those recorded orders.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

	// パーティクルのzは0.0〜100.0に入っているはず
	const float DIST_MAX = 100.0f;
	public GameObject cameraGo;
	public bool bbDisable;
	
	SpriteRenderer[] sprRes;
	ParticleSystemRenderer[] psRes;
	int[] orders;

	// Use this for initialization
	void Start () {
		sprRes = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		psRes = gameObject.GetComponentsInChildren<ParticleSystemRenderer>(true);
		// Sprites use slots 0..n-1 and particle renderers follow at an offset of sprRes.Length;
		// Update indexes the array the same way.
		orders = new int[sprRes.Length + psRes.Length];
		for(int i=0; i<sprRes.Length; i++) {
			orders[i] = sprRes[i].sortingOrder;
		}
		for(int i=0; i<psRes.Length; i++) {
			orders[i+sprRes.Length] = psRes[i].sortingOrder;
		}
	}
	
	public void SetColor(Color col) {
		for(int i=0; i<sprRes.Length; i++) {
			sprRes[i].color = col;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (cameraGo == null)
			return;

		if(!bbDisable) {
			// カメラに正対させるピボット変換
			Vector3 cameraLook = Vector3.Cross(Vector3.up, cameraGo.transform.forward);
			Vector3 cameraUp = Vector3.Cross(cameraGo.transform.forward, cameraLook);
			Vector3 objLook = (transform.position - cameraGo.transform.position).normalized;
			Vector3 work = Vector3.Cross(Vector3.up , objLook);
			objLook = Vector3.Cross(work, cameraUp);
			transform.LookAt(transform.position + objLook);
		}

		// sortingOrderの決定
		// and 手前に来た時に隠れるように
		Camera cam = cameraGo.GetComponent<Camera>();
		Vector3 camPos = cam.WorldToScreenPoint(transform.position);
		float minDist = Mathf.Min(camPos.z, DIST_MAX);
		// Depth in front of the camera is capped at DIST_MAX, and nearer objects get a higher
		// base: depth 25 gives t 0.25 and a base of 7500, depth 100 or more gives 0, and a point
		// behind the camera (negative z) gives 10000.
		float t = Mathf.Clamp01(minDist / DIST_MAX);
		int baseOrder = (int)Mathf.Lerp(10000.0f, 0.0f, t);
		for(int i=0; i<sprRes.Length; i++) {
			SpriteRenderer spr = sprRes[i];
			// Inactive renderers are skipped and keep the order they last had.
			if(spr.gameObject.activeInHierarchy) {
				spr.sortingOrder = baseOrder + orders[i];
			}
		}
		for(int i=0; i<psRes.Length; i++) {
			ParticleSystemRenderer pr = psRes[i];
			if(pr.gameObject.activeInHierarchy) {
				pr.sortingOrder = baseOrder + orders[i+sprRes.Length];
			}
		}
	}
}
