/*
 * Simulates a paper strip unrolling from a roll at launchSpeed. The strip is a chain of pooled
 * pieces, each with six joints, and pieces that lie on the ground are retired. Each frame Update
 * calls Pull, which lengthens the newest piece by speed times deltaTime; once that would pass full
 * length, Pull starts new pieces from StageResource objects and a queue of reusable PaperGrid
 * holders. Update then moves joints by their velocities, applies drag and gravity, limits joint
 * spacing and pins each older piece to the piece added after it. Resting pieces are faded from the
 * oldest end, and the wait before fading shrinks as the pile grows.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaperControl : MonoBehaviour
{
    private const float PAPER_PIECE_LENGTH = 1.0f;
    private const float PDIST_MIN = 0.05f;
    private const float PAPER_FRICTION = 0.2f;
    private const float PAPER_GRAVITY = -5.0f;
    private const float GROUND_Y = 0.06f;
    private const float DETECT_GROUND_Y = 0.15f;
    private const float STAY_TIME_MIN = 0.2f;
    private const float STAY_TIME_MAX = 1.5f;
    private const int STAY_PAPER_COUNT_MIN = 6;
    private const int STAY_PAPER_COUNT_MAX = 12;
    private const float ROLL_RADIUS = 0.05f;  // TV紙の芯の半径
    /// <summary>
    /// Holds one piece of the strip: six joint transforms found by name, their velocities, the
    /// piece's cloth and fader, and the time all joints first came to rest on the ground, which is
    /// negative while any joint is off it.
    /// </summary>
    public class PaperGrid
    {
        public const int PNUM = 6;  // 6個で1本(1パーツ)
        public PaperFader fader;
        public SkinnedMeshRenderer skinRe;
        public Cloth cloth;
        public Transform[] p;
        public Vector3[] pv;
        public float stayTime;
        public bool bClothEnable;

        public PaperGrid()
        {
            p = new Transform[PNUM];
            pv = new Vector3[PNUM];
        }

        /// <summary>
        /// Lays the joints along the path that paper launched at velocity v would follow for time
        /// t, so a piece started mid-frame begins partway along. Joint i uses time t*i/6, so joint
        /// 0 sits exactly at pos; with t = 0.016, joint 3 uses 0.008. Cloth is switched off and its
        /// pending transform motion cleared, so the move from the pool position is not fed into the
        /// cloth simulation.
        /// </summary>
        public void Init(GameObject _go, Vector3 pos, Vector3 v, float t)
        {
            fader = _go.GetComponent<PaperFader>();
            fader.Init();

            Transform[] tfs = _go.GetComponentsInChildren<Transform>();
            foreach (var tf in tfs)
            {
                // The object must have children named p0 to p5 and one named Plane carrying the
                // renderer and Cloth; later code uses these slots without null checks.
                if (tf.name == "p0"){ p[0] = tf; continue; }
                if (tf.name == "p1"){ p[1] = tf; continue; }
                if (tf.name == "p2"){ p[2] = tf; continue; }
                if (tf.name == "p3"){ p[3] = tf; continue; }
                if (tf.name == "p4"){ p[4] = tf; continue; }
                if (tf.name == "p5"){ p[5] = tf; continue; }
                if (tf.name == "Plane")
                {
                    skinRe = tf.gameObject.GetComponent< SkinnedMeshRenderer>();
                    cloth = tf.gameObject.GetComponent< Cloth>();
                    continue;
                }
            }
            Vector3 frontV = -v;
            Vector3 right = Vector3.right;
            Vector3 up = Vector3.Cross(frontV, right);
            for (int i = 0; i < PNUM; i++)
            {
                float tt = t * (float)i / (float)PNUM;
                Vector3 pv_ = v - v * PAPER_FRICTION * tt;
                pv_.y += PAPER_GRAVITY * tt;
                Vector3 p_ = pos;
                float tt2 = tt * tt;
                p_.x += (v.x * 0.8f) * 0.5f * tt2;
                p_.z += (v.z * 0.8f) * 0.5f * tt2;
                p_.y += (v.y * 0.8f * 0.5f + -2.5f) * tt2;
                p[i].position = p_;
                p[i].rotation = Quaternion.LookRotation(up, right);
                pv[i] = pv_;
            }
            stayTime = -1.0f;
            cloth.SetEnabledFading(false, 0.0f);
            cloth.ClearTransformMotion();
            bClothEnable = false;
        }

        /// <summary>
        /// Stretches each joint along local x by the fraction of full length the piece has reached.
        /// The first time scale reaches 1, cloth fades in over 0.5 seconds, and bClothEnable
        /// prevents a second call.
        /// </summary>
        public void SetScale(float scale)
        {
            for (int i = 0; i < PNUM; i++)
            {
                p[i].transform.localScale = new Vector3(scale, 1, 1);
            }
            if (scale >= 1.0f
            && !bClothEnable)
            {
                cloth.SetEnabledFading(true, 0.5f);
                bClothEnable = true;
            }
        }
        /// <summary>
        /// Orients each joint along the strip using the direction from the next joint back to it;
        /// the last joint reuses the previous segment's direction. A joint keeps its old rotation
        /// when its segment is shorter than 0.001 or runs parallel to world x, which makes the
        /// cross product vanish.
        /// </summary>
        public void SetRotation()
        {
            for (int i = 0; i < PNUM; i++)
            {
                Vector3 frontV;
                if (i < PNUM-1)
                {
                    frontV = p[i].transform.position - p[i+1].transform.position;
                }
                else
                {
                    frontV = p[i-1].transform.position - p[i].transform.position;
                }
                if (frontV.magnitude < 0.001f) continue;
                frontV.Normalize();
                Vector3 right = Vector3.right;
                Vector3 up = Vector3.Cross(frontV, right);
                if (up.magnitude < 0.001f) continue;
                p[i].rotation = Quaternion.LookRotation(up, right);
            }
        }
        /// <summary>
        /// Gives every joint one fixed orientation, facing world back with world right as up; only
        /// pieces other than the newest use it.
        /// </summary>
        public void ResetRotation()
        {
            for (int i = 0; i < PNUM; i++)
            {
                Vector3 right = Vector3.right;
                Vector3 frontV = Vector3.back;
                p[i].rotation = Quaternion.LookRotation(frontV, right);
            }
        }
    }
    /// <summary>
    /// Emptied holders awaiting reuse; their GameObjects are returned to StageResource separately,
    /// by PaperFader, once the fade ends.
    /// </summary>
    private Queue<PaperGrid> freePaperGrids;
    /// <summary>
    /// Length reached by the newest piece, from 0 up to PAPER_PIECE_LENGTH.
    /// </summary>
    private float latestOneLength;
    /// <summary>
    /// Live pieces, oldest first; the last entry is the newest, whose joint 0 stays at the launch
    /// point.
    /// </summary>
    private List<PaperGrid> paperList;

    [Range(0.0f, 180.0f)]
    public float launchAngle;

    [Range(0.0f, 100.0f)]
    public float launchSpeed;

    void Start()
    {
        Init();
    }
	
    void Init()
    {
        freePaperGrids = new Queue<PaperGrid>();
        paperList = new List<PaperGrid>();
    }

    /// <summary>
    /// Exit point on the roll's surface: a point ROLL_RADIUS behind the centre, rotated about x by
    /// launchAngle. At angle 0 this is 0.05 behind transform.position.
    /// </summary>
    Vector3 GetLaunchPos()
    {
        Quaternion q = Quaternion.Euler(launchAngle, 0, 0);
        Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
        Vector3 ret = rot.MultiplyVector(Vector3.back * ROLL_RADIUS);
        return ret + this.transform.position;
    }
    /// <summary>
    /// Unit exit direction: straight down, rotated by the same angle, so at angle 0 it is (0, -1,
    /// 0).
    /// </summary>
    Vector3 GetLaunchNV()
    {
        Quaternion q = Quaternion.Euler(launchAngle, 0, 0);
        Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
        Vector3 ret = rot.MultiplyVector(Vector3.down);
        return ret;
    }

    /// <summary>
    /// Tops up the newest piece first and spills any length past full into new pieces of at most
    /// PAPER_PIECE_LENGTH each; stT tracks the length fed so far this frame. Example: speed 10,
    /// deltaTime 0.016, newest at 0.9. Then t = 0.16, 0.1 completes the piece, a new piece gets
    /// 0.06, stT ends at 0.16, and Init receives 0.16 / 10 = 0.016. At speed 0 nothing is fed, so
    /// the division by speed is never reached.
    /// </summary>
    void Pull(float speed)
    {
        float t = speed*Time.deltaTime;	// 紙が出る長さ.
        float stT = 0.0f;	// 開始から紙が出た長さ.
        if (paperList.Count > 0)
        {
            if (latestOneLength + t > PAPER_PIECE_LENGTH)
            {
                // 上限越えるので1個排出する.
                t -= PAPER_PIECE_LENGTH - latestOneLength;
                stT += PAPER_PIECE_LENGTH - latestOneLength;
            }
            else
            {
                latestOneLength += t;
                stT += t;
                t = 0;
            }
        }
        while (t > 0.0001f)
        {
            GameObject go = StageResource.GetInstance().GetFreeClothGrid();
            go.transform.parent = this.transform;
            go.transform.position = this.transform.position;
            go.SetActive(true);
            PaperGrid pg = null;
            if (freePaperGrids.Count > 0)
            {
                pg = freePaperGrids.Dequeue();
            }
            else
            {
                pg = new PaperGrid();
            }
            float oneLength = (t > PAPER_PIECE_LENGTH) ? PAPER_PIECE_LENGTH : t;
            t -= oneLength;
            stT += oneLength;

            latestOneLength = oneLength;
            Vector3 nv = GetLaunchNV();
            // The sideways component is replaced by a random value in [-0.1, 0.1] before scaling
            // by speed, so pieces drift slightly apart.
            nv.x = UnityEngine.Random.Range(-0.1f, 0.1f);
            pg.Init(go, GetLaunchPos(), nv * speed, stT / speed);
            paperList.Add(pg);
        }
    }

    void Update()
    {
        Pull(launchSpeed);

        // Walks from newest to oldest, so each older piece pins its joint 0 to a newer piece that
        // has already been updated this frame.
        for (int i = paperList.Count - 1; i >= 0; i--)
        {
            var pg = paperList[i];
            if (i == (paperList.Count - 1))
            {
                // 最後の紙の場合.
                float scale = latestOneLength / PAPER_PIECE_LENGTH;
                // A piece at 0.4 of full length gets scale 0.4 and keeps its cloth off.
                pg.SetScale(scale);

                // Joint 0 is never integrated. For the newest piece it stays where Init put it;
                // older pieces have it pinned below.
                for (int k = 1; k < PaperGrid.PNUM; k++)
                {
                    pg.p[k].transform.position += pg.pv[k] * Time.deltaTime;
                }
                for (int k = 1; k < PaperGrid.PNUM; k++)
                {
                    // 空気抵抗(?)
                    pg.pv[k] -= pg.pv[k] * PAPER_FRICTION * Time.deltaTime;
                    // 重力
                    pg.pv[k].y += PAPER_GRAVITY * Time.deltaTime;
                }

                // Maximum joint spacing follows the current length: at 0.4 it is 0.4 / 5 = 0.08.
                float pdist = latestOneLength / (float)(PaperGrid.PNUM - 1);
                for (int k = 1; k < PaperGrid.PNUM; k++)
                {
                    float dist = Vector3.Distance(pg.p[k - 1].transform.position, pg.p[k].transform.position);
                    // A joint farther than pdist from the previous one is pulled back to exactly
                    // pdist. A joint nearer than PDIST_MIN is pushed a further PDIST_MIN outward,
                    // along -z if the two coincide. Working from joint 1 up means each step
                    // measures against an already corrected joint.
                    if (dist > pdist)
                    {
                        // 離れすぎ.
                        Vector3 pdif = Vector3.ClampMagnitude(pg.p[k].transform.position - pg.p[k - 1].transform.position, pdist);
                        pg.p[k].transform.position = pg.p[k - 1].transform.position + pdif;
                    }
                    else if (dist < PDIST_MIN)
                    {
                        // 近すぎ.
                        Vector3 pdif = pg.p[k].transform.position - pg.p[k - 1].transform.position;
                        if (pdif.magnitude < 0.0001f)
                        {
                            pdif = new Vector3(0, 0, -1);
                        }
                        pdif = pdif.normalized * PDIST_MIN;
                        pg.p[k].transform.position = pg.p[k].transform.position + pdif;
                    }
                }

                // Only the newest piece gets per-joint orientation that follows its shape.
                pg.SetRotation();
            }
            else
            {
                // Older pieces are full length; scale 1 also switches their cloth on if it is
                // still off.
                pg.SetScale(1.0f);
                for (int k = 1; k < PaperGrid.PNUM; k++)
                {
                    // 進行.
                    pg.p[k].transform.position = pg.p[k].transform.position + pg.pv[k]*Time.deltaTime;
                }
                for (int k = 1; k < PaperGrid.PNUM; k++)
                {
                    // 空気抵抗(?)
                    pg.pv[k] -= pg.pv[k] * PAPER_FRICTION * Time.deltaTime;
                    // 重力
                    pg.pv[k].y += PAPER_GRAVITY * Time.deltaTime;
                }
                // 最後のパーツ以外は後ろのパーツを引っ張る.
                pg.p[0].transform.position = paperList[i + 1].p[PaperGrid.PNUM - 1].transform.position;

                // Full-length spacing: 1 / 5 = 0.2 per segment.
                float pdist = PAPER_PIECE_LENGTH / (float)(PaperGrid.PNUM - 1);
                for (int k = 1; k < PaperGrid.PNUM; k++)
                {
                    float dist = Vector3.Distance(pg.p[k - 1].transform.position, pg.p[k].transform.position);
                    if (dist > pdist)
                    {
                        // 離れすぎ.
                        Vector3 pdif = Vector3.ClampMagnitude(pg.p[k].transform.position - pg.p[k-1].transform.position, pdist);
                        pg.p[k].transform.position = pg.p[k-1].transform.position + pdif;
                    }
                    else if (dist < PDIST_MIN)
                    {
                        // 近すぎ.
                        Vector3 pdif = pg.p[k].transform.position - pg.p[k-1].transform.position;
                        if (pdif.magnitude < 0.0001f)
                        {
                            pdif = new Vector3(0, 0, -1);
                        }
                        pdif = pdif.normalized * PDIST_MIN;
                        pg.p[k].transform.position = pg.p[k].transform.position + pdif;
                    }
                }

                pg.ResetRotation();
            }
        }
        // Ground pass over every piece. Joints below GROUND_Y are lifted to it and lose their
        // vertical velocity. A piece counts as resting only when all six joints are at or below
        // DETECT_GROUND_Y; stayTime keeps the first frame of that rest and resets to -1 whenever
        // any joint rises above.
        for (int i = 0; i < paperList.Count; i++)
        {
            PaperGrid pg = paperList[i];
            int stayCnt = 0;
            for (int k = 0; k < PaperGrid.PNUM; k++)
            {
                Vector3 v = pg.p[k].transform.position;
                if (v.y <= GROUND_Y)
                {
                    v.y = GROUND_Y;
                    pg.p[k].transform.position = v;
                    pg.pv[k].y = 0.0f;
                }
                if (v.y <= DETECT_GROUND_Y)
                {
                    stayCnt += 1;
                }
            }
            if (stayCnt < PaperGrid.PNUM)
            {
                pg.stayTime = -1.0f;
            }
            else
            {
                if (pg.stayTime < 0.0f)
                {
                    pg.stayTime = Time.time;
                }
            }
        }

        // The wait before retiring shrinks as pieces pile up: 6 or fewer pieces wait 1.5 s, 12 or
        // more wait 0.2 s, and 9 give stayT 0.5 and a wait of 0.85 s.
        float stayT = Mathf.Clamp01((paperList.Count - STAY_PAPER_COUNT_MIN) / (float)(STAY_PAPER_COUNT_MAX - STAY_PAPER_COUNT_MIN));
        float stayTime = Mathf.Lerp(STAY_TIME_MAX, STAY_TIME_MIN, stayT);
        // Removal happens only at the oldest end and stops at the first piece that has not rested
        // long enough, so a resting newer piece waits behind it. A removed piece starts its fade,
        // and its holder is queued for reuse.
        while (paperList.Count > 0)
        {
            PaperGrid pg = paperList[0];
            if (pg.stayTime < 0.0f) break;
            if (Time.time - pg.stayTime >= (stayTime))
            {
                pg.fader.FadeStart();
                freePaperGrids.Enqueue(pg);
                paperList.RemoveAt(0);
            }
            else
            {
                break;
            }
        }
    }
}
