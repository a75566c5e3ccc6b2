/*
 * Drives one friend cat's Animator. SetCat picks the cat's base skin state, SetPhase shows or
 * hides the cat and its paper root, and Update advances a looping PullDown parameter. In the
 * Excite phase, whenever the layer is not in the cat's excite state, Update waits a random 0 to
 * 1.5 seconds and then plays it. Cat ids start at 1, and each cat maps to two skin states.
 */
using UnityEngine;

public class FriendControl : MonoBehaviour {

    /// <summary>
    /// PullDown increases by these amounts per second and wraps at 1, giving 2 cycles a second in
    /// Normal and 4 in Excite.
    /// </summary>
    const float NORMAL_PULLDOWN = 2.0f;
    const float EXCITE_PULLDOWN = 4.0f;

    public enum Phase
    {
        Disable,
        Normal,
        Excite,
    }

    /* パブリック変数 */
    public Camera cameraGo;
    public Animator catAnimator;
    public GameObject catDispGo;
    public GameObject paperRootDispGo;

    /* プライベート変数 */
    int animSkinLayer;
    int[] skinStateHashes;

    int exciteLevelHash;
    int pullDownHash;
    float pullDown;

    int catId = -1;

    Phase curPhase;
    float exciteWaitStartTime;
    float exciteWaitDuration;

    Vector3 orgPaperPos;

	// Use this for initialization
	void Start () 
    {
        animSkinLayer = catAnimator.GetLayerIndex("SkinLayer");
        // States come in pairs, base then excite, so cat n uses indexes (n-1)*2 and (n-1)*2+1. For
        // example, cat 3 maps to skin3 at 4 and skin3Excite at 5. The twenty names cover cats 1 to
        // 10.
        string[] stateNames = { "skin1", "skin1Excite", "skin2", "skin2Excite", "skin3", "skin3Excite", "skin4", "skin4Excite", "skin5", "skin5Excite", "skin6", "skin6Excite", "skin7", "skin7Excite", "skin8", "skin8Excite", "skin9", "skin9Excite", "skin10", "skin10Excite" };
        skinStateHashes = new int[20];
        for (int i = 0; i < stateNames.Length; ++i)
        {
            skinStateHashes[i] = Animator.StringToHash(stateNames[i]);
        }
        exciteLevelHash = Animator.StringToHash("exciteLevel");
        pullDownHash = Animator.StringToHash("PullDown");


        catDispGo.SetActive(false);
        paperRootDispGo.SetActive(false);

        curPhase = Phase.Disable;

        pullDown = 0.0f;
	}

    public void SetCat(int _catId)
    {
        // Restarts the base skin at time 0. catId must be set before a Normal or Excite phase is
        // entered, because SetPhase and Update index with it.
        catAnimator.Play(skinStateHashes[(_catId-1)*2], animSkinLayer, 0.0f);
        catId = _catId;
    }

    public void SetPhase(Phase phaseId)
    {
        // Repeating the current phase returns early, so the animation is not restarted.
        if (curPhase == phaseId) 
        {
            return;
        }

        switch (phaseId)
        {
            case Phase.Disable:
                catDispGo.SetActive(false);
                paperRootDispGo.SetActive(false);
                break;

            case Phase.Normal:
            case Phase.Excite:
                paperRootDispGo.SetActive(true);
                catDispGo.SetActive(true);
                // Both visible phases start from the base skin and clear the excite wait, so
                // Update schedules a new delay.
                catAnimator.Play(skinStateHashes[(catId - 1) * 2], animSkinLayer, 0.0f);
                exciteWaitDuration = -1.0f;
                break;
        }

        curPhase = phaseId;
    }

	// Update is called once per frame
	void Update ()
    {
        if (curPhase != Phase.Disable)
        {
            if (curPhase == Phase.Normal)
            {
                pullDown += NORMAL_PULLDOWN * Time.deltaTime;
            }
            else
            {
                pullDown += EXCITE_PULLDOWN * Time.deltaTime;
            }
            // Wraps back into 0..1 by subtracting, which keeps the overshoot: 0.98 plus 0.04
            // becomes 0.02.
            if (pullDown > 1.0f)
            {
                pullDown -= 1.0f;
            }

            catAnimator.SetFloat(exciteLevelHash, 1.0f);
            catAnimator.SetFloat(pullDownHash, pullDown);
        }

        if (curPhase == Phase.Excite)
        {
            // A negative duration means no wait is pending. A wait starts only while the layer is
            // not already in the excite state.
            if (exciteWaitDuration < 0.0f)
            {
                if (catAnimator.GetCurrentAnimatorStateInfo(animSkinLayer).shortNameHash != skinStateHashes[(catId-1)*2+1])
                {
            	    exciteWaitDuration = Random.Range(0.0f, 1.5f);
            	    exciteWaitStartTime = Time.time;
                }
            }
            else if (Time.time - exciteWaitStartTime >= exciteWaitDuration)
            {
                // When the wait ends, the excite state plays and the wait is cleared, so the check
                // above starts over.
                catAnimator.Play(skinStateHashes[(catId - 1) * 2 + 1], animSkinLayer, 0.0f);
                exciteWaitDuration = -1.0f;
            }
        }
	}
}
