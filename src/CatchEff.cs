/*
 * Adds one base sortingOrder to every sprite and particle renderer under this object, keeping
 * their authored relative orders. A SetOrder call before Start only stores the value, and Start
 * then applies it. For example, order 500 on a renderer authored at 3 gives 503.
 */
using UnityEngine;

public class CatchEff : MonoBehaviour {

	public int order;
	
	SpriteRenderer[] sprRes;
	ParticleSystemRenderer[] pRes;
	int[] orders;
	bool bStarted;
	
	// Use this for initialization
	void Start () {
		sprRes = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		pRes = gameObject.GetComponentsInChildren<ParticleSystemRenderer>(true);
		orders = new int[sprRes.Length + pRes.Length];
		for(int i=0; i<sprRes.Length; i++) {
			orders[i] = sprRes[i].sortingOrder;
		}
		for(int i=0; i<pRes.Length; i++) {
			orders[i+sprRes.Length] = pRes[i].sortingOrder;
		}
		bStarted = true;
		
		SetOrder (order);
	}
	
	public void SetOrder(int _order) {
		order = _order;
		if(!bStarted)
			return;
		
		for(int i=0; i<sprRes.Length; i++) {
			sprRes[i].sortingOrder = order + orders[i];
		}
		for(int i=0; i<pRes.Length; i++) {
			pRes[i].sortingOrder = order + orders[i+sprRes.Length];
		}
	}
}
