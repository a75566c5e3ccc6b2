// The stage scene and its menus, built in code in place of the engine's scene file (see Scenes.cs).
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Looks up the item key by index. An index beyond GameDef.itemNameKey throws.
    /// </summary>
    static string ItemKey(int i) { return GameDef.itemNameKey[i]; }

    /// <summary>
    /// Makes one controller per cat type. Index i is named for CatID value i + 1, so entry 0 goes
    /// with CatID 1, and the name is prefix plus that enum value's text.
    /// </summary>
    static RuntimeAnimatorController[] Controllers(string prefix)
    {
        return Many(GameDef.CAT_TYPE_NUM, i => new RuntimeAnimatorController { name = prefix + (GameDef.CatID)(i + 1) });
    }

    /// <summary>One object per item level; in a menu (ui) each shows a picture of that level.</summary>
    static DObjLevelSelector Levels(string name, Transform parent, bool ui = false)
    {
        GameObject go = Go(name, parent, ui);
        DObjLevelSelector selector = Add<DObjLevelSelector>(go);
        selector.levelGos = Many(GameDef.ITEM_LEVEL_MAX, i => ui
            ? Picture(name + "Lv" + (i + 1), go.transform, Sprite("level" + (i + 1))).gameObject
            : Go(name + "Lv" + (i + 1), go.transform));
        return selector;
    }

    /// <summary>
    /// Adds the SpriteRenderer before the Billboard and points the billboard at the given camera
    /// object.
    /// </summary>
    static Billboard Billboarded(GameObject go, GameObject cameraGo)
    {
        Add<SpriteRenderer>(go);
        Billboard bb = Add<Billboard>(go);
        bb.cameraGo = cameraGo;
        return bb;
    }

    /// <summary>
    /// Makes an unparented surface with a MeshRenderer and two materials: the plain one named after
    /// the object, and name plus Fade.
    /// </summary>
    static MeshColorFader Surface(string name)
    {
        GameObject go = Go(name, null);
        Add<MeshRenderer>(go);
        MeshColorFader fader = Add<MeshColorFader>(go);
        fader.normalMat = Material(name);
        fader.fadeMat = Material(name + "Fade");
        return fader;
    }

    /// <summary>
    /// Left is wired to down and right to up. Both buttons and the page text hang under one
    /// PageRoot, and they are handed back through the out parameters.
    /// </summary>
    static GameObject Pager(string prefix, Transform parent, UnityAction down, UnityAction up, out Button left, out Button right, out Text text)
    {
        GameObject root = Ui(prefix + "PageRoot", parent);
        left = Press(prefix + "PageLeftButton", root.transform, down);
        right = Press(prefix + "PageRightButton", root.transform, up);
        text = Label(prefix + "PageText", root.transform);
        return root;
    }

    /// <summary>A list button: Image and Button on the root, an icon Image or a number Text as child 0.</summary>
    static GameObject ListItem(string name, Transform prefabs, bool numbered)
    {
        GameObject go = Ui(name, prefabs);
        Add<Image>(go);
        Add<Button>(go);
        if (numbered)
            Label("Number", go.transform);
        else
            Picture("Icon", go.transform);
        return go;
    }

    static void BuildStage()
    {
        // Two inactive holders: one for prefabs to copy, and one given to both StageMain and
        // StageResource as the disabled-objects root.
        Transform prefabs = Holder("Prefabs").transform;
        Transform disabled = Holder("DisableObjects").transform;
        Add<EventSystem>(Go("EventSystem", null));
        StageMain stage = Add<StageMain>(Go("StageMain", null));

        // Cameras: the main one circles mainCamTarget through LookAt; the UI one maps pixels to units.
        stage.mainCamTarget = Go("MainCamTarget", null).transform;
        // Placed at the origin. The LookAt added below sets its distance from the target to 2.5.
        stage.mainCamera = Cam("MainCamera", null, Vector3.zero);
        GameObject camGo = stage.mainCamera.gameObject;
        LookAt look = Add<LookAt>(camGo);
        look.cameraTargetGo = stage.mainCamTarget.gameObject;
        look.distance = 2.5f;
        stage.uiCamera = Cam("UICamera", null, new Vector3(0f, 0f, -10f));
        stage.overlayCamera = Cam("OverlayCamera", null, new Vector3(0f, 0f, -10f));
        // The overlay camera starts inactive. The trip cats still billboard toward its object.
        stage.overlayCamera.gameObject.SetActive(false);
        stage.farCamera = Cam("FarCamera", null, Vector3.zero);

        // The room.
        stage.defaultFloorMCF = Surface("DefaultFloor");
        stage.defaultWallMCF = Surface("DefaultWall");
        stage.largeFloorMCF = Surface("LargeFloor");
        stage.catsWatchPoint = Go("CatsWatchPoint", null).transform;
        stage.catsWatchPoint.position = new Vector3(0f, 0.3f, 0f);
        stage.disableObjects = disabled;

        GameObject toiletGo = Go("Toilet", null);
        ToiletControl toilet = stage.toiletControl = Add<ToiletControl>(toiletGo);
        toilet.innerRe = Add<SpriteRenderer>(Go("ToiletInner", toiletGo.transform));
        // Five sprites, named toilet plus ToiletControl.Phase values 0 to 4.
        toilet.innerSprs = Many(5, i => Sprite("toilet" + (ToiletControl.Phase)i));

        // The player's cat, its event cat (asleep, on a trip) and the paper roll.
        GameObject catGo = Go("MainCat", null);
        GameObject catDisp = Go("MainCatDisp", catGo.transform);
        GameObject eventCat = Go("EventCat", catGo.transform);
        Animator eventAnimator = Add<Animator>(eventCat);
        // The event cat is a child of the main cat and billboards toward the main camera.
        Billboarded(eventCat, camGo);
        MainCatControl mainCat = stage.mainCatControl = Add<MainCatControl>(catGo);
        mainCat.catAnimator = Add<Animator>(catDisp);
        mainCat.catDispGo = catDisp;
        mainCat.eventCatAnimator = eventAnimator;
        mainCat.eventCatDispGo = eventCat;
        mainCat.eventCatAnimControlers = Controllers("event");

        // Makes PaperControl.PaperGrid.PNUM point objects p0, p1 and so on before Plane, so Plane
        // is child number PNUM. The grid sits under the prefab holder and is handed to
        // StageResource as a template.
        GameObject grid = Go("ClothGrid", prefabs);
        for (int i = 0; i < PaperControl.PaperGrid.PNUM; i++)
            Go("p" + i, grid.transform);
        GameObject plane = Go("Plane", grid.transform);
        PaperFader fader = Add<PaperFader>(grid);
        fader.paperRe = Add<SkinnedMeshRenderer>(plane);
        // The Cloth sits on the same object as the SkinnedMeshRenderer the fader drives.
        Add<Cloth>(plane);
        fader.normalMat = Material("paper");
        fader.fadeMat = Material("paperFade");
        StageResource resource = Add<StageResource>(Go("StageResource", null));
        resource.disableObjectsRoot = disabled;
        resource.clothGridPrefab = grid;
        resource.floorCapsule = Add<CapsuleCollider>(Go("FloorCapsule", null));

        // The main paper is placed at height 0.6, above the watch point at 0.3.
        stage.mainPapaerGo = Go("MainPaper", null);
        stage.mainPapaerGo.transform.position = new Vector3(0f, 0.6f, 0f);
        stage.paperControl = Add<PaperControl>(stage.mainPapaerGo);

        // The dream field: one level display per item, a slot per cat that can be a friend, and Piyo.
        stage.dreamRootGo = Go("DreamRoot", null);
        Transform dream = stage.dreamRootGo.transform;
        DreamControl dreamControl = stage.dreamControl = Add<DreamControl>(stage.dreamRootGo);
        // One level selector per item key, named Dream_ plus the key, in the same order as
        // GameDef.itemNameKey.
        dreamControl.dObjSelectorList = Many(GameDef.itemNameKey.Length, i => Levels("Dream_" + ItemKey(i), dream));
        // Makes CAT_TYPE_NUM - 1 friend slots, named Friend1 and up. Each slot gets a cat child
        // with an Animator and a paper child.
        dreamControl.friendControls = Many(GameDef.CAT_TYPE_NUM - 1, i =>
        {
            GameObject slot = Go("Friend" + (i + 1), dream);
            GameObject cat = Go("Friend" + (i + 1) + "Cat", slot.transform);
            FriendControl friend = Add<FriendControl>(slot);
            friend.cameraGo = stage.mainCamera;
            friend.catAnimator = Add<Animator>(cat);
            friend.catDispGo = cat;
            friend.paperRootDispGo = Go("Friend" + (i + 1) + "Paper", slot.transform);
            return friend;
        });
        GameObject piyo = Go("Piyo", dream);
        // The Animator is told to play the piyo state by hash before the Piyo component is added.
        Add<Animator>(piyo).Play(Animator.StringToHash("piyo"));
        Add<Piyo>(piyo);

        // The paw, falling items and their effects live in the UI camera's units.
        Transform uiWorld = Go("UIWorld", null).transform;
        stage.nikukyuGo = Go("Nikukyu", uiWorld);
        stage.nikukyuRe = Add<SpriteRenderer>(stage.nikukyuGo);
        stage.arrowRe = Add<SpriteRenderer>(Go("Arrow", stage.nikukyuGo.transform));
        stage.targetMarkerRe = Add<SpriteRenderer>(Go("TargetMarker", uiWorld));
        stage.imageRoot = Go("ImageRoot", uiWorld).transform;
        stage.catchEffRoot = Go("CatchEffRoot", uiWorld).transform;
        // One item image prefab per ItemImageID below Last, with Last itself left out. Each gets a
        // sprite named item plus the ID and a CatchEff.
        stage.itemImagePrefabs = Many((int)StageMain.ItemImageID.Last, i =>
        {
            GameObject go = Go("ItemImage" + (StageMain.ItemImageID)i, prefabs);
            Add<SpriteRenderer>(go).sprite = Sprite("item" + (StageMain.ItemImageID)i);
            Add<CatchEff>(go);
            return go;
        });
        stage.itemImageEffPrefab = Go("ItemShine", prefabs);
        Add<SpriteRenderer>(stage.itemImageEffPrefab);
        Add<Animator>(stage.itemImageEffPrefab);
        stage.catchEffPrefab = Go("CatchItem", prefabs);
        Add<SpriteRenderer>(stage.catchEffPrefab);
        // Two catch sprite sets, catch1_ and catch2_, each indexed like GameDef.itemNameKey.
        stage.catchItem1Sprites = Many(GameDef.itemNameKey.Length, i => Sprite("catch1_" + ItemKey(i)));
        stage.catchItem2Sprites = Many(GameDef.itemNameKey.Length, i => Sprite("catch2_" + ItemKey(i)));

        // High-tension effects.
        Transform effectPoint = Go("EffectPoint", null).transform;
        effectPoint.position = new Vector3(0f, 0.5f, 0f);
        stage.effLaserGo = Go("EffLaser", null);
        Add<MeshFilter>(stage.effLaserGo);
        Add<MeshRenderer>(stage.effLaserGo);
        Laser laser = Add<Laser>(stage.effLaserGo);
        laser.constrant = effectPoint;
        laser.laserSourceRe = Add<SpriteRenderer>(Go("LaserSource", stage.effLaserGo.transform));
        // The laser fish is a billboarded prefab under the holder.
        laser.laserFishPrefab = Go("LaserFish", prefabs);
        Billboarded(laser.laserFishPrefab, camGo);
        laser.cameraGo = camGo;

        stage.effFireworksGo = Go("EffFireworks", null);
        FireWorks fireworks = Add<FireWorks>(stage.effFireworksGo);
        fireworks.hanabiFirePrefab = Go("HanabiFire", prefabs);
        fireworks.hanabiBombPrefab = Go("HanabiBomb", prefabs);
        // Both firework shells get a particle system with a new Gradient, a particle renderer and
        // a billboard toward the main camera.
        foreach (GameObject shell in new[] { fireworks.hanabiFirePrefab, fireworks.hanabiBombPrefab })
        {
            Add<ParticleSystem>(shell).lifetimeGradient = new Gradient();
            Add<ParticleSystemRenderer>(shell);
            Billboarded(shell, camGo);
        }
        fireworks.constrant = effectPoint;
        fireworks.toiletControl = toilet;
        fireworks.cameraGo = camGo;

        stage.effFountainGo = Go("EffFountain", null);
        Add<ParticleSystem>(stage.effFountainGo);
        Add<Fountain>(stage.effFountainGo).constrant = effectPoint;
        // The cloud effect is an empty object with no components.
        stage.effCloudGo = Go("EffCloud", null);

        // Sound.
        stage.mainBGMSource = Sound("MainBGM", null);
        stage.subBGMSource = Sound("SubBGM", null);
        stage.gameSESource = Sound("GameSE", null);
        stage.systemSESource = Sound("SystemSE", null);
        // Three room tracks, named bgmRoom1 to bgmRoom3.
        stage.normalBGMs = Many(3, i => Clip("bgmRoom" + (i + 1)));
        stage.hightensionBGM = Clip("bgmHighTension");
        stage.seOk = Clip("seOk");
        stage.seCancel = Clip("seCancel");
        stage.seSuck = Clip("seSuck");
        stage.seBlink = Clip("seBlink");
        stage.sePaper = Clip("sePaper");
        stage.seTrip = Clip("seTrip");
        stage.clearTex = new Texture2D { name = "clear" };

        // The mouse is a prefab held by InformMouse. It shares the stage's game sound-effect
        // source.
        GameObject mouse = Go("Mouse", prefabs);
        Add<Animator>(mouse);
        Billboarded(mouse, camGo);
        InformMouse informMouse = stage.informMouse = Add<InformMouse>(Go("InformMouse", null));
        informMouse.informMousePrefab = mouse;
        informMouse.cameraGo = camGo;
        informMouse.gameSeSource = stage.gameSESource;
        informMouse.seTachidomari = Clip("seTachidomari");

        // The trip scene, drawn by the overlay camera.
        stage.tripRootGo = Go("TripRoot", null);
        Transform tripRoot = stage.tripRootGo.transform;
        TripControl trip = Add<TripControl>(stage.tripRootGo);
        trip.bgRes = Add<SpriteRenderer>(Go("TripBG", tripRoot));
        // Three trip cats, TripCat0 to TripCat2. Each billboards toward the overlay camera with
        // bbDisable set, and the array returns their Animators in order.
        Animator[] tripCats = Many(3, i =>
        {
            GameObject go = Go("TripCat" + i, tripRoot);
            Billboarded(go, stage.overlayCamera.gameObject).bbDisable = true;
            return Add<Animator>(go);
        });
        trip.eventCatAnimator0 = tripCats[0];
        trip.eventCatAnimator1 = tripCats[1];
        trip.eventCatAnimator2 = tripCats[2];
        trip.eventCatAnimControlers = Controllers("event");
        // Nine trip tracks, named trip plus GameDef.TripBGMID values 0 to 8.
        trip.tripBGMs = Many(9, i => Clip("trip" + (GameDef.TripBGMID)i));
        trip.mainBgmSource = Sound("TripBGM", tripRoot);
        trip.touchImageGo = Picture("TripTouch", tripRoot, Sprite("touch")).gameObject;
        trip.messageGo = Ui("TripMessage", tripRoot);
        trip.messageText = Label("TripMessageText", trip.messageGo.transform);

        // The menus are built after the trip scene, because the location menu needs the
        // TripControl made above.
        BuildHud(stage);
        BuildMenus(stage, trip, prefabs);
    }

    static void BuildHud(StageMain stage)
    {
        Transform hud = Canvas("HUDCanvas").transform;
        stage.infoText = Label("InfoText", hud);
        Transform display = Ui("LengthDisplay", hud).transform;
        // Digit sprites named "0" to "9", so the index equals the digit.
        stage.digits = Many(10, i => Sprite(i.ToString()));
        Sprite separator = Sprite(",");
        // Makes 15 slots where (i + 1) % 4 == 0 marks separators at 3, 7 and 11. That gives four
        // groups of three digits, DDD,DDD,DDD,DDD, and every digit slot starts on sprite 0.
        stage.lengthDigits = Many(15, i => Picture("LengthDigit" + i, display, (i + 1) % 4 == 0 ? separator : stage.digits[0]));
        // The shadow row uses the same 15-slot layout, so the two rows line up index by index.
        stage.lengthDigitsShadow = Many(15, i => Picture("LengthShadow" + i, display, (i + 1) % 4 == 0 ? separator : stage.digits[0]));
        Button menuButton = Press("MenuButton", hud, stage.OnClickMenuButton);
        stage.adPresentBadgeImage = Picture("AdPresentBadge", menuButton.transform, Sprite("badge"));
        // The view slider runs from 0 to 1 and starts at 0.
        stage.viewSlider = Bar("ViewSlider", hud, 1f, 0f, stage.OnViewSliderValueChanged);

        // The resume popup holds two variants, single and double, and only the double one holds
        // the item picture and text.
        GameObject resume = stage.resumePopupRootGo = Ui("ResumePopup", hud);
        stage.resumePopupTitleText = Label("ResumeTitleText", resume.transform);
        stage.resumePopupSingleGo = Ui("ResumeSingle", resume.transform);
        stage.resumePopupSinglePaperLengthText = Label("ResumeSinglePaperText", stage.resumePopupSingleGo.transform);
        stage.resumePopupDoubleGo = Ui("ResumeDouble", resume.transform);
        stage.resumePopupDoublePaperLengthText = Label("ResumeDoublePaperText", stage.resumePopupDoubleGo.transform);
        stage.resumePopupItemImage = Picture("ResumeItemImage", stage.resumePopupDoubleGo.transform);
        stage.resumePopupItemText = Label("ResumeItemText", stage.resumePopupDoubleGo.transform);
        stage.resumeItemSprites = Many(GameDef.itemNameKey.Length, i => Sprite("item_" + ItemKey(i)));
        Press("ResumeBackButton", resume.transform, stage.OnClickResumePopupBackButton);

        GameObject eventAd = Ui("EventAd", hud);
        Add<Image>(eventAd);
        stage.eventAdControl = Add<EventAdControl>(eventAd);
        stage.eventAdControl.touchImageGo = Picture("EventAdTouch", eventAd.transform, Sprite("touch")).gameObject;
        // Both ad touch images start hidden. Only the reward ad control gets a link back to the
        // stage.
        stage.eventAdControl.touchImageGo.SetActive(false);
        GameObject rewardAd = Ui("RewardAd", hud);
        Add<Image>(rewardAd);
        stage.rewardAdControl = Add<RewardAdControl>(rewardAd);
        stage.rewardAdControl.stageMain = stage;
        stage.rewardAdControl.touchImageGo = Picture("RewardAdTouch", rewardAd.transform, Sprite("touch")).gameObject;
        stage.rewardAdControl.touchImageGo.SetActive(false);

        GameObject helpGo = Ui("Help", hud);
        HelpControl help = stage.helpControl = Add<HelpControl>(helpGo);
        // The six pages are made first, because the texts are placed under help.helpPageGos[i],
        // one text per page.
        help.helpPageGos = Many(6, i => Ui("HelpPage" + (i + 1), helpGo.transform));
        help.helpPageTexts = Many(6, i => Label("HelpText" + (i + 1), help.helpPageGos[i].transform));
        help.touchImage = Picture("HelpTouch", helpGo.transform, Sprite("touch"));
    }

    static void BuildMenus(StageMain stage, TripControl trip, Transform prefabs)
    {
        // The settings, cat, item and location menus are parented to this canvas beside MenuRoot,
        // not inside it.
        Transform canvas = Canvas("MenuCanvas").transform;
        GameObject root = stage.menuRootGo = Ui("MenuRoot", canvas);
        Transform menu = root.transform;
        stage.menuOrigin = Ui("MenuOrigin", menu);
        Press("MenuBackButton", menu, stage.OnClickMenuBack);
        Press("HomeButton", menu, stage.OnClickMenuHome);
        Press("CatButton", menu, stage.OnClickMenuCat);
        Press("ItemButton", menu, stage.OnClickMenuItem);
        Press("LocationButton", menu, stage.OnClickMenuLocation);
        Press("SettingsButton", menu, stage.OnClickMenuSettings);
        Press("ShareButton", menu, stage.OnClickMenuShare);
        Press("ExitButton", menu, stage.OnClickMenuExit);
        stage.moreAppliButton = Press("MoreAppliButton", menu, stage.OnClickMenuMoreAppli);
        stage.moreAppliText = Label("MoreAppliText", stage.moreAppliButton.transform);
        // GameMenu sits on MenuRoot itself, and the ad-present button with its box, ad picture and
        // text goes inside the menu.
        GameMenu gameMenu = Add<GameMenu>(root);
        gameMenu.stageMain = stage;
        gameMenu.menuAdPresentButton = Press("AdPresentButton", menu, stage.OnClickMenuAdPresent);
        Transform present = gameMenu.menuAdPresentButton.transform;
        gameMenu.menuAdPresentBoxImage = Picture("AdPresentBox", present, Sprite("presentBox"));
        gameMenu.menuAdPresentAdmage = Picture("AdPresentAd", present, Sprite("presentAd"));
        gameMenu.menuAdPresentText = Label("AdPresentText", present);
        stage.adReceiveRootGo = Ui("AdReceiveRoot", menu);
        stage.adReceiveText = Label("AdReceiveText", stage.adReceiveRootGo.transform);
        Press("AdWatchButton", stage.adReceiveRootGo.transform, stage.OnClickAdPresentConfirmWatch);
        Press("AdReceiveBackButton", stage.adReceiveRootGo.transform, stage.OnClickAdPresentConfirmBack);

        // Each submenu builder returns its component, which is stored on the stage.
        stage.settingsMenu = BuildSettings(stage, canvas);
        stage.catMenu = BuildCatMenu(stage, canvas, prefabs);
        stage.itemMenu = BuildItemMenu(stage, canvas, prefabs);
        stage.locationMenu = BuildLocationMenu(stage, trip, canvas, prefabs);
    }

    static SettingsMenu BuildSettings(StageMain stage, Transform canvas)
    {
        GameObject go = Ui("SettingsMenu", canvas);
        SettingsMenu m = Add<SettingsMenu>(go);
        m.stageMain = stage;
        m.soundRootGo = Ui("SoundRoot", go.transform);
        Transform sound = m.soundRootGo.transform;
        m.soundTitleText = Label("SoundTitleText", sound);
        m.muteImage = Press("MuteButton", sound, m.OnClickMute).GetComponent<Image>();
        m.muteOnSpr = Sprite("muteOn");
        m.muteOffSpr = Sprite("muteOff");
        m.bgmVolumeText = Label("BgmVolumeText", sound);
        // Both volume sliders run from 0 to 100 and start at 100.
        m.bgmSlider = Bar("BgmSlider", sound, 100f, 100f, m.OnValueChangeBGMVolume);
        m.seVolumeText = Label("SeVolumeText", sound);
        m.seSlider = Bar("SeSlider", sound, 100f, 100f, m.OnValueChangeSEVolume);
        Press("BgmTestButton", sound, m.ObClickBGMTest);
        Press("SeTestButton", sound, m.ObClickSETest);
        m.testClip = Clip("testClip");
        // The tutorial toggle starts on, and its label is a child of the toggle.
        m.tutorialToggle = Switch("TutorialToggle", sound, true, m.OnValueChangedTutorial);
        m.tutorialToggleText = Label("TutorialToggleText", m.tutorialToggle.transform);
        m.creditsRootGo = Ui("CreditsRoot", go.transform);
        m.creditsTitleText = Label("CreditsTitleText", m.creditsRootGo.transform);
        // Press returns the page button, and the label is placed inside it. Only the label is kept
        // in a field.
        m.soundButtonText = Label("SoundButtonText", Press("SoundPageButton", go.transform, m.OnClickSoundSetting).transform);
        m.creditsButtonText = Label("CreditsButtonText", Press("CreditsButton", go.transform, m.OnClickCredits).transform);
        m.helpButtonText = Label("HelpButtonText", Press("HelpButton", go.transform, m.OnClickHelp).transform);
        Press("SettingsBackButton", go.transform, m.OnClickBack);
        return m;
    }

    static CatMenu BuildCatMenu(StageMain stage, Transform canvas, Transform prefabs)
    {
        GameObject go = Ui("CatMenu", canvas);
        CatMenu m = Add<CatMenu>(go);
        m.stageMain = stage;
        // Cat list items carry an icon child, not a number.
        m.itemPrefab = ListItem("CatListItem", prefabs, false);
        m.titleText = Label("CatTitleText", go.transform);
        m.skillText = Label("SkillText", go.transform);
        m.friendsNumText = Label("FriendsNumText", go.transform);
        m.catAnimator = Add<Animator>(Ui("CatView", go.transform));
        m.listArea = Picture("CatListArea", go.transform);
        // The out arguments write the two page buttons and the page text straight into the menu's
        // fields.
        m.pageRootGo = Pager("Cat", go.transform, m.OnClickPageDown, m.OnClickPageUp, out m.pageLeftButton, out m.pageRightButton, out m.pageText);
        m.myCatBadgeGo = Picture("MyCatBadge", go.transform, Sprite("myCatBadge")).gameObject;
        m.chooseFormButton = Press("ChooseFormButton", go.transform, m.OnClickChooseForm);
        m.ChooseText = Label("ChooseText", m.chooseFormButton.transform);
        Press("CatMenuButton", go.transform, m.OnClickMenu);
        Press("CatHomeButton", go.transform, m.OnClickHome);
        m.catAnimContollers = Controllers("cat");
        // catSprs[i] goes with CatID i + 1, matching the controller order from Controllers.
        m.catSprs = Many(GameDef.CAT_TYPE_NUM, i => Sprite("cat" + (GameDef.CatID)(i + 1)));
        return m;
    }

    static ItemMenu BuildItemMenu(StageMain stage, Transform canvas, Transform prefabs)
    {
        GameObject go = Ui("ItemMenu", canvas);
        ItemMenu m = Add<ItemMenu>(go);
        m.stageMain = stage;
        m.itemPrefab = ListItem("ItemListItem", prefabs, false);
        m.titleText = Label("ItemTitleText", go.transform);
        m.itemNameText = Label("ItemNameText", go.transform);
        m.itemNumText = Label("ItemNumText", go.transform);
        m.listArea = Picture("ItemListArea", go.transform);
        m.pageRootGo = Pager("Item", go.transform, m.OnClickPageDown, m.OnClickPageUp, out m.pageLeftButton, out m.pageRightButton, out m.pageText);
        Transform view = Ui("ItemLevelView", go.transform).transform;
        m.dObjLevelSelectores = Many(GameDef.itemNameKey.Length, i => Levels("ItemLevel_" + ItemKey(i), view, true));
        m.itemSprs = Many(GameDef.itemNameKey.Length, i => Sprite("item_" + ItemKey(i)));
        Press("ItemMenuButton", go.transform, m.OnClickMenu);
        Press("ItemHomeButton", go.transform, m.OnClickHome);
        return m;
    }

    static LocationMenu BuildLocationMenu(StageMain stage, TripControl trip, Transform canvas, Transform prefabs)
    {
        GameObject go = Ui("LocationMenu", canvas);
        LocationMenu m = Add<LocationMenu>(go);
        m.stageMain = stage;
        m.tripControl = trip;
        // Location list items carry a number Text child instead of an icon.
        m.itemPrefab = ListItem("LocationListItem", prefabs, true);
        m.titleText = Label("LocationTitleText", go.transform);
        m.locationNameText = Label("LocationNameText", go.transform);
        m.visitNumText = Label("VisitNumText", go.transform);
        m.listArea = Picture("LocationListArea", go.transform);
        m.pageRootGo = Pager("Location", go.transform, m.OnClickPageDown, m.OnClickPageUp, out m.pageLeftButton, out m.pageRightButton, out m.pageText);
        // One RawImage per trip key, named LocationImage_ plus the key.
        m.locationImages = Many(GameDef.tripNameKey.Length, i => Add<RawImage>(Ui("LocationImage_" + GameDef.tripNameKey[i], go.transform)));
        Press("LocationMenuButton", go.transform, m.OnClickMenu);
        Press("LocationHomeButton", go.transform, m.OnClickHome);
        return m;
    }
}
