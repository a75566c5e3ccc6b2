/*
 * Pools the stage's cloth-grid objects. GetFreeClothGrid takes a parked grid from a first-in
 * first-out queue, or instantiates a new grid and hooks its cloth to the floor capsule when the
 * queue is empty. ReleaseClothGrid deactivates a grid, moves it under disableObjectsRoot and
 * queues it again. Awake sets the static instance, so callers need Awake to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageResource : MonoBehaviour {

    private static StageResource instance = null;

    public static StageResource GetInstance() {
        return instance;
    }

    public Transform disableObjectsRoot;

    public GameObject clothGridPrefab;

    public CapsuleCollider floorCapsule;

    private Queue<GameObject> freeClothGrids;

    void Awake() {
        instance = this;
        Init();
    }

    void Init() {
        freeClothGrids = new Queue<GameObject>();
    }

    public GameObject GetFreeClothGrid() {
        GameObject go = null;

        // A reused grid comes back as ReleaseClothGrid left it, inactive and under
        // disableObjectsRoot, so the caller must activate and reparent it.
        if(freeClothGrids.Count > 0) {
            go = freeClothGrids.Dequeue();
        } else {
            go = Object.Instantiate(clothGridPrefab);
            // クロスに衝突判定を設定。同じプレハブを使用しているからメッシュ上限$65,535を越さないために分割して配置しているのでここで設定する必要がある。
            go.transform.Find("Plane").GetComponent<Cloth>().capsuleColliders = new CapsuleCollider[] { floorCapsule };
        }

        return go;
    }

    public void ReleaseClothGrid(GameObject go) {
        go.SetActive(false);
        go.transform.parent = disableObjectsRoot;
        freeClothGrids.Enqueue(go);
    }
}
