// Stand-in for the Unity engine's player loop: object registry, lifecycle messages in Unity's order,
// coroutines, scene loading, and the host-side calls (Host) that a player program or a test uses to
// step frames, touch, click and read the screen. Headless and single-threaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    internal interface IDeepCopy
    {
        object Copy(Dictionary<Object, Object> map);
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<Audio.AudioMixer> mixers = new List<Audio.AudioMixer>();
        internal static int deferDepth;
        internal static int frame;
        internal static double time, unscaledTime;
        internal static float deltaTime, timeScale = 1f;
        internal static Touch[] touches = new Touch[0];
        internal static string pendingScene;
        internal static int pendingSceneFrame;
        internal static AsyncOperation pendingSceneOp;
        internal static Action pendingInput;

        // IMGUI: what OnGUI drew this frame and last frame, and the host's pending click and typing.
        internal static List<string> guiDrawn = new List<string>(), guiLast = new List<string>();
        internal static string guiClick, guiLabel;
        internal static readonly Dictionary<string, string> guiTyped = new Dictionary<string, string>();

        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        static MethodInfo Message(Type type, string name, Type[] args)
        {
            string key = type.FullName + "." + name;
            if (messages.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            messages[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string name) { Send(mb, name, Type.EmptyTypes, null); }

        internal static void Send(MonoBehaviour mb, string name, Type[] argTypes, object[] args)
        {
            MethodInfo m = Message(mb.GetType(), name, argTypes);
            if (m == null)
                return;
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        internal static void LogException(Exception e)
        {
            string line = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
            Host.Errors.Add(line);
            Console.WriteLine(line);
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (deferDepth == 0 && c.gameObject.activeInHierarchy)
                    Wake(c.gameObject);
            }
        }

        /// <summary>Awake then OnEnable for each behaviour that has not had them, through the active subtree.</summary>
        internal static void Wake(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy)
                    continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && !mb.enableSent && go.activeInHierarchy)
                {
                    mb.enableSent = true;
                    Send(mb, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy)
                    Wake(child.gameObject);
        }

        /// <summary>OnDisable for enabled behaviours, and their coroutines stop, through the subtree that went inactive.</summary>
        static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb))
                    continue;
                StopRoutines(mb);
                if (mb.enableSent)
                {
                    mb.enableSent = false;
                    Send(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Sleep(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now && deferDepth == 0)
                Wake(go);
            else if (was && !now)
                Sleep(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.awoken || !b.gameObject.activeInHierarchy)
                return;
            if (mb.enabled && !mb.enableSent)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
        }

        static void StopRoutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in routines)
                if (co.owner == mb)
                    co.done = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            GameObject go = o as GameObject;
            if (go == null)
            {
                // A Transform is not removed from its object here; it is only flagged destroyed
                // below. Unity refuses to destroy a Transform and logs an error instead.
                if (o is Component c && !(c is Transform))
                {
                    if (c is MonoBehaviour mb)
                    {
                        StopRoutines(mb);
                        if (mb.enableSent)
                            Send(mb, "OnDisable");
                        if (mb.awoken)
                            Send(mb, "OnDestroy");
                        behaviours.Remove(mb);
                    }
                    c.gameObject.components.Remove(c);
                }
                o.destroyed = true;
                return;
            }
            if (go.activeInHierarchy)
                Sleep(go);
            DestroyTree(go);
            Transform parent = go.transform.parentTransform;
            if (parent != null)
                parent.children.Remove(go.transform);
            go.transform.parentTransform = null;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    StopRoutines(mb);
                    if (mb.awoken)
                        Send(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            Component component = original as Component;
            GameObject source = original as GameObject ?? component?.gameObject;
            if (source == null)
                return original.CopyAsset();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            deferDepth++;
            try
            {
                copy = CopyTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, (Component)pair.Value, map);
            }
            finally { deferDepth--; }
            if (deferDepth == 0 && copy.activeInHierarchy)
                Wake(copy);
            return component == null ? copy : map[component];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            Transform st = src.transform;
            GameObject dst = new GameObject(src.name, st is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            dst.SetActive(src.activeSelf);
            Transform dt = dst.transform;
            map[src] = dst;
            map[st] = dt;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            if (st is RectTransform srt)
                ((RectTransform)dt).anchoredPosition = srt.anchoredPosition;
            if (parent != null)
            {
                dt.parentTransform = parent;
                parent.children.Add(dt);
            }
            foreach (Component c in src.components)
            {
                if (c is Transform)
                    continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(nc);
                if (nc is MonoBehaviour mb)
                    behaviours.Add(mb);
                map[c] = nc;
            }
            foreach (Transform child in st.children)
                CopyTree(child.gameObject, dt, map);
            return dst;
        }

        /// <summary>
        /// Engine components keep all their state; scripts keep their serialized (public) fields, as a
        /// prefab would hold them. References into the copied hierarchy point at the copies.
        /// </summary>
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool isEngine = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only public, writable, serialized fields of a script are copied. A private
                    // field marked SerializeField is left at its default, unlike Unity's
                    // Instantiate, which copies it into the clone.
                    if (!isEngine && (!f.IsPublic || f.IsNotSerialized || f.IsInitOnly))
                        continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
            if (src is Behaviour b)
                ((Behaviour)dst).enabled = b.enabled;
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array a:
                    Array ac = (Array)a.Clone();
                    if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < a.Length; i++)
                            ac.SetValue(CopyValue(a.GetValue(i), map), i);
                    return ac;
                case IDeepCopy d:
                    return d.Copy(map);
                case IList list:
                    IList lc = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list)
                        lc.Add(CopyValue(e, map));
                    return lc;
                case IDictionary dict:
                    IDictionary dc = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in dict)
                        dc[e.Key] = CopyValue(e.Value, map);
                    return dc;
                // An instance of a plain class, such as a Serializable one held in a field or
                // list, is returned as is. The original and the clone then share it, unlike Unity,
                // which gives the clone its own copy.
                default:
                    return v;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            Advance(co);
            if (!co.done)
                routines.Add(co);
            return co;
        }

        /// <summary>Runs the routine to its next yield; a WaitUntil or WaitWhile that already holds goes straight on.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; }
                if (!more || co.done)
                {
                    co.done = true;
                    return;
                }
                object y = co.routine.Current;
                co.wait = y;
                co.yieldFrame = frame;
                if (y is WaitForSeconds ws)
                    co.until = time + ws.seconds;
                else if (y is WaitForSecondsRealtime wr)
                    co.until = unscaledTime + wr.seconds;
                else if (y is WaitUntil wu && Check(wu.predicate, true))
                    continue;
                else if (y is WaitWhile ww && Check(ww.predicate, false))
                    continue;
                return;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done || (endOfFrame != co.wait is WaitForEndOfFrame))
                    continue;
                // Waiting for the end of frame resumes this frame; anything else waits at least a frame.
                if (!endOfFrame && co.yieldFrame >= frame)
                    continue;
                const double eps = 1e-5;
                bool ready;
                switch (co.wait)
                {
                    case WaitForSeconds _: ready = time + eps >= co.until; break;
                    case WaitForSecondsRealtime _: ready = unscaledTime + eps >= co.until; break;
                    case WaitUntil wu: ready = Check(wu.predicate, true); break;
                    case WaitWhile ww: ready = Check(ww.predicate, false); break;
                    // Any other yield resumes after one frame whether or not it has finished. That
                    // includes a nested Coroutine or IEnumerator and an AsyncOperation such as a
                    // ResourceRequest. Unity waits for these to complete.
                    default: ready = true; break;
                }
                if (ready)
                    Advance(co);
            }
            routines.RemoveAll(co => co.done);
        }

        static bool Check(Func<bool> predicate, bool want)
        {
            try { return predicate() == want; }
            catch (Exception e) { LogException(e); return false; }
        }

        // ---- frames and scenes ----

        internal static void Step()
        {
            frame++;
            unscaledTime += Host.FrameLength;
            deltaTime = Host.FrameLength * timeScale;
            time += deltaTime;

            if (pendingScene != null && pendingSceneFrame < frame)
            {
                string name = pendingScene;
                AsyncOperation op = pendingSceneOp;
                pendingScene = null;
                if (LoadScene(name))
                    op.done = true;
            }

            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.destroyed || !mb.awoken || mb.started || !mb.isActiveAndEnabled)
                        continue;
                    mb.started = true;
                    any = true;
                    Send(mb, "Start");
                }
            }
            // The event system hands a click on to its control before the scripts' Updates.
            Action input = pendingInput;
            pendingInput = null;
            input?.Invoke();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                    Send(mb, "Update");
            RunRoutines(false);

            // As IMGUI does, a frame with a click or typing has an event pass before the repaint pass.
            if (guiClick != null || guiTyped.Count > 0)
                RunGui();
            guiClick = null;
            RunGui();
            guiLast = guiDrawn;

            RunRoutines(true);
            while (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queued)
                    DestroyNow(o);
            }
        }

        static void RunGui()
        {
            guiDrawn = new List<string>();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    guiLabel = null;
                    Send(mb, "OnGUI");
                }
        }

        /// <summary>Destroys what DontDestroyOnLoad did not keep, then builds the scene and wakes its active objects.</summary>
        internal static bool LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Console.WriteLine("Scene '" + name + "' is missing: no builder is registered for it.");
                return false;
            }
            foreach (GameObject go in Roots())
                if (!go.keepOnLoad)
                    DestroyNow(go);
            deferDepth++;
            try { build(); }
            finally { deferDepth--; }
            foreach (GameObject go in Roots())
                if (go.activeInHierarchy)
                    Wake(go);
            return true;
        }

        internal static GameObject[] Roots()
        {
            return objects.Where(go => go.transform.parentTransform == null).ToArray();
        }
    }

    /// <summary>The host's side of the engine: what the player program and the tests call.</summary>
    public static class Host
    {
        public static float FrameLength = 1f / 30f;

        /// <summary>Exceptions thrown by scripts, logged and skipped as Unity does.</summary>
        public static readonly List<string> Errors = new List<string>();

        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

        public static bool LoadScene(string name) { return Engine.LoadScene(name); }

        public static void Step() { Engine.Step(); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameLength);
            for (int i = 0; i < frames; i++)
                Engine.Step();
        }

        public static void SetTouch(TouchPhase phase, Vector2 position)
        {
            Engine.touches = new[] { new Touch { phase = phase, position = position } };
        }

        public static void ClearTouch() { Engine.touches = new Touch[0]; }

        /// <summary>Began one frame, Ended the next.</summary>
        public static void Tap(float x, float y)
        {
            Vector2 p = new Vector2(x, y);
            SetTouch(TouchPhase.Began, p);
            Engine.Step();
            SetTouch(TouchPhase.Ended, p);
            Engine.Step();
            ClearTouch();
        }

        /// <summary>Began at the first point, Moved along the line for the given seconds, Ended at the second.</summary>
        public static void Drag(float x1, float y1, float x2, float y2, float seconds)
        {
            Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2);
            SetTouch(TouchPhase.Began, a);
            Engine.Step();
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameLength));
            for (int i = 1; i <= frames; i++)
            {
                float t = (float)i / frames;
                SetTouch(TouchPhase.Moved, new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t));
                Engine.Step();
            }
            SetTouch(TouchPhase.Ended, b);
            Engine.Step();
            ClearTouch();
        }

        static IEnumerable<GameObject> Named(string name)
        {
            return Engine.objects.Where(go => go.name == name);
        }

        /// <summary>Null when the control may take input, else why not.</summary>
        static string Refusal(Selectable s)
        {
            if (!s.gameObject.activeInHierarchy)
                return "refused: " + s.name + " is not shown";
            if (!s.interactable || !s.enabled)
                return "refused: " + s.name + " is not interactable";
            for (Transform t = s.transform; t != null; t = t.parentTransform)
            {
                GraphicRaycaster r = t.gameObject.GetComponent<GraphicRaycaster>();
                if (r != null)
                    return r.enabled ? null : "refused: input to " + s.name + " is blocked";
            }
            return "refused: " + s.name + " has no GraphicRaycaster above it";
        }

        static T Pick<T>(string name, out string refusal) where T : Selectable
        {
            refusal = null;
            T first = null;
            foreach (GameObject go in Named(name))
            {
                T s = go.GetComponent<T>();
                if (s == null)
                    continue;
                string why = Refusal(s);
                if (why == null)
                    return s;
                if (first == null || go.activeInHierarchy)
                {
                    first = s;
                    refusal = why;
                }
            }
            return null;
        }

        /// <summary>
        /// Clicks the Button or Toggle whose object has this name, or else the IMGUI button with this
        /// label, and runs the frame that handles it. Returns null when the click landed, else the
        /// reason it did not.
        /// </summary>
        public static string Click(string name)
        {
            Selectable control = Pick<Button>(name, out string refusal);
            if (control == null)
            {
                control = Pick<Toggle>(name, out string toggleRefusal);
                refusal = refusal ?? toggleRefusal;
            }
            if (control == null)
            {
                if (!Engine.guiLast.Contains("gui button: " + name))
                    return refusal ?? "error: nothing to click is named " + name;
                Engine.guiClick = name;
                Engine.Step();
                return null;
            }
            Engine.pendingInput = () =>
            {
                EventSystems.EventSystem.SetSelected(control.gameObject);
                if (control is Button button)
                    button.onClick.Invoke();
                else
                    ((Toggle)control).Press();
            };
            Engine.Step();
            return null;
        }

        /// <summary>Sets a Slider's value, or types into the IMGUI text field drawn after this label.</summary>
        public static string Set(string name, string value)
        {
            Slider slider = Pick<Slider>(name, out string refusal);
            if (slider != null)
            {
                if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                    return "error: " + value + " is not a number";
                EventSystems.EventSystem.SetSelected(slider.gameObject);
                slider.value = v;
                return null;
            }
            if (refusal != null)
                return refusal;
            if (Engine.guiLast.Any(line => line.StartsWith("gui field " + name + ": ", StringComparison.Ordinal)))
            {
                Engine.guiTyped[name] = value;
                return null;
            }
            return "error: nothing to set is named " + name;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Engine.Send(mb, "OnApplicationPause", new[] { typeof(bool) }, new object[] { paused });
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (mb.awoken && !mb.destroyed)
                    Engine.Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>What is on screen: shown texts, images, controls, cameras, the music playing, the mixer levels set and the IMGUI of the last frame.</summary>
        public static List<string> Show()
        {
            List<string> lines = new List<string>();
            foreach (GameObject go in Engine.Roots())
                ShowTree(go, lines);
            foreach (Audio.AudioMixer mixer in Engine.mixers)
                foreach (KeyValuePair<string, float> level in mixer.values)
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "mixer {0}: {1} {2:0.00} dB", mixer.name, level.Key, level.Value));
            if (AudioListener.volume != 1f)
                lines.Add("listener volume " + AudioListener.volume.ToString(CultureInfo.InvariantCulture));
            lines.AddRange(Engine.guiLast);
            return lines;
        }

        static void ShowTree(GameObject go, List<string> lines)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
            {
                string off = c is Selectable s ? (Refusal(s) == null ? "" : s.interactable ? " [blocked]" : " [off]") : "";
                switch (c)
                {
                    case Text t when t.enabled:
                        lines.Add("text " + go.name + ": " + (t.text ?? "").Replace("\n", " | "));
                        break;
                    case Image i when i.enabled && i.sprite != null:
                        lines.Add("image " + go.name + ": " + i.sprite.name);
                        break;
                    case RawImage r when r.enabled:
                        lines.Add("image " + go.name);
                        break;
                    case Button _:
                        lines.Add("button " + go.name + off);
                        break;
                    case Toggle tg:
                        lines.Add("toggle " + go.name + ": " + (tg.isOn ? "on" : "off") + off);
                        break;
                    case Slider sl:
                        lines.Add(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1} ({2}..{3}){4}", go.name, sl.value, sl.minValue, sl.maxValue, off));
                        break;
                    case Camera cam when cam.enabled:
                        Vector3 p = go.transform.position;
                        lines.Add(string.Format(CultureInfo.InvariantCulture, "camera {0}: position ({1:0.00}, {2:0.00}, {3:0.00})", go.name, p.x, p.y, p.z));
                        break;
                    case AudioSource a:
                        if (a.isPlaying && a.clip != null)
                            lines.Add(string.Format(CultureInfo.InvariantCulture, "audio {0}: {1} volume {2:0.00}", go.name, a.clip.name, a.volume));
                        foreach (AudioClip shot in a.oneShots)
                            lines.Add("audio " + go.name + ": one-shot " + shot.name);
                        a.oneShots.Clear();
                        break;
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                ShowTree(child.gameObject, lines);
        }

        /// <summary>Destroys every object and resets time, input, scenes and saved-prefs caching (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in Engine.Roots())
                Engine.DestroyNow(go);
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.routines.Clear();
            Engine.destroyQueue.Clear();
            Engine.scenes.Clear();
            Engine.mixers.Clear();
            Engine.frame = 0;
            Engine.time = Engine.unscaledTime = 0;
            Engine.deltaTime = 0;
            Engine.timeScale = 1f;
            Engine.pendingScene = null;
            Engine.guiDrawn = new List<string>();
            Engine.guiLast = new List<string>();
            Engine.guiTyped.Clear();
            Engine.guiClick = null;
            Engine.pendingInput = null;
            AudioListener.volume = 1f;
            ClearTouch();
            PlayerPrefs.Forget();
            Errors.Clear();
        }
    }
}
