// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems), its
// immediate-mode GUI, scene loading (UnityEngine.SceneManagement) and audio mixers
// (UnityEngine.Audio). Controls keep their state and call their listeners; the host clicks them
// through Host.Click, which applies the same rules a touch would meet.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent : IDeepCopy
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                try { call(); }
                catch (Exception e) { Engine.LogException(e); }
        }

        object IDeepCopy.Copy(Dictionary<Object, Object> map)
        {
            UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType());
            copy.calls = new List<UnityAction>(calls);
            return copy;
        }
    }

    public class UnityEvent<T0> : IDeepCopy
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                try { call(arg0); }
                catch (Exception e) { Engine.LogException(e); }
        }

        object IDeepCopy.Copy(Dictionary<Object, Object> map)
        {
            UnityEvent<T0> copy = (UnityEvent<T0>)Activator.CreateInstance(GetType());
            copy.calls = new List<UnityAction<T0>>(calls);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public class EventSystem : Behaviour
    {
        /// <summary>The first active EventSystem in the scene.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    EventSystem es = go.GetComponent<EventSystem>();
                    if (es != null && es.isActiveAndEnabled)
                        return es;
                }
                return null;
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        internal static void SetSelected(GameObject go)
        {
            EventSystem es = current;
            if (es != null)
                es.currentSelectedGameObject = go;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic { }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff { get; set; }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();
        public ToggleGroup group { get; set; }

        /// <summary>A change calls onValueChanged; turning one on in an active group turns the others off first.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                    return;
                on = value;
                if (on && group != null && gameObject.activeInHierarchy)
                    foreach (GameObject go in Engine.objects.ToArray())
                    {
                        Toggle other = go.GetComponent<Toggle>();
                        if (other != null && other != this && other.group == group)
                            other.isOn = false;
                    }
                onValueChanged.Invoke(on);
            }
        }

        internal void Press()
        {
            if (!(on && group != null && !group.allowSwitchOff))
                isOn = !on;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float current;

        public SliderEvent onValueChanged { get; private set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;

        /// <summary>Clamped to the range; a change calls onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current)
                    return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        /// <summary>The load happens on the next frame, with the builder the host registered.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.pendingScene = sceneName;
            Engine.pendingSceneFrame = Engine.frame;
            Engine.pendingSceneOp = op;
            return op;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is accepted, stored and answered true here, while Unity returns false for a
        /// name that is not an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            if (!Engine.mixers.Contains(this))
                Engine.mixers.Add(this);
            values[name] = value;
            return true;
        }

        /// <summary>
        /// Only names set earlier through SetFloat are found, while Unity answers for every exposed
        /// parameter.
        /// </summary>
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }
}

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Copies only the font size, while Unity's copy constructor copies every setting of the
        /// style.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
        public int fontSize { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; } = new GUIStyle();
        public GUIStyle button { get; } = new GUIStyle();
        public GUIStyle textField { get; } = new GUIStyle();
    }

    /// <summary>Records what OnGUI draws each frame; a button answers true in the frame the host clicks its label.</summary>
    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; }
        public static GUISkin skin { get; } = new GUISkin();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Engine.guiLabel = text;
            Engine.guiDrawn.Add("gui label: " + text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Engine.guiDrawn.Add("gui button: " + text);
            return Engine.guiClick == text;
        }

        /// <summary>Returns what the host typed into the field drawn after the last label, else the text given.</summary>
        public static string TextField(Rect position, string text, GUIStyle style)
        {
            string label = Engine.guiLabel ?? "";
            if (Engine.guiTyped.TryGetValue(label, out string typed))
            {
                Engine.guiTyped.Remove(label);
                text = typed;
            }
            Engine.guiDrawn.Add("gui field " + label + ": " + text);
            return text;
        }

        /// <summary>
        /// Draws nothing and, unlike Label and Button, records nothing in the drawn list, while
        /// Unity draws the texture.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
    }
}
