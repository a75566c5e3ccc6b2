/*
 * Fades a paper piece out over one second, then hands its GameObject back to StageResource. Start
 * copies fadeMat so that alpha changes affect only this object. PaperControl calls Init when it
 * reuses the object and FadeStart when it retires the piece.
 */
using UnityEngine;

public class PaperFader : MonoBehaviour
{
    private const float FADE_TIME = 1.0f;
    public SkinnedMeshRenderer paperRe;
    public Material normalMat;
    public Material fadeMat;
    private bool bFade;
    private float fadeStartTime;
    private Material instanceFadeMat;
	// Use this for initialization
	void Start ()
    {
        bFade = false;
        instanceFadeMat = Instantiate(fadeMat);
	}
    public void Init()
    {
        bFade = false;
        paperRe.material = normalMat;
    }
    public void FadeStart()
    {
        if (!bFade)
        {
            bFade = true;
            paperRe.material = instanceFadeMat;
            fadeStartTime = Time.time;
        }
    }

    // Update is called once per frame
    void Update ()
    {
	    if (bFade)
	    {
	        // Alpha falls linearly from 1 to 0; half a second in it is 0.5.
	        float t = Mathf.Clamp01((Time.time - fadeStartTime) / FADE_TIME);
	        instanceFadeMat.color = new Color(1,1,1, 1.0f - t);
	        if (t >= 1.0f)
	        {
                StageResource.GetInstance().ReleaseClothGrid(this.gameObject);
	            return;
	        }
	    }
	}
    void OnDestroy()
    {
        // The per-object material copy made in Start is destroyed with this component.
        paperRe.material = null;
        if (instanceFadeMat)
        {
            Destroy(instanceFadeMat);
        }
    }
}
