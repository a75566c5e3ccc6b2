/*
 * Keeps this object at a fixed distance and angle from a target and facing it, in the editor as
 * well as in play. Example: rotate zero and distance 10 place it 10 units behind the target on z,
 * looking along +z.
 */
using UnityEngine;

// 発生源にカメラが常に向く
[ExecuteInEditMode]
public class LookAt : MonoBehaviour {

	// カメラを向ける対象のオブジェクト
	public GameObject cameraTargetGo;
	// 回転の視点とカメラ座標の距離
	[Range(2.5f,100f)]
	public float distance;
	// 回転の方向
	public Vector3 rotate = new Vector3(22.388f, -39.8f, 0);

	// 移動距離の判定閾値
	private const float MOVE_THRESHOLD = 0.001f;

	void Update () {
		if (cameraTargetGo == null || distance == 0) {
			return;
		}

		// 向きの指定
		Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(rotate), Vector3.one);
		Vector3 newPos = new Vector3(0, 0, distance);
		// Rotating (0,0,distance) gives the offset along the facing direction, and stepping back
		// by it puts the target straight ahead.
		Vector3 rotatedPos = m.MultiplyVector(newPos);
		transform.position = cameraTargetGo.transform.position - rotatedPos;
		transform.rotation = Quaternion.Euler( rotate );
	}
}
