/*
 * Draws a full-screen black or white overlay whose alpha moves linearly from its current value
 * toward 0 or 1 over a set time. FadeIn and FadeOut record the start alpha, target and start time,
 * Update interpolates, and OnGUI draws only while alpha is above zero. GetInstance returns the
 * last instance that ran Awake.
 */
using UnityEngine;


public class FadeManager : MonoBehaviour
{

    /* プライベート変数 */
    const float DEFAULT_FADE_TIME = 0.25f;

    float fadeAlpha;

    float startAlpha;
    float targetAlpha;
    float fadeTime;
    float startTime;

    bool bBlack = true;


	private static FadeManager instance = null;
	public static FadeManager GetInstance(){
		return instance;
	}
	
	void Awake()
	{
		instance = this;
	}

    // Update is called once per frame
    void Update()
    {
        if (fadeAlpha != targetAlpha)
        {
            // Example: in a 0.25 s fade from 0 to 1, at 0.1 s the ratio is 0.4 and so is alpha.
            // The clamp at 1 lands alpha exactly on the target, which stops further updates.
            float ratio = (Time.time - startTime) / fadeTime;
            if (ratio > 1.0f)
            {
                ratio = 1.0f;
            }

            fadeAlpha = (1.0f - ratio) * startAlpha + ratio * targetAlpha;
        }
    }

    void OnGUI()
    {
        if (fadeAlpha > 0.0f)
        {
            if (bBlack == true)
            {
                GUI.color = new Color(0.0f, 0.0f, 0.0f, fadeAlpha);
            }
            else
            {
                GUI.color = new Color(1.0f, 1.0f, 1.0f, fadeAlpha);
            }
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture, ScaleMode.StretchToFill, false);
        }
    }


    public void Black()
    {
        bBlack = true;
    }

    public void White()
    {
        bBlack = false;
    }

    public void FadeOut(float time = DEFAULT_FADE_TIME)
    {
        if (time > 0.0f)
        {
            fadeTime = time;
            startTime = Time.time;
        }
        else
        {
            // A zero or negative time backdates the start by a full second over a one-second fade,
            // so the next Update gets ratio 1 and jumps straight to the target.
            fadeTime = 1.0f;
            startTime = Time.time - 1.0f;
        }
        startAlpha = fadeAlpha;
        targetAlpha = 1.0f;
    }

    public void FadeIn(float time = DEFAULT_FADE_TIME)
    {
        if (time > 0.0f)
        {
            fadeTime = time;
            startTime = Time.time;
        }
        else
        {
            fadeTime = 1.0f;
            startTime = Time.time - 1.0f;
        }
        startAlpha = fadeAlpha;
        targetAlpha = 0.0f;
    }

    public float FadeAlpha
    {
        get
        {
            return fadeAlpha;
        }
    }


}
