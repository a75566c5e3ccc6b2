/*
 * Activates level objects by a 1-based level: only the object for that level, or the first lv
 * objects when bAdditive is set. Level 0, which Start applies, deactivates all of them.
 */
using UnityEngine;

public class DObjLevelSelector : MonoBehaviour {

	public GameObject[] levelGos;
	public bool bAdditive;
	public int level;

	// Use this for initialization
	void Start () {
		SetLevel(0);
	}
	
	public void SetLevel(int lv) {
		
		if(!bAdditive) {
			for(int i=0; i<levelGos.Length; i++) {
				levelGos[i].SetActive(i+1==lv);
			}
		}else{
			for(int i=0; i<levelGos.Length; i++) {
				levelGos[i].SetActive(i+1<=lv);
			}
		}
		level = lv;
	}
	
}
