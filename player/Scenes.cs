// The scenes, built in code in place of the engine's scene and prefab files: only the objects,
// components and field values the scripts use, with blank sprites, clips and materials. Prefabs
// sit under an inactive holder, so only their copies run.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each name is bound to a builder. Main passes the first command-line argument, or "title", to
    /// Host.LoadScene to pick one.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("title", BuildTitle);
        Host.RegisterScene("devmenu", BuildDevMenu);
        Host.RegisterScene("stage", BuildStage);
    }

    // ---- building blocks ----

    static GameObject Go(string name, Transform parent, bool ui = false)
    {
        // UI objects get a RectTransform from the start instead of a plain Transform, as Unity UI
        // parts require.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent);
        return go;
    }

    static GameObject Ui(string name, Transform parent) { return Go(name, parent, true); }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    /// <summary>
    /// This root has no parent and is switched off. Anything built beneath it stays inactive in the
    /// hierarchy.
    /// </summary>
    static GameObject Holder(string name)
    {
        GameObject go = Go(name, null);
        go.SetActive(false);
        return go;
    }

    static Sprite Sprite(string name) { return new Sprite { name = name }; }
    static AudioClip Clip(string name) { return new AudioClip { name = name }; }
    static Material Material(string name) { return new Material { name = name }; }

    /// <summary>
    /// Calls make once per index, in order. Many(3, i =&gt; i * 2) gives [0, 2, 4], and a count of
    /// 0 gives an empty array.
    /// </summary>
    static T[] Many<T>(int count, Func<int, T> make)
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++)
            items[i] = make(i);
        return items;
    }

    static Text Label(string name, Transform parent) { return Add<Text>(Ui(name, parent)); }

    static Image Picture(string name, Transform parent, Sprite sprite = null)
    {
        Image image = Add<Image>(Ui(name, parent));
        image.sprite = sprite;
        return image;
    }

    /// <summary>
    /// Built on Picture, so the button's object also carries the Image that callers fetch back with
    /// GetComponent&lt;Image&gt;.
    /// </summary>
    static Button Press(string name, Transform parent, UnityAction onClick)
    {
        Button button = Add<Button>(Picture(name, parent).gameObject);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// isOn is set before the listener is added, so the starting value fires no handler. The bool
    /// passed to the listener is dropped, so a handler must read the toggle itself.
    /// </summary>
    static Toggle Switch(string name, Transform parent, bool on, UnityAction onChange)
    {
        Toggle toggle = Add<Toggle>(Ui(name, parent));
        toggle.isOn = on;
        toggle.onValueChanged.AddListener(_ => onChange());
        return toggle;
    }

    /// <summary>
    /// maxValue is set before value, so a starting value such as 100 is not clamped to Unity's
    /// default maximum of 1. The listener comes last, so the starting value calls nothing.
    /// </summary>
    static Slider Bar(string name, Transform parent, float max, float value, UnityAction onChange)
    {
        Slider slider = Add<Slider>(Ui(name, parent));
        slider.maxValue = max;
        slider.value = value;
        slider.onValueChanged.AddListener(_ => onChange());
        return slider;
    }

    static AudioSource Sound(string name, Transform parent) { return Add<AudioSource>(Go(name, parent)); }

    static Camera Cam(string name, Transform parent, Vector3 position)
    {
        Camera cam = Add<Camera>(Go(name, parent));
        cam.transform.position = position;
        return cam;
    }

    /// <summary>
    /// A canvas root with a GraphicRaycaster and no parent. The title and the HUD and menu canvases
    /// each get one.
    /// </summary>
    static GraphicRaycaster Canvas(string name) { return Add<GraphicRaycaster>(Ui(name, null)); }

    // ---- the common objects (the title's commonPrefab) ----

    static GameObject BuildCommon(Transform parent)
    {
        GameObject root = Go("SystemCommon", parent);
        // The camera sits 10 units back on z, looking toward the origin.
        Camera cam = Cam("FullScreenCamera", root.transform, new Vector3(0f, 0f, -10f));
        SystemCommon system = Add<SystemCommon>(root);
        Add<LocalizeManager>(root);
        Add<AdManager>(root);
        Add<FadeManager>(Go("FadeManager", root.transform));
        system.fullScreenCamera = cam;
        system.systemAudioMixer = new AudioMixer { name = "SystemAudioMixer" };
        system.gameAudioMixer = new AudioMixer { name = "GameAudioMixer" };
        return root;
    }

    // ---- title ----

    static void BuildTitle()
    {
        GameObject prefabs = Holder("Prefabs");
        Title title = Add<Title>(Go("Title", null));
        // The common objects are built under the inactive holder, so the title only holds them as
        // a prefab to copy.
        title.commonPrefab = BuildCommon(prefabs.transform);
        title.uiCamera = Cam("UICamera", null, new Vector3(0f, 0f, -10f));
        Add<EventSystem>(Go("EventSystem", null));
        title.titleRaycaster = Canvas("TitleCanvas");
        Transform safe = Ui("SafeArea", title.titleRaycaster.transform).transform;
        title.safeAreaGo = safe.gameObject;
        // Press returns the Button, and the Image from Picture on the same object becomes the play
        // button's image.
        title.playButtonImage = Press("PlayButton", safe, title.OnClickPlay).GetComponent<Image>();
        title.playButtonImage.sprite = Sprite("play");
        Press("LanguageButton", safe, title.OnClickLanguageOpen);
        Press("ReviewButton", safe, title.OnClickReview);
        Transform lang = Ui("LanguageRoot", safe).transform;
        title.languageRootGo = lang.gameObject;
        // Both toggles join one ToggleGroup on the language root. Both start off, and the group is
        // assigned after their listeners are attached.
        ToggleGroup group = Add<ToggleGroup>(lang.gameObject);
        Press("LanguageBackButton", lang, title.OnClickLanguageBack);
        title.englishToggle = Switch("EnglishToggle", lang, false, title.OnValueChangedEnglish);
        title.japaneseToggle = Switch("JapaneseToggle", lang, false, title.OnValueChangedJapanese);
        title.englishToggle.group = group;
        title.japaneseToggle.group = group;
        // The safe area, with its buttons and language panel, is hidden when the scene is built.
        title.safeAreaGo.SetActive(false);
        title.systemSESource = Sound("SystemSE", null);
        title.seOk = Clip("seOk");
        title.seCancel = Clip("seCancel");
        title.seToiletRoll = Clip("seToiletRoll");
    }

    // ---- developer screen ----

    static void BuildDevMenu()
    {
        // The developer screen builds the common objects live, with no holder, and keeps them
        // across scene loads with DontDestroyOnLoad.
        UnityEngine.Object.DontDestroyOnLoad(BuildCommon(null));
        DevMenu dev = Add<DevMenu>(Go("DevMenu", null));
        dev.menuCamera = Cam("MenuCamera", null, new Vector3(0f, 0f, -10f));
    }
}
