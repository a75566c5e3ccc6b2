/*
 * Swaps the sprite of the inner roll to match the toilet's current function phase. SetPhase picks
 * the sprite by the phase's enum value, so innerSprs must hold Normal, Fountain, HanabiNormal,
 * HanabiFire and Laser at indices 0 to 4. HanabiFire is timed: Update switches back to
 * HanabiNormal once 0.5 s have passed since it was set.
 */
using UnityEngine;

public class ToiletControl : MonoBehaviour {
    
    public enum Phase {
        Idle = -1,
        Normal,
        Fountain,
        HanabiNormal,
        HanabiFire,
        Laser
    };

    const float FIRE_DURATION = 0.5f;

    public Phase phase;

    //内側トイレロールのスプライトレンダラ
    public SpriteRenderer innerRe;

    //フェーズに対応したスプライトを切り替えるため
    public Sprite[] innerSprs;

    float fireTime;

    // Use this for initialization
    void Start() {
        this.phase = Phase.Idle;
    }

    /// <summary>
    /// トイレ機能パターンを指定する
    /// </summary>
    /// <param name="_phase"></param>
    public void SetPhase(Phase _phase) {

        // Setting the same phase again is ignored, except for HanabiFire, which restarts its timer
        // so repeated triggers extend the fire. Idle has no case, so it keeps the current sprite
        // and only changes the phase.
        if (this.phase != Phase.HanabiFire && this.phase == _phase) {
            return;
        }

        switch (_phase) {
            case Phase.Normal:
                this.innerRe.sprite = this.innerSprs[(int)_phase];
                break;

            case Phase.Fountain:
                this.innerRe.sprite = this.innerSprs[(int)_phase];
                break;

            case Phase.HanabiNormal:
                this.innerRe.sprite = this.innerSprs[(int)_phase];
                break;

            case Phase.HanabiFire:
                this.innerRe.sprite = this.innerSprs[(int)_phase];
                this.fireTime = Time.time;
                break;

            case Phase.Laser:
                this.innerRe.sprite = this.innerSprs[(int)_phase];
                break;
        }

        this.phase = _phase;

    }

    // Update is called once per frame
    void Update() {
        //発光刺激ステートを続けることはない
        if (this.phase == Phase.HanabiFire) {
            var elapse = Time.time - this.fireTime;
            // The check uses Time.time, so the fire lasts 0.5 s of scaled game time.
            if (elapse >= ToiletControl.FIRE_DURATION) {
                SetPhase(Phase.HanabiNormal);
            }
        }
    }

}
