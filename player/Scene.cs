// The host's part: builds in code the main scene that the game's scripts expect (the objects they find by
// name, their inspector fields, the prefabs they instantiate, each button wired to the method it calls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using frame8.ScrollRectItemsAdapter.MainExample;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Every object is created and wired while its root is inactive, and the roots are switched on only
/// at the end of Build, so the scripts' Awake and Start run against a finished scene.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Parent of every template made by Prefab; Build sets it, and its root is never activated.
    /// While it is null, Prefab objects are placed at the scene root.
    /// </summary>
    static Transform prefabs;

    /// <summary>
    /// Parents with worldPositionStays false, so x and y are local to the parent, and sets the
    /// active state last; with a null parent the object stays at the scene root.
    /// </summary>
    static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }
    static T With<T>(string name, Transform parent, float x = 0, float y = 0, bool active = true) where T : Component => Obj(name, parent, x, y, active).AddComponent<T>();
    static TMP_Text Tmp(string name, Transform parent, string text = "", float x = 0, float y = 0) { var t = With<TMP_Text>(name, parent, x, y); t.text = text; return t; }
    static Text Txt(string name, Transform parent, string text = "") { var t = With<Text>(name, parent); t.text = text; return t; }
    static Image Img(string name, Transform parent, float x = 0, float y = 0, bool active = true) => With<Image>(name, parent, x, y, active);
    /// <summary>
    /// A null onClick adds no listener, which leaves the level buttons for their owners to wire;
    /// otherwise the Action is wrapped in a lambda because Button.onClick takes a UnityAction.
    /// </summary>
    static Button Btn(string name, Transform parent, Action onClick, float x = 0, float y = 0)
    {
        var b = With<Button>(name, parent, x, y);
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }
    /// <summary>
    /// Resources.Load returns null when no sprite is at the path, so the field or renderer is left
    /// empty rather than failing here.
    /// </summary>
    static Sprite Sprite(string path) => Resources.Load<Sprite>(path);
    static GameObject Prefab(string name) => Obj(name, prefabs);
    /// <summary>
    /// Scale zero hides an object while it stays active, which keeps it reachable by
    /// GameObject.Find, as GameControlScript.AddCoins needs for BonusCollectDialog; z stays 1 and t
    /// is returned for chaining.
    /// </summary>
    static Transform Scaled(Transform t, float s) { t.localScale = new Vector3(s, s, 1); return t; }
    static void Toggle(GameObject go) => go.SetActive(!go.activeSelf);

    /// <summary>A dialog: child 0 its background, child 1 its panel.</summary>
    static Transform Dialog(string name, Transform canvas)
    {
        // The dialog itself starts inactive while BG and Panel are active, so its own active flag
        // alone decides whether it shows; callers reach the panel with GetChild(1), so BG has to
        // be added first.
        var d = Obj(name, canvas, 540, 960, false).transform;
        Img("BG", d);
        Obj("Panel", d);
        return d;
    }

    /// <summary>
    /// Order matters here: method groups such as gc.GoToPack bind to components that must already
    /// be added, and lookups by path run only after the objects they reach are built.
    /// </summary>
    public static void Build()
    {
        var roots = new List<GameObject>();
        // Each top-level object starts inactive and is recorded, so no component added under it
        // gets Awake until the final loop switches the roots on.
        GameObject Root(string name) { var g = new GameObject(name); g.SetActive(false); roots.Add(g); return g; }

        prefabs = Root("Prefabs").transform;
        var cam = Root("Main Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        Camera.main = cam;

        var sound = Root("SoundController").AddComponent<SoundController>();
        sound.audiosource = sound.gameObject.AddComponent<AudioSource>();
        // Gives every public AudioClip field of SoundController a clip named after the field, so
        // none is left null; fields of other types are untouched.
        foreach (var f in typeof(SoundController).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            f.SetValue(sound, new AudioClip { name = f.Name });
        var music = Root("MusicController").AddComponent<MusicController>();
        music.audiosource = music.gameObject.AddComponent<AudioSource>();
        music.acMenu = new AudioClip { name = "acMenu" };

        var canvasGo = Root("Canvas");
        var canvas = canvasGo.transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        var control = Root("GameControl");
        var world = Root("World");
        var finger = Obj("Finger", world.transform);
        Scaled(finger.transform, 0.1f);
        finger.AddComponent<CircleCollider2D>();
        finger.AddComponent<FingerController>();

        var gc = control.AddComponent<GameControlScript>();
        control.AddComponent<AnimationManager>();
        control.AddComponent<HomeController>();
        control.AddComponent<MobileUtilsScript>();
        var fb = control.AddComponent<FacebookScript>();
        var iap = control.AddComponent<IAPManager>();
        var dict = control.AddComponent<DictionaryManager>();
        var packDb = control.AddComponent<CREATE_PACK_DB>();
        // The three data assets are loaded by Resources path; when none is at a path, the field is
        // null rather than an error here. GameControlScript's own Awake loads MY_WORDS and
        // MY_PACKS again by the same paths.
        packDb.db = Resources.Load<MY_DB>("MY_DB");
        packDb.packs = Resources.Load<MY_PACKS>("MY_PACKS");
        packDb.words_db = Resources.Load<MY_WORDS>("MY_WORDS");
        // The dictionary asset loaded here is the "car" one, the same key that btnDictionary
        // passes to OpenDictionary.
        control.AddComponent<CREATE_DICT_DB>().dict = Resources.Load<MY_DICT>("Dictionary/car");
        gc.wildSprite = Sprite("WildCard");

        // Top bar, loading panel, overlays.
        var hints = Obj("HintsPanel", canvas, 540, 1850);
        Img("DiamondImage", hints.transform, -440, 0).sprite = Sprite("Blank");
        // GameControlScript.ShowCoins finds this text by the name RemainingHints and writes
        // REMAINING_HINTS into it, so the name must stay exactly this.
        Tmp("RemainingHints", hints.transform, "0", -360, 0);
        var loading = Obj("LoadingPanel", canvas, 540, 960);
        With<LoadingCircle>("LoadingCircle", loading.transform);
        fb.loadingPanel = loading;
        Scaled(Obj("IPHONE_X", canvas).transform, 0);
        Obj("BlackImage", canvas);
        With<ParticleSystem>("CoinParticle", canvas, 100, 1850);
        // BonusCollectDialog and its background, a sibling on the canvas, are hidden by scale
        // rather than SetActive, because AddCoins finds both by name with GameObject.Find, which
        // only returns active objects.
        var collect = Scaled(Obj("BonusCollectDialog", canvas, 540, 960).transform, 0);
        Scaled(Img("BonusCollectDialogBG", canvas, 540, 960).transform, 0);
        Tmp("CoinAmountText", collect, "", 0, 100);
        Obj("BonusSpin3", collect);
        Img("CoinAmountImage", collect);

        // Home screen.
        var home = Obj("HomeScreen", canvas, 0, 0, false);
        gc.homeScreen = home;
        var homeButtons = Obj("HomePageButtons", home.transform);
        fb.homePageButtons = homeButtons;
        var hb = homeButtons.transform;
        Btn("btnPlay", hb, gc.GoToPack, 540, 900);
        Btn("btnStore", hb, gc.OpenStoreDialog, 540, 700);
        // GetComponent returns the HomeController added above; the method group is bound now, so
        // that component must be added before this line.
        Btn("btnLanguage", hb, control.GetComponent<HomeController>().OpenLanguageManager, 540, 600);
        Btn("btnDictionary", hb, () => dict.OpenDictionary("car"), 540, 500);
        Btn("btnInvite", hb, fb.AppInvite, 540, 400);
        fb.UIFBNotLoggedIn = Obj("FBNotLoggedIn", hb, 540, 300);
        Btn("btnFBHomeLogin", fb.UIFBNotLoggedIn.transform, fb.LogInButton);
        fb.FB_amount_panel = Tmp("FBAmountPanel", fb.UIFBNotLoggedIn.transform, "+500").gameObject;
        fb.UIFBIsLoggedInShare = Obj("FBShare", hb, 540, 300, false);
        Btn("btnShare", fb.UIFBIsLoggedInShare.transform, fb.ShareFacebook);
        fb.UIFBIsLoggedInLike = Obj("FBLike", hb, 540, 300, false);
        Btn("btnLike", fb.UIFBIsLoggedInLike.transform, fb.FB_Like);
        fb.FB_CenterLogin = Obj("FBCenterLogin", hb);
        Btn("btnFBCenterLogin", fb.FB_CenterLogin.transform, fb.LogInButton);

        // Pack list and section screens.
        var packScreen = Obj("PackScreen", canvas, 0, 0, false);
        gc.packScreen = packScreen;
        var list = With<ScrollRect>("PackList", packScreen.transform, 540, 1700);
        list.content = (RectTransform)Obj("PackContent", list.transform).transform;
        // The lambda reads LevelManager.Instance when clicked; no LevelManager exists until
        // BuildLevelMenu runs further down, and a method group here would be bound immediately.
        Btn("btnPackHome", packScreen.transform, () => LevelManager.Instance.GoToHomePage(), 100, 1750);
        var packRow = (RectTransform)Prefab("PackRow").transform;
        packRow.sizeDelta = new Vector2(1000, 400);
        var header = Obj("Header", packRow).transform;
        Tmp("TextSchoolType", header); Tmp("TextPackName", header);
        With<Button>("ImageCertificate", header);
        var rows = Obj("Sections", packRow).transform;
        for (int i = 1; i <= 5; i++)
        {
            // Sections sit 135 apart below the header: Section1 at -135 down to Section5 at -675.
            var row = Obj("Section" + i, rows, 0, -135 * i).transform;
            Tmp("TextMax", Tmp("TextSection", row).transform);
            With<Button>("btnSection" + i, row);
            Obj("Lock", row); Obj("Tick", row);
        }
        var packsUi = packScreen.AddComponent<PacksControllerUI>();
        // The adapter params are a non-public field, so they are set by reflection; the name must
        // match exactly, since GetField returns null for an unknown name and SetValue then throws
        // a NullReferenceException.
        typeof(PacksControllerUI).GetField("_ScrollRectAdapterParams", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(packsUi, new PacksControllerUI.MyParams { scrollRect = list, itemPrefab = packRow });
        var scrollTo = packScreen.AddComponent<ScrollToPanelUI>();
        scrollTo.vert = packsUi;
        gc.packsControllerUI = packsUi;

        var sectionScreen = Obj("SectionScreen", canvas, 0, 0, false);
        gc.sectionScreen = sectionScreen;
        gc.sectionLevels = Obj("SectionLevels", sectionScreen.transform, 540, 1200).transform;
        // Ten buttons with no listener, one per level of a section: GoToSection_2 walks these
        // children, writes the level number into child 0, which must be this TMP text, and adds
        // the PlayLevel listener itself.
        for (int i = 1; i <= 10; i++) Tmp("Text", Btn("btnLevel" + i, gc.sectionLevels, null, 0, -100 * i).transform);
        Btn("btnSectionBack", sectionScreen.transform, gc.GoToPack, 100, 1750);

        // BuildGameScreen must precede the IPhone_X lookups below, which find
        // GameScreen/UnusedBucket and GameScreen/TopMiddle by path.
        BuildGameScreen(gc, canvas, world.transform);
        BuildDialogs(gc, fb, iap, canvas, control);
        BuildLevelMenu(canvas);

        // Dictionary panel and its row prefabs.
        var dictPanel = Obj("ParentDictionaryPanel", canvas, 540, 960).transform;
        dict.mainDictWord = Txt("MainDictWord", dictPanel).gameObject;
        dict.parentDictionary = Obj("ParentDictionary", dictPanel);
        Btn("btnDictionaryClose", dictPanel, dict.CloseDictionary);
        // Dictionary row templates go under the inactive Prefabs root; only rows built with text
        // true carry a Text child, seven of the thirteen.
        GameObject Row(string name, bool text) { var p = Prefab(name); if (text) Txt("Text", p.transform); return p; }
        dict.ETYNOMOLOGY = Row("Etymology", false); dict.EtynomologyHeader = Row("EtymologyHeader", true); dict.POS = Row("PartOfSpeech", true);
        dict.ParentDEFINATIONS = Row("Definitions", false); dict.DEFINATIONS = Row("DefinitionList", false); dict.DefinationsHeader = Row("DefinitionsHeader", true);
        dict.Defination = Row("Definition", true); dict.ParentSYNONYMS = Row("Synonyms", false); dict.SynonymsHeader = Row("SynonymsHeader", true);
        dict.ParentSENSEOF = Row("SenseOfParent", false); dict.SenseOf = Row("SenseOf", true); dict.SYNONYMS = Row("SynonymList", false); dict.Synonym = Row("Synonym", true);

        var virtualParent = Obj("VirtualParent", canvas, 0, 0, false).AddComponent<ObjectsVirtualParent>();
        virtualParent.realParent = Obj("VirtualChildren", canvas);
        for (int i = 0; i < 4; i++) Obj("VirtualChild" + i, virtualParent.realParent.transform, 0, 0, false);
        virtualParent.startIndex = 1; virtualParent.count = 2;
        virtualParent.virtualChildren = new GameObject[0];
        // Toggle flips activeSelf, so the first click activates the VirtualParent object, which
        // starts inactive, and the next click deactivates it.
        Btn("btnVirtualParent", canvas, () => Toggle(virtualParent.gameObject), 1000, 100);

        var iphone = control.AddComponent<IPhone_X>();
        iphone.packContent = list.content; iphone.sectionContent = gc.sectionLevels;
        // Transform.Find takes a slash-separated path and also finds inactive children, so these
        // lookups work although GameScreen is still inactive; they return null if those names are
        // changed in BuildGameScreen.
        iphone.unusedBucketParent = canvas.Find("GameScreen/UnusedBucket");
        iphone.topMiddle = canvas.Find("GameScreen/TopMiddle");

        // Roots are activated in creation order, so scripts under Canvas get Awake before those on
        // GameControl; Prefabs alone stays inactive, so its templates never run themselves.
        foreach (var r in roots.Where(r => r.name != "Prefabs")) r.SetActive(true);
    }

    /// <summary>
    /// Board objects, the grid and word managers, hang under World, while the game screen's UI goes
    /// under the inactive GameScreen on the canvas and the templates under Prefabs.
    /// </summary>
    static void BuildGameScreen(GameControlScript gc, Transform canvas, Transform world)
    {
        var game = Obj("GameScreen", canvas, 0, 0, false);
        gc.gameScreen = game;
        var g = game.transform;
        Obj("GemsParent", g); Obj("BlankGemsParent", g);
        var grid = Obj("_GRID_MANAGER_", world).AddComponent<GridManager>();
        var words = Obj("WordsPanelManager", world).AddComponent<WordsPanelManager>();

        // The tile: its letter (0), its middle (1, with a letter of its own), its coin marker (2) and the helper overlays.
        var gem = Prefab("Gem");
        gem.tag = "Gem";
        gem.AddComponent<SpriteRenderer>().sprite = Sprite("Tile");
        gem.AddComponent<CircleCollider2D>().radius = 0.3f;
        gem.AddComponent<GemController>();
        var letter = Obj("Letter", gem.transform); letter.tag = "White";
        letter.AddComponent<SpriteRenderer>().sprite = Sprite("Alphabet/A");
        var middle = Obj("Middle", gem.transform);
        middle.AddComponent<SpriteRenderer>().sprite = Sprite("Candies/C003_Middle");
        Obj("Letter", middle.transform).AddComponent<SpriteRenderer>();
        // Coins itself is active, but the Coin inside it starts inactive, with CoinPoint under
        // Coin.
        Obj("CoinPoint", Obj("Coin", Obj("Coins", gem.transform).transform, 0, 0, false).transform);
        // The three overlays follow as children 3 to 5, each inactive with its own Animator.
        foreach (var overlay in new[] { "ActiveSingleHammer", "ActiveMultipleHammer", "ActiveWildCard" })
            Obj(overlay, gem.transform, 0, 0, false).AddComponent<Animator>();
        var blank = Prefab("BlankGem");
        Obj("Blank", blank.transform).AddComponent<SpriteRenderer>().sprite = Sprite("Candies/C003_Blank");
        // The same typing-button template is handed to both GridManager and WordsPanelManager.
        var typing = Prefab("TypingButton");
        Img("Letter", typing.transform);
        var coin = Prefab("MovingCoin");
        coin.tag = "CoinNormal";
        Scaled(coin.transform, 0);
        Tmp("Text", coin.transform);
        var explode = Prefab("TileExplode");
        explode.AddComponent<ParticleSystem>();
        explode.AddComponent<ParticleSystemAutoDestroy>();

        grid.gem = gem; grid.blankGem = blank; grid.UI_Typing_Button = typing; grid.movingCoins = coin.transform;
        grid.tileExplodeParticle = explode.GetComponent<ParticleSystem>();
        Obj("ParentCoins", canvas);

        // The word slots (TopMiddle), the letter row, the typed word and the extra-word bucket.
        var top = With<TableLayoutGroup>("TopMiddle", g, 540, 1500);
        ((RectTransform)top.transform).sizeDelta = new Vector2(1000, 500);
        // TopMiddle is both the parent for word panels and one of the IPhone_X targets that Build
        // finds by path.
        words.parentWordPanel = top.gameObject;
        var wordPanel = Prefab("WordPanel"); wordPanel.AddComponent<GridLayoutGroup>();
        words.wordPanel = wordPanel;
        var textPanel = Prefab("LetterSlot");
        // Each letter slot holds three inactive states, Hidden, Hint and Found, each an Image with
        // a Letter image inside, plus an inactive Sparkle.
        foreach (var slot in new[] { "Hidden", "Hint", "Found" }) Img("Letter", Img(slot, textPanel.transform, 0, 0, false).transform);
        Obj("Sparkle", textPanel.transform, 0, 0, false);
        words.textPanel = textPanel;
        words.typingButton = typing;
        Tmp("TextLevel", g, "", 540, 1800);
        var middleRow = With<HorizontalLayoutGroup>("MiddlePanel", g, 540, 400).transform;
        // Seven tiles 100 apart, centred on x 0: Tile1 at -300, Tile4 at 0, Tile7 at 300.
        for (int i = 0; i < 7; i++) Img("Letter", Img("Tile" + (i + 1), middleRow, 100 * i - 300, 0).transform);
        Btn("btnJumpWords", g, words.JumpBottomWords, 950, 400);
        var typingParent = Img("TypingMasterParent", g, 540, 1100);
        Obj("Typing", typingParent.transform);
        // Reads outward: WinText gets a Text child, and .parent climbs back to WinText, so the
        // scale of zero hides WinText as a whole.
        Scaled(Tmp("Text", Img("WinText", g, 540, 1000).transform).transform.parent, 0);
        var bucket = Obj("UnusedBucket", g, 100, 1100).transform;
        var b = Obj("Bucket", bucket).transform;
        Obj("Back", b); Obj("Front", b); Tmp("Text", Scaled(Obj("Word", b).transform, 0));
        Obj("UnusedBucketTemps", g);
        var particles = Obj("UnusedCoinParticles", g).transform;
        for (int i = 0; i < 5; i++) Obj("Particle" + i, particles, 0, 0, false);
        Tmp("HowManyPoints", g, "", 100, 1000);
        var counter = Scaled(Obj("BonusCounter", g, 540, 1300).transform, 0);
        Tmp("TextLuckyWord", counter); Txt("txtMultiplier", counter); Tmp("ImageMultiplier", counter);
        Scaled(Tmp("txtFeatureComplete", g, "Feature Complete", 540, 1000).transform, 0);
        grid.bonusMiddleText = Obj("BonusMiddleText", g, 540, 1000).transform;
        Tmp("Text", grid.bonusMiddleText);

        // Helpers: hint, hammers, wild card and shuffle on the bar; replace and candy on the more-buttons panel.
        Btn("btnHint", g, words.GetHint, 100, 250);
        Btn("btnSingleHammer", g, grid.SingleHammer, 250, 250);
        Btn("btnMultipleHammer", g, grid.MultipleHammer, 400, 250);
        Btn("btnWildCard", g, grid.WildCard, 550, 250);
        Btn("btnSuffle", g, grid.suffle, 700, 250);
        Btn("btnMore", g, grid.ShowMoreButtons, 850, 250);
        Btn("btnGameBack", g, gc.GoToPack, 100, 1800);
        grid.moreButtonsPanel = Obj("MoreButtonsPanel", g, 850, 400, false);
        Btn("btnReplace", grid.moreButtonsPanel.transform, grid.replace_tiles);
        Btn("btnCandy", grid.moreButtonsPanel.transform, grid.ChangeCandy);
        Btn("btnLess", grid.moreButtonsPanel.transform, grid.HideMoreButtons);

        // The fortune wheel: twelve sectors whose rewards are the bonus round's first multipliers.
        var wheel = Obj("FortuneWheelWindow", g).AddComponent<FortuneWheelManager>();
        var wheelPanel = Scaled(Obj("FortuneWheelPanel", wheel.transform, 540, 960).transform, 0);
        wheel.Circle = Obj("Circle", wheelPanel);
        wheel.wof_rewards = Obj("WOF_Rewards", wheel.Circle.transform).transform;
        wheel.FreeTurnButton = Btn("btnSpinWheel", wheelPanel, wheel.TurnWheelButtonClick, 0, -500);
        var part = Prefab("WheelPart");
        Tmp("Word", Obj("Label", part.transform).transform);
        Tmp("Reward", part.transform);
        wheel.wof_part = part;
        // Entry i of rewards and entry i of weights form sector i, so both arrays must keep the
        // same length: a shorter weights array throws IndexOutOfRangeException in the Select. The
        // weights total 183; the three sectors worth 1 hold 90 of it and the one worth 50 holds 1.
        int[] rewards = { 1, 2, 5, 10, 25, 50, 1, 2, 5, 10, 1, 2 }, weights = { 30, 20, 10, 5, 2, 1, 30, 20, 10, 5, 30, 20 };
        wheel.Sectors = rewards.Select((r, i) => new FortuneWheelSector { RewardValue = r, Probability = weights[i] }).ToArray();
    }

    /// <summary>
    /// Builds the nine dialogs and wires their buttons; the index numbers passed to CloseDialog
    /// here rely on the order of gc.dialogs at the end.
    /// </summary>
    static void BuildDialogs(GameControlScript gc, FacebookScript fb, IAPManager iap, Transform canvas, GameObject control)
    {
        var store = Dialog("StoreDialog", canvas);
        var sp = store.GetChild(1);
        iap.noAdsParentPanel = Obj("NoAdsParent", sp).transform;
        iap.btnRestore = Btn("btnRestore", sp, iap.RestorePurchases).transform;
        // Six TMP price texts, TextPrice1 to TextPrice6, assigned to price1 to price6 in order by
        // the tuple below.
        var prices = Enumerable.Range(1, 6).Select(i => Tmp("TextPrice" + i, sp)).ToArray();
        (iap.price1, iap.price2, iap.price3, iap.price4, iap.price5, iap.price6) = (prices[0], prices[1], prices[2], prices[3], prices[4], prices[5]);
        Btn("btnBuyCoin1", sp, iap.BuyCoin1); Btn("btnBuyCoin2", sp, iap.BuyCoin2); Btn("btnBuyCoin3", sp, iap.BuyCoin3);
        Btn("btnBuyCoin4", sp, iap.BuyCoin4); Btn("btnBuyCoin5", sp, iap.BuyCoin5);
        // btnBuyNoAds sits inside NoAdsParent, so deactivating that panel hides this button too.
        Btn("btnBuyNoAds", iap.noAdsParentPanel, iap.BuyNoAds);
        Btn("btnStoreClose", sp, () => gc.CloseDialog(0, true, false));

        var help = Dialog("HelpDialog", canvas);
        var helpController = help.gameObject.AddComponent<HelpController>();
        With<HorizontalScrollSnap>("HelpChilds", help.GetChild(1));
        helpController.suffleGems = Obj("SuffleGems", help.GetChild(1), 0, -300).transform;
        // Seven gems laid out four to a row, 120 apart: i % 4 gives the column and i / 4 the row,
        // so Gem5 lands at x 120, y 120.
        for (int i = 0; i < 7; i++) Img("Letter", Obj("Gem" + i, helpController.suffleGems, 120 * (i % 4), 120 * (i / 4)).transform);
        helpController.movingHand = Img("MovingHand", help.GetChild(1)).transform;
        Btn("btnHelpClose", help.GetChild(1), () => gc.CloseDialog(1, true, false));
        gc.helpController = helpController;

        var completed = Dialog("CompletedDialog", canvas);
        Tmp("NextLevelText", completed.GetChild(1)); Tmp("TempCompletedText", completed.GetChild(1));
        // Reads WordsPanelManager.Instance only at click time, not while the scene is built.
        Btn("btnNextLevel", completed.GetChild(1), () => WordsPanelManager.Instance.GoToNextLevel());

        var parentBonus = Obj("ParentBonus3", canvas).transform;
        // This dialog is nested in ParentBonus3 rather than sitting directly on the canvas, so
        // gc.dialogs takes it from this variable; parentBonus is then reused for its panel.
        var bonus = Dialog("Bonus3Dialog", parentBonus);
        var slots = bonus.gameObject.AddComponent<MoveHandle>();
        parentBonus = bonus.GetChild(1);
        Obj("Icon", Tmp("Text_Bonus3SubHeading", parentBonus).transform);
        slots.slot1 = Obj("Slot1", parentBonus); slots.slot2 = Obj("Slot2", parentBonus); slots.slot3 = Obj("Slot3", parentBonus);
        slots.spin3Button = Btn("btnSpin3", parentBonus, slots.Spin).transform;
        slots.canvas = canvas;
        var number = Prefab("SpinnerNumber");
        Obj("Back", number.transform); Tmp("Number", number.transform);
        slots.spinnerNumberTile = number;
        gc.moveHandle = slots;

        var replace = Dialog("FBReplaceDialog", canvas);
        Tmp("TextFBLevelReplace", replace.GetChild(1)); Tmp("TextFBCoinReplace", replace.GetChild(1));
        Btn("btnReplaceYes", replace.GetChild(1), fb.LoggedInWithNewFB_ID);
        Btn("btnReplaceNo", replace.GetChild(1), fb.DontLogInWithNewFB_ID);

        var logout = Dialog("FBLogoutDialog", canvas);
        Btn("btnLogoutYes", logout.GetChild(1), fb.LogOutButton);
        Btn("btnLogoutNo", logout.GetChild(1), gc.CloseFBLogoutDialog);

        var settings = Dialog("SettingsDialog", canvas);
        var st = settings.GetChild(1);
        var toggles = control.AddComponent<SoundMusicButtonControll>();
        // Every public field of SoundMusicButtonControll receives a new Image named after the
        // field, on the settings panel; a public field of a type that cannot hold an Image would
        // make SetValue throw ArgumentException.
        foreach (var f in typeof(SoundMusicButtonControll).GetFields()) f.SetValue(toggles, Img(f.Name, st));
        Btn("btnSound", st, toggles.BSound); Btn("btnMusic", st, toggles.BMusic);
        fb.SettingsLogIn = Obj("SettingsLogIn", st);
        Btn("btnFBLogin", st, fb.LogInButton);
        // Activates the logout dialog itself; its No button closes it again through
        // CloseFBLogoutDialog, which is index 5.
        Btn("btnFBLogout", st, () => logout.gameObject.SetActive(true));
        Btn("btnSettingsClose", st, () => gc.CloseDialog(6, true, false));
        Btn("btnSettings", canvas, () => settings.gameObject.SetActive(true), 980, 1850);

        // TextMessage must be the panel's first child: DisplayAllMessagePanel writes through
        // dialogs[7].GetChild(1).GetChild(0).
        Tmp("TextMessage", Dialog("MessageDialog", canvas).GetChild(1));

        var certificate = Dialog("CertificateDialog", canvas);
        // CreateCertificate looks these three up by name under the panel, so the names TextName,
        // ImagePic and TextPack must stay.
        Tmp("TextName", certificate.GetChild(1)); Img("ImagePic", certificate.GetChild(1)); Tmp("TextPack", certificate.GetChild(1));
        Btn("btnCertificateClose", certificate.GetChild(1), () => gc.CloseDialog(8, true, false));

        // List order is the dialog index, store 0 through certificate 8. MessageDialog is fetched
        // back by name because its transform was not kept in a variable.
        gc.dialogs = new List<Transform> { store, help, completed, bonus, replace, logout, settings, canvas.Find("MessageDialog"), certificate };
    }

    /// <summary>The level menu: two pages of 25 level buttons tagged MenuButton under the GameObjectSearcher, the popup and its holder.</summary>
    static void BuildLevelMenu(Transform canvas)
    {
        var menu = Obj("LevelMenu", canvas);
        var levels = menu.AddComponent<LevelManager>();
        var searcher = Obj("GameObjectSearcher", menu.transform).AddComponent<GameObjectSearcher>();
        var snap = With<HorizontalScrollSnap>("PanelMenuParent", searcher.transform);
        var content = Obj("Content", snap.transform).transform;
        for (int p = 0; p < 2; p++)
        {
            var page = Obj("Page" + (p + 1), content).transform;
            for (int i = 0; i < 25; i++)
            {
                // Level numbers run on across pages: page p, slot i gives p * 25 + i + 1, so page
                // 2's first button is btnMenuLevel26; slots form a five-by-five grid 200 apart,
                // e.g. i 7 sits at x 400, y -200.
                var b = Btn("btnMenuLevel" + (p * 25 + i + 1), page, null, 200 * (i % 5), -200 * (i / 5));
                b.tag = "MenuButton";
                Txt("Text", b.transform);
            }
        }
        snap.onPageChanged = levels.PageChanged;
        Btn("btnMenuPrevPage", menu.transform, snap.PreviousScreen);
        Btn("btnMenuNextPage", menu.transform, snap.NextScreen);
        Obj("TopBackground", menu.transform);
        Txt("SectionHeading", menu.transform);
        levels.nextSection = Btn("btnNextSection", menu.transform, levels.GoToNextSection).gameObject;
        Btn("btnMenuHome", menu.transform, levels.GoToHomePage);
        levels.gamePopup = Obj("GamePopup", menu.transform, 540, 960, false);
        levels.wordPanel = Obj("PopupWordPanel", levels.gamePopup.transform).transform;
        Btn("btnPopupPlay", levels.gamePopup.transform, levels.PlayGame);
        Btn("btnPopupClose", levels.gamePopup.transform, levels.ClosePopUp);
        Obj("PopupHolderBottom", menu.transform, 540, -600);
        var letter = Prefab("PopupLetter");
        Txt("Text", letter.transform);
        levels.UI_Typing_Button = letter;
    }
}
