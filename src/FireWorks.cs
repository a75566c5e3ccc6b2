/*
 * Launches pooled firework objects at random intervals of 0.5 to 2 seconds from a point that
 * follows the constrant transform. Each rocket rises under constant gravity with a small random
 * sideways drift. It bursts into a colored particle effect at 1.5 seconds and returns to the pool
 * at 5 seconds. Spent objects wait in freeObjs and are reused before new prefab instances are
 * made. Each launch also puts toiletControl into its HanabiFire phase, and Clean releases all
 * active objects at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FireWorks : MonoBehaviour
{

    /* 定数 */
    const float EMIT_DURATION_MIN = 0.5f;
    const float EMIT_DURATION_MAX = 2.0f;

    const float LAUNCH_SPEED_MIN = 2.5f;
    const float LAUNCH_SPEED_MAX = 3.5f;
    const float LAUNCH_XSPEED_MIN = 0.0f;
    const float LAUNCH_XSPEED_MAX = 0.25f;
    const float GRAVITY = 2.0f;

    const float BOMB_TIME = 1.5f;
    const float RELEASE_TIME = 5.0f;

    /* パブリック変数 */
    public GameObject hanabiFirePrefab;
    public GameObject hanabiBombPrefab;
    public Transform constrant;
    public ToiletControl toiletControl;
    public GameObject cameraGo;

    /* プライベート変数 */
    List<HanabiObj> activeObjs;
    Queue<HanabiObj> freeObjs;
    Queue<HanabiObj> removeObjs;

    float prevEntryTime;
    float emitDuration;

    Color[] colors = {
        new Color(255.0f / 255.0f, 0.0f / 255.0f, 23.0f / 255.0f),
        new Color(0.0f / 255.0f, 30.0f / 255.0f, 0.0f / 255.0f),
        new Color(251.0f / 255.0f, 0.0f / 255.0f, 255.0f / 255.0f),
        new Color(0.0f / 255.0f, 176.0f / 255.0f, 255.0f / 255.0f),
        new Color(255.0f / 255.0f, 231.0f / 255.0f, 49.0f / 255.0f)
    };

    // Use this for initialization
    void Start()
    {
        activeObjs = new List<HanabiObj>();
        freeObjs = new Queue<HanabiObj>();
        removeObjs = new Queue<HanabiObj>();

        // Backdating the last entry by the maximum interval makes the first launch happen on the
        // first Update.
        prevEntryTime = Time.time - EMIT_DURATION_MAX;
        emitDuration = EMIT_DURATION_MAX;
    }

    public void Clean()
    {
        // ObjRelease removes the object from activeObjs, so taking index 0 on each pass empties
        // the list.
        while (activeObjs.Count > 0)
        {
            HanabiObj obj = activeObjs[0];
            ObjRelease(obj);
        }
    }

    void ObjRelease(HanabiObj obj)
    {
        obj.fireGo.SetActive(false);
        obj.bombGo.SetActive(false);
        activeObjs.Remove(obj);
        freeObjs.Enqueue(obj);
    }

    // Update is called once per frame
    void Update()
    {
        // 座標から、参照する。
        this.transform.position = constrant.position;

        if (Time.time - prevEntryTime >= emitDuration)
        {
            HanabiObj obj = null;
            if (freeObjs.Count > 0)
            {
                obj = freeObjs.Dequeue();
            }
            else
            {
                // When the pool is empty, both prefabs are instantiated and their Billboard
                // components are given the camera.
                obj = new HanabiObj();
                obj.fireGo = GameObject.Instantiate(hanabiFirePrefab);
                obj.fireGo.GetComponent<Billboard>().cameraGo = cameraGo;
                obj.bombGo = GameObject.Instantiate(hanabiBombPrefab);
                obj.bombGo.GetComponent<Billboard>().cameraGo = cameraGo;
            }
            obj.fireGo.SetActive(true);
            obj.fireGo.transform.position = this.transform.position;
            ParticleSystem particle = obj.fireGo.GetComponent<ParticleSystem>();
            // Clear and Stop before Play restart a reused particle system from nothing instead of
            // continuing its old particles.
            particle.Clear();
            particle.Stop();
            particle.Play();

            obj.bombGo.SetActive(false);
            obj.speed = Random.Range(LAUNCH_SPEED_MIN, LAUNCH_SPEED_MAX);
            obj.xSpeed = Random.Range(LAUNCH_XSPEED_MIN, LAUNCH_XSPEED_MAX);
            obj.startTime = Time.time;

            activeObjs.Add(obj);

            prevEntryTime = Time.time;
            // The next launch comes 0.5 to 2 seconds after this one.
            emitDuration = Random.Range(EMIT_DURATION_MIN, EMIT_DURATION_MAX);

            toiletControl.SetPhase(ToiletControl.Phase.HanabiFire);
        }

        // Expired objects are only queued here and released after the loop, because removing from
        // activeObjs while enumerating it would throw.
        foreach (HanabiObj obj in activeObjs)
        {
            float lastTime = Time.time - obj.startTime;
            if (lastTime >= RELEASE_TIME)
            {
                removeObjs.Enqueue(obj);
            }
            else if (lastTime >= BOMB_TIME && obj.bombGo.activeSelf == false)
            {
                // Runs once per rocket, since an active bomb marks that the burst has already
                // happened. The burst starts at the rocket's position, and the rocket is then
                // hidden.
                obj.bombGo.SetActive(true);
                obj.bombGo.transform.position = obj.fireGo.transform.position;
                ParticleSystem particle = obj.bombGo.GetComponent<ParticleSystem>();
                particle.Clear();
                particle.Stop();
                ParticleSystem.ColorOverLifetimeModule module = particle.colorOverLifetime;
                Gradient gradient = module.color.gradient;
                // Only the first color key is replaced, with a random entry from colors; the alpha
                // keys go back unchanged.
                GradientColorKey[] keys = gradient.colorKeys;
                GradientAlphaKey[] alphaKeys = gradient.alphaKeys;
                keys[0].color = colors[Random.Range(0, colors.Length)];
                gradient.SetKeys(keys, alphaKeys);
                module.color = gradient;
                particle.Play();

                obj.fireGo.SetActive(false);
            }
            else
            {
                // Projectile step: x drifts at xSpeed and speed drops by 2 per second. A launch at
                // 3 peaks after 1.5 seconds, right at the burst time.
                Vector3 pos = obj.fireGo.transform.position;

                pos.x += obj.xSpeed * Time.deltaTime;

                obj.speed -= GRAVITY * Time.deltaTime;
                pos.y += obj.speed * Time.deltaTime;
                obj.fireGo.transform.position = pos;
            }
        }

        while (removeObjs.Count > 0)
        {
            HanabiObj obj = removeObjs.Dequeue();
            ObjRelease(obj);
        }
    }

    public class HanabiObj
    {
        public GameObject fireGo;
        public GameObject bombGo;
        public float speed;
        public float xSpeed;
        public float startTime;
    }
}
