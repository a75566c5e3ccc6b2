/*
 * Keeps an Animator cycling between an idle state named piyo and a jump: on each visit to the idle
 * state a random wait of 0 to 1 second is drawn, and the jump trigger fires once it passes.
 */
using UnityEngine;

public class Piyo : MonoBehaviour
{
    private const float INTERVAL = 0.5f;
    private Animator myAnimator;
    private int piyoHash;
    private int jumpTriggerHash;
    private float waitStartTime;
    private float waitDuration;

    // Use this for initialization
    void Start()
    {
        myAnimator = GetComponent<Animator>();
        piyoHash = Animator.StringToHash("piyo");
        jumpTriggerHash = Animator.StringToHash("jump");
        // A negative value means no wait has been drawn for the current idle visit.
        waitDuration = -1.0f;
    }
	
    // Update is called once per frame
    void Update()
    {
        if (myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == piyoHash)
        {
            // 待機中.
            if (waitDuration < 0.0f)
            {
                waitDuration = UnityEngine.Random.Range(0.0f, 1.0f);
                waitStartTime = Time.time;
            }
            if (Time.time - waitStartTime >= waitDuration)
            {
                myAnimator.SetTrigger(jumpTriggerHash);
                // Reset so the next idle visit draws a fresh wait.
                waitDuration = -1.0f;
            }
        }
    }
}
