using UnityEngine;

/// <summary>
/// Keeps this object at the constraint's position every frame.
/// </summary>
public class Fountain : MonoBehaviour {


    /* パブリック変数 */
    public Transform constrant;

    // Update is called once per frame
    void Update()
    {
        // 座標から、参照する。
        this.transform.position = constrant.position;
    }
}
