/*
 * Gives a mesh its own copies of an opaque and a transparent material, switching to the
 * transparent copy while color's alpha is below 1 and applying color to the active copy every
 * frame; on destroy both copies are released.
 */
using UnityEngine;

public class MeshColorFader : MonoBehaviour {

	public Material normalMat;			// 非透過材質(↑)
	public Material fadeMat;			// 透過材質

	public Color color = Color.white;

	MeshRenderer re;
	Material instanceNormalMat;
	Material instanceFadeMat;
	Material curMat;

	// Use this for initialization
	void Start () 
	{
		re = GetComponent<MeshRenderer>();
		
		// The copies keep color changes off the shared material assets.
		instanceNormalMat = GameObject.Instantiate(normalMat);
		instanceFadeMat = GameObject.Instantiate(fadeMat);

		re.material = instanceNormalMat;
		curMat = instanceNormalMat;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Material nextMat = instanceNormalMat;
		if(color.a < 1.0f)
		{
			nextMat = instanceFadeMat;
		}

		if(curMat != nextMat)
		{
			// 材質を切り替え
			re.material = nextMat;
			curMat = nextMat;
		}
		
		nextMat.color = color;
	}

	void OnDestroy()
	{
		if(re)
		{
			re.material = null;

			Destroy(instanceNormalMat);
			Destroy(instanceFadeMat);
		}
	}
}
