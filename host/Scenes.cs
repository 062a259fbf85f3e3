// The start: builds the game's two scenes in code, as the Unity editor's scene files would hold
// them, with every field the scripts read set and every button wired to its handler.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Butterflies;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Utils.Views;
using Assets.Scripts.Views;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds both scenes as object trees in code. Scene 0 holds only start-up managers. Scene 1
    /// holds the world, card prefabs, the canvas with its views and popups, the managers, and every
    /// reference between them.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Every value of LayoutScreenType. MakeLayouts builds one layout per value, so the number
        /// of layouts in each view follows this enum.
        /// </summary>
        private static readonly LayoutScreenType[] ScreenTypes = (LayoutScreenType[])Enum.GetValues(typeof(LayoutScreenType));
        /// <summary>
        /// Buttons keyed by name across all views and layouts. MakeButton fills it during
        /// BuildMain, and the analytics manager reads it at the end. BuildMain clears it first, so
        /// loading scene 1 again does not keep buttons from an earlier build.
        /// </summary>
        private static readonly Dictionary<string, List<Button>> _buttons = new Dictionary<string, List<Button>>();

        public static void Register()
        {
            // Program steps frames until a Canvas exists, and only BuildMain makes one, so
            // start-up must go on to load scene 1.
            Engine.RegisterScene(0, () =>
            {
                var startup = new GameObject("Startup");
                startup.AddComponent<StartupManager>();
                startup.AddComponent<FacebookManager>();
            });
            Engine.RegisterScene(1, BuildMain);
        }

        /// <summary>
        /// UI objects get a RectTransform stretched to fill their parent; others keep a plain
        /// Transform. SetParent with false keeps local values rather than world ones. The active
        /// flag is applied last.
        /// </summary>
        private static GameObject Make(string name, Transform parent, bool isUi = true, bool isActive = true)
        {
            var gameObject = isUi ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null)
            {
                gameObject.transform.SetParent(parent, false);
            }
            if (isUi)
            {
                ((RectTransform)gameObject.transform).SetAnchorStretch();
            }
            gameObject.SetActive(isActive);
            return gameObject;
        }

        /// <summary>
        /// Always creates an active object and returns the added component, not the GameObject.
        /// </summary>
        private static T Make<T>(string name, Transform parent, bool isUi = true) where T : Component => Make(name, parent, isUi).AddComponent<T>();

        private static Text MakeText(string name, Transform parent, string text = "")
        {
            var label = Make<Text>(name, parent);
            label.text = text;
            return label;
        }

        private static Image MakeImage(string name, Transform parent, string sprite)
        {
            var image = Make<Image>(name, parent);
            // The sprite is fetched by name, and that name is what show prints after "image".
            image.sprite = Resources.Placeholder<Sprite>(sprite);
            return image;
        }

        /// <summary>A button; buttons of one name are collected for the analytics manager.</summary>
        private static Button MakeButton(string name, Transform parent, Action onClick, bool hasLabel = false)
        {
            var button = Make<Button>(name, parent);
            // The Action is wrapped in a lambda so any parameterless method or closure can serve
            // as a handler.
            button.onClick.AddListener(() => onClick());
            if (hasLabel)
            {
                // The Text sits on the button object itself, so a label set there prints as a text
                // line under the button's own path.
                button.gameObject.AddComponent<Text>();
            }
            // Buttons sharing a name, such as the Start button in every menu layout, end up in one
            // list; repeats are expected.
            if (!_buttons.ContainsKey(name))
            {
                _buttons[name] = new List<Button>();
            }
            _buttons[name].Add(button);
            return button;
        }

        /// <summary>
        /// Returns a copy; an unknown name gives an empty array rather than null.
        /// </summary>
        private static Button[] Buttons(string name) => _buttons.TryGetValue(name, out var buttons) ? buttons.ToArray() : new Button[0];

        /// <summary>
        /// Creates "Layout" + screen type under the content for every enum value, sets its
        /// ScreenType, and lets fill build its children. ShownPath drops the "Layout" segment, so
        /// commands never name it. ToArray forces the lazy Select in enum order.
        /// </summary>
        private static T[] MakeLayouts<T>(Transform content, Action<T, Transform> fill) where T : LayoutBase
        {
            return ScreenTypes.Select(screenType =>
            {
                var layout = Make<T>("Layout" + screenType, content);
                layout.ScreenType = screenType;
                fill(layout, layout.transform);
                return layout;
            }).ToArray();
        }

        /// <summary>
        /// Every view gets a child named "Content". ShownPath drops that name, and each layout and
        /// control of the view is built under it.
        /// </summary>
        private static T MakeView<T>(string name, Transform views) where T : ViewBase
        {
            var view = Make<T>(name, views);
            view.Content = Make("Content", view.transform);
            return view;
        }

        /// <summary>
        /// Loaded from Resources under "Sounds/", e.g. Sound("Undo") loads "Sounds/Undo".
        /// </summary>
        private static SoundEffect Sound(string name) => Resources.Load<SoundEffect>("Sounds/" + name);

        /// <summary>
        /// A 60 by 60 butterfly with two wing images under a "Rotation" child, plus a FlipBehaviour
        /// pointing back to it. Make&lt;T&gt; always creates active objects, so the isActive flag
        /// is applied afterwards.
        /// </summary>
        private static Butterfly MakeButterfly(string name, Transform parent, bool isActive = true)
        {
            var butterfly = Make<Butterfly>(name, parent);
            butterfly.gameObject.SetActive(isActive);
            butterfly.RotationRoot = Make("Rotation", butterfly.transform).transform;
            butterfly.LeftWing = MakeImage("LeftWing", butterfly.RotationRoot, "wing").rectTransform;
            butterfly.RightWing = MakeImage("RightWing", butterfly.RotationRoot, "wing").rectTransform;
            ((RectTransform)butterfly.transform).sizeDelta = new Vector2(60, 60);
            butterfly.gameObject.AddComponent<FlipBehaviour>().Butterfly = butterfly;
            return butterfly;
        }

        /// <summary>
        /// Order matters: the world and prefabs come first, then the canvas and views, then the
        /// managers and their wiring. The analytics arrays come last because they read buttons made
        /// in every earlier step.
        /// </summary>
        private static void BuildMain()
        {
            // Starts the name map empty so only this build's buttons are collected.
            _buttons.Clear();
            // These are the values Program set from --screen before loading any scene.
            var width = Screen.width;
            var height = Screen.height;

            // The world: camera, light, background, and the field the cards lie on.
            var camera = Make<Camera>("Main Camera", null, false);
            // The camera sits at z -100 and the background at z 50, scaled 16 by 9. FieldScaler
            // gets both.
            camera.transform.localPosition = new Vector3(0, 0, -100);
            var light = Make<Light>("Light", null, false);
            var background = Make<MeshRenderer>("Background", null, false);
            background.transform.localScale = new Vector3(16, 9, 1);
            background.transform.localPosition = new Vector3(0, 0, 50);
            var fieldScaler = Make<FieldScaler>("FieldScaler", null, false);
            fieldScaler.Background = background.transform;
            fieldScaler.Camera = camera;

            // The hierarchy is Field, then BannerFieldOffset, then AllCards. The debug manager
            // scales Field, and the screen manager and level view move BannerFieldOffset.
            var field = Make("Field", null, false);
            var bannerFieldOffset = Make("BannerFieldOffset", field.transform, false);
            var allCards = Make("AllCards", bannerFieldOffset.transform, false);
            var visuals = allCards.AddComponent<VisualsContainer>();
            // FieldCards, FlowerSprites and BasePanel sit under AllCards. Base (x +1.2) and
            // Remainder (x -1.2) sit under BasePanel. Show and FindCard read these roots through
            // VisualsContainer.Instance.
            visuals.FieldCardsRoot = Make("FieldCards", allCards.transform, false).transform;
            var flowerSprites = Make("FlowerSprites", allCards.transform, false).transform;
            visuals.BasePanel = Make("BasePanel", allCards.transform, false).transform;
            visuals.BaseRoot = Make("Base", visuals.BasePanel, false).transform;
            visuals.BaseRoot.localPosition = new Vector3(1.2f, 0, 0);
            visuals.RemainderRoot = Make("Remainder", visuals.BasePanel, false).transform;
            visuals.RemainderRoot.localPosition = new Vector3(-1.2f, 0, 0);

            // Prefabs, kept under an inactive holder as the project's assets.
            var prefabs = Make("Prefabs", null, false, false).transform;
            var card = Make<Card>("Card", prefabs, false);
            card.Animator = card.gameObject.AddComponent<Animator>();
            var body = Make("Body", card.transform, false).transform;
            // Index 0 is the face material, which Face in Program compares against CardLetters.
            // The localizator's MainMaterial is this same entry.
            var cardMaterials = new[] { Resources.Placeholder<Material>("CardFaces"), Resources.Placeholder<Material>("CardBack") };
            card.FilterMesh = Make<MeshFilter>("Mesh", body, false);
            card.FilterMesh.gameObject.AddComponent<MeshRenderer>().sharedMaterials = cardMaterials;
            card.SkinnedMesh = Make<SkinnedMeshRenderer>("Skinned", body, false);
            card.SkinnedMesh.sharedMaterials = cardMaterials;
            // The skinned variant starts inactive; only the plain mesh is shown at first.
            card.SkinnedMesh.gameObject.SetActive(false);
            var flowerSprite = Make<SpriteRenderer>("FlowerSprite", prefabs, false);
            var butterflyPrefabs = new[] { MakeButterfly("Butterfly1", prefabs), MakeButterfly("Butterfly2", prefabs) };

            // The screen.
            var canvas = (RectTransform)Make("Canvas", null).transform;
            canvas.sizeDelta = new Vector2(width, height);
            canvas.anchoredPosition = new Vector2(width / 2f, height / 2f);
            // FieldItems comes before Views among the canvas children, so in the host's drawing
            // order any view's click area counts as lying over it.
            var fieldItems = Make("FieldItems", canvas);
            MakeImage("Decoration", fieldItems.transform, "field_items");
            // Child order of the views is Menu, Map, Level, NewGame, Flowers, Options. Menu is the
            // start view.
            var viewsObject = Make("Views", canvas);
            var views = viewsObject.AddComponent<ViewsController>();
            var menu = MakeView<MenuView>("Menu", viewsObject.transform);
            var map = MakeView<LevelsMapView>("Map", viewsObject.transform);
            var level = MakeView<LevelView>("Level", viewsObject.transform);
            var newGame = MakeView<NewGameView>("NewGame", viewsObject.transform);
            var flowers = MakeView<FlowersView>("Flowers", viewsObject.transform);
            var options = MakeView<OptionsView>("Options", viewsObject.transform);
            views.StartView = menu;

            // Managers are non-UI objects at the scene root.
            GameObject Manager(string name) => Make(name, null, false);
            var screenManager = Manager("ScreenManager").AddComponent<ScreenManager>();
            var audio = Manager("AudioManager").AddComponent<AudioManager>();
            var adNetworks = Manager("AdNetworksManager").AddComponent<AdNetworksManager>();
            var localizator = Manager("CardsLocalizator").AddComponent<CardsLocalizator>();
            var customerServices = Manager("CustomerServicesManager").AddComponent<CustomerServicesManager>();
            // Debug is made under the canvas, not as a root manager, so its panel buttons can be
            // found by click, e.g. "click SolveStep".
            var debug = Make<DebugManager>("Debug", canvas);
            var analytics = Manager("FirebaseAnalyticsManager").AddComponent<FirebaseAnalyticsManager>();
            var flowersManager = Manager("FlowersManager").AddComponent<FlowersManager>();
            var gameFlow = Manager("GameFlowManager").AddComponent<GameFlowManager>();
            Manager("InAppPurchasesManager").AddComponent<InAppPurchasesManager>();
            var generator = Manager("LevelGenerator").AddComponent<LevelGenerator>();
            var combo = Manager("PlayInARowComboManager").AddComponent<PlayInARowComboManager>();
            var solver = Manager("ManualSolver").AddComponent<ManualSolver>();
            var otherApps = Manager("OtherAppsManager").AddComponent<OtherAppsManager>();
            var productLinks = Manager("ProductLinksManager").AddComponent<ProductLinksManager>();
            var review = Manager("ReviewManager").AddComponent<ReviewManager>();
            var winAnimator = Manager("WinAnimator").AddComponent<WinAnimator>();
            var tutorial = Manager("TutorialManager").AddComponent<TutorialManager>();
            var butterflies = Manager("ButterfliesManager").AddComponent<ButterfliesManager>();

            screenManager.Light = light;
            screenManager.Views = viewsObject;
            screenManager.BannerOffset = bannerFieldOffset.transform;

            // Music and effects get separate AudioSource children of the audio manager. The map
            // view is given to the audio manager as well.
            audio.BackgroundMusicAudioSource = Make<AudioSource>("Music", audio.transform, false);
            audio.SoundEffectsAudioSource = Make<AudioSource>("Sounds", audio.transform, false);
            audio.LevelsMapView = map;
            audio.IntroLoopDuration = 8;
            audio.IntroLoop = Sound("IntroLoop");
            audio.InGameLoop = Sound("InGameLoop");
            audio.LevelMapLoop = Sound("LevelMapLoop");
            audio.GameStart = Sound("GameStart");
            audio.CardOnRemainderOpen = Sound("CardOnRemainderOpen");
            audio.CardCantBeMoved = Sound("CardCantBeMoved");
            audio.Undo = Sound("Undo");
            audio.GameWinSingle = Sound("GameWinSingle");
            audio.GameWinDouble = Sound("GameWinDouble");
            audio.GameWinTripple = Sound("GameWinTripple");
            audio.GameLost = Sound("GameLost");
            audio.FlowerGrownSmall = Sound("FlowerGrownSmall");
            audio.FlowerGrownMedium = Sound("FlowerGrownMedium");
            audio.FlowerGrownBig = Sound("FlowerGrownBig");

            // The localized J, Q and K faces come from their own meshes, named as the localizator asks.
            localizator.MainMaterial = cardMaterials[0];
            localizator.AdditionalMaterial = Resources.Placeholder<Material>("CardLetters");
            // Three names per suit, "c11" to "s13", plus a fixed list. Distinct removes h11, h12
            // and h13, which appear in both, leaving 12 + 16 - 3 = 25 meshes.
            var faceNames = new[] { "c", "d", "h", "s" }.SelectMany(a => new[] { a + "11", a + "12", a + "13" })
                .Concat(new[] { "d01", "d02", "d03", "d04", "h01", "h02", "h03", "h04", "h05", "h06", "h07", "h08", "h10", "h11", "h12", "h13" }).Distinct();
            localizator.Meshes = faceNames.Select(a => new Mesh { name = a }).ToArray();

            // The generator gets the card prefab and the roots it builds levels under, the same
            // VisualsContainer the host reads.
            generator.CardsLocalizator = localizator;
            generator.CardPrefab = card;
            generator.Background = background;
            generator.AllCardsRoot = allCards.transform;
            generator.VisualsContainer = visuals;

            otherApps.OtherAppsData = Resources.Load<TextAsset>("Texts/OtherApps");
            productLinks.DefaultRegionLinks = Resources.Load<TextAsset>("Texts/RegionLinks");
            // Loads "Sounds/CardPlaySequence1" to "…3" in that order.
            combo.CardPlaySequences = Enumerable.Range(1, 3).Select(a => Resources.Load<SoundEffectsSequence>("Sounds/CardPlaySequence" + a)).ToArray();
            solver.TutorialManager = tutorial;
            winAnimator.MoveTime = 0.5f;
            review.FirstAttemptLevelNumber = 5;
            review.FirstAttemptDoubleWins = 2;
            review.SecondAttemptLevelNumber = 10;
            review.SecondAttemptDoubleWins = 4;

            // Menu.
            menu.LevelsMapView = map;
            menu.FlowersView = flowers;
            menu.OptionsView = options;
            menu.LevelView = level;
            menu.TutorialManager = tutorial;
            // Collects the NoBanner and BottomBanner roots of every menu layout, two per screen
            // type, for the butterflies manager.
            var menuRoots = new List<Transform>();
            menu.Layouts = MakeLayouts<MenuLayout>(menu.Content.transform, (layout, root) =>
            {
                // Each variant gets the same five buttons. Whether "click Start" finds one match
                // or an ambiguous one depends on which layout and variant the view leaves active.
                foreach (var variant in new[] { "NoBanner", "BottomBanner" })
                {
                    var variantRoot = Make(variant, root).transform;
                    menuRoots.Add(variantRoot);
                    MakeButton("Start", variantRoot, menu.OnStart);
                    MakeButton("Levels", variantRoot, menu.GoToLevelsMapView);
                    MakeButton("FlowersButton", variantRoot, menu.OnFlowers);
                    MakeButton("OptionsButton", variantRoot, menu.OnOptions);
                    MakeButton("Help", variantRoot, menu.OnHelp);
                }
                // GetChild(0) and GetChild(1) rely on the variants having just been created in the
                // order NoBanner, BottomBanner.
                layout.NoBannerLayout = root.GetChild(0).gameObject;
                layout.BottomBannerLayout = root.GetChild(1).gameObject;
            });
            butterflies.MenuLayoutRoots = menuRoots.ToArray();
            butterflies.MenuRoot = (RectTransform)Make("MenuButterflies", menu.Content.transform).transform;
            // Three active menu butterflies, each given a FlyingInRectBehaviour.
            butterflies.MenuButterflies = Enumerable.Range(1, 3).Select(a =>
            {
                var butterfly = MakeButterfly("Butterfly" + a, butterflies.MenuRoot);
                butterfly.gameObject.AddComponent<FlyingInRectBehaviour>().Butterfly = butterfly;
                return butterfly;
            }).ToList();

            // Level map: three map points of five levels, and the swiped level panels.
            map.MenuView = menu;
            map.LevelView = level;
            map.ActiveBorder = Resources.Placeholder<Sprite>("border_active");
            map.NotActiveBorder = Resources.Placeholder<Sprite>("border");
            map.SelectedRedCircle = Resources.Placeholder<Sprite>("circle_red");
            map.SelectedYellowCircle = Resources.Placeholder<Sprite>("circle_yellow");
            map.MapPointBlinkDuration = 0.5f;
            // This Back sits on the map content outside the layouts, so one button serves every
            // screen type; its shown path is "Map/Back".
            MakeButton("Back", map.Content.transform, map.OnBack);
            map.Layouts = MakeLayouts<LevelsMapLayout>(map.Content.transform, (layout, root) =>
            {
                // One map point per five levels, by integer division: 23 levels give 4 points.
                // FirstLevelNumber runs 1, 6, 11 and so on.
                layout.MapPoints = Enumerable.Range(0, Static.Levels.Count / 5).Select(a =>
                {
                    var point = Make<MapPoint>("MapPoint" + (a + 1), root);
                    point.FirstLevelNumber = a * 5 + 1;
                    // Added directly rather than through MakeButton, so map points are left out of
                    // the analytics name lists.
                    point.Button = point.gameObject.AddComponent<Button>();
                    point.Button.onClick.AddListener(point.OnClick);
                    point.NormalImage = MakeImage("Normal", point.transform, "map_point");
                    point.SelectedImage = Make("Selected", point.transform);
                    point.SelectedImageYellow = MakeImage("Yellow", point.SelectedImage.transform, "circle_yellow");
                    point.SelectedImageRed = MakeImage("Red", point.SelectedImage.transform, "circle_red");
                    return point;
                }).ToArray();
                layout.BannerOffset = (RectTransform)Make("BannerOffset", root).transform;
                var swipe = layout.LevelsSwipeManager = Make<LevelsSwipeManager>("Swipe", layout.BannerOffset);
                swipe.LevelsMapView = map;
                swipe.Layout = layout;
                swipe.FinishDuration = 0.3f;
                swipe.Root = (RectTransform)Make("Root", swipe.transform).transform;
                // Each panel has five level slots, each holding a preview, border, number, lock
                // image and statistics text in matching array order.
                LevelsPanel Panel(string name)
                {
                    var panel = Make<LevelsPanel>(name, swipe.Root);
                    panel.LevelsMapView = map;
                    var items = Enumerable.Range(0, 5).Select(i => Make("Level" + (i + 1), panel.transform).transform).ToArray();
                    panel.PreviewImages = items.Select(a => MakeImage("Preview", a, "preview")).ToArray();
                    panel.PreviewBorders = items.Select(a => MakeImage("Border", a, "border")).ToArray();
                    panel.LevelNumbers = items.Select(a => MakeText("Number", a)).ToArray();
                    panel.LockedStates = items.Select(a => MakeImage("Locked", a, "lock").gameObject).ToArray();
                    panel.LevelStatistics = items.Select(a => MakeText("Statistics", a)).ToArray();
                    return panel;
                }
                swipe.PreviousPanel = Panel("Previous");
                swipe.CenterPanel = Panel("Center");
                swipe.NextPanel = Panel("Next");
                swipe.PreviousPanelRect = (RectTransform)swipe.PreviousPanel.transform;
                swipe.NextPanelRect = (RectTransform)swipe.NextPanel.transform;
                // Only the centre panel's previews get buttons. The loop index is copied so each
                // listener passes its own slot 0 to 4.
                for (var i = 0; i < 5; i++)
                {
                    var index = i;
                    swipe.CenterPanel.PreviewImages[i].gameObject.AddComponent<Button>().onClick.AddListener(() => map.OnLevelPanelSelected(index));
                }
            });
            butterflies.LevelsMapView = map;
            butterflies.MapRoot = Make("MapButterflies", map.Content.transform).transform;
            // Four map butterflies start inactive. The list holds their FlyingCircleBehaviour
            // components, not the butterflies.
            butterflies.MapButterflies = Enumerable.Range(1, 4)
                .Select(a => MakeButterfly("Butterfly" + a, butterflies.MapRoot, false).gameObject.AddComponent<FlyingCircleBehaviour>()).ToList();

            // Level.
            level.LevelsMapView = map;
            level.NewGameView = newGame;
            level.MenuView = menu;
            level.ReviewManager = review;
            level.AdNetworksManager = adNetworks;
            level.TutorialManager = tutorial;
            level.GameFlowManager = gameFlow;
            level.BasePanel = visuals.BasePanel.gameObject;
            level.BannerFieldOffset = bannerFieldOffset.transform;
            var levelContent = level.Content.transform;
            // These texts sit on the level content, outside the layouts, so one copy serves every
            // screen type.
            level.RemainderCardsAmount = MakeText("RemainderCardsAmount", levelContent);
            level.UndoText = MakeText("UndoText", levelContent, "Undo").gameObject;
            level.LevelXText = MakeText("LevelX", levelContent);
            // The popup's PlayAgain and Back sit outside the layouts. Level back buttons for
            // analytics are therefore looked up per layout rather than by the shared "Back" name.
            level.NewGamePopupForPremium = Make("NewGamePopup", levelContent);
            MakeButton("PlayAgain", level.NewGamePopupForPremium.transform, level.OnPlayAgain);
            MakeButton("Back", level.NewGamePopupForPremium.transform, level.OnBack);
            level.InARowThreshold = 3;
            level.InARowTextComponent = MakeText("InARow", levelContent);
            level.InARowLifeTime = 1;
            level.InARowFadeOutTime = 0.5f;
            level.InARowYOffset = 200;
            level.Layouts = MakeLayouts<LevelLayout>(levelContent, (layout, root) =>
            {
                // Each layout's button row. Back, New and the two sound buttons are collected by
                // name for analytics.
                layout.Buttons = Make("Buttons", root);
                MakeButton("Back", layout.Buttons.transform, level.OnBack);
                layout.NewButton = MakeButton("New", layout.Buttons.transform, level.OnNew).gameObject;
                layout.SFXFromOnToOffButton = MakeButton("SoundOff", layout.Buttons.transform, level.OnSwitchOffSFX).gameObject;
                layout.SFXFromOffToOnButton = MakeButton("SoundOn", layout.Buttons.transform, level.OnSwitchOnSFX).gameObject;
                layout.FreeState = new[] { MakeText("FreeVersion", layout.Buttons.transform, "Free version").gameObject };
                layout.PremiumState = new[] { MakeText("FullVersion", layout.Buttons.transform, "Full version").gameObject };
                // The won and lost states each hold a banner image and their own Continue, so
                // "Continue" can match in both if both are active.
                layout.WonState = (RectTransform)Make("WonState", root).transform;
                MakeImage("WonBanner", layout.WonState, "won");
                MakeButton("Continue", layout.WonState, level.OnContinue);
                layout.LostState = Make("LostState", root);
                MakeImage("LostBanner", layout.LostState.transform, "lost");
                MakeButton("PlayAgain", layout.LostState.transform, level.OnPlayAgain);
                MakeButton("Continue", layout.LostState.transform, level.OnContinue);
                layout.UnlockedFlowerRoot = (RectTransform)Make("UnlockedFlower", root).transform;
                layout.UnlockedFlowerImage = MakeImage("FlowerImage", layout.UnlockedFlowerRoot, "flower");
                layout.FlowerUnlockedText = MakeText("FlowerText", layout.UnlockedFlowerRoot);
                layout.TutorialRoot = Make("Tutorial", root);
                layout.TutorialLabel = MakeText("Welcome", layout.TutorialRoot.transform, "Tutorial");
                layout.TipText = MakeText("Tip", layout.TutorialRoot.transform);
                // The locker comes after the layout's Buttons in drawing order but before
                // FinishState. While it is active, IsLocked refuses the layout's Back and New yet
                // still lets the tutorial OK through.
                layout.InputLocker = Make("InputLocker", layout.TutorialRoot.transform);
                layout.InputLocker.AddComponent<Assets.Scripts.Utils.ClickArea>();
                layout.FinishState = Make("FinishState", layout.TutorialRoot.transform);
                MakeImage("FinishBanner", layout.FinishState.transform, "tutorial_finish");
                MakeButton("OK", layout.FinishState.transform, level.OnTutorialOk);
            });
            gameFlow.WinAnimator = winAnimator;
            gameFlow.LevelView = level;
            gameFlow.FlowersManager = flowersManager;
            gameFlow.AudioManager = audio;
            gameFlow.LevelGenerator = generator;
            // A second locker is placed on the level content after all layouts and starts
            // inactive. When active, it counts as over everything earlier on the level, over the
            // Menu and Map views that precede Level, and over every card.
            gameFlow.LevelViewInputLocker = Make("InputLocker", levelContent, true, false);
            gameFlow.LevelViewInputLocker.AddComponent<Assets.Scripts.Utils.ClickArea>();

            flowersManager.AudioManager = audio;
            flowersManager.FlowerSpritesRoot = flowerSprites;
            flowersManager.FlowerSpritePrefab = flowerSprite;
            flowersManager.LevelView = level;
            flowersManager.NewFlowerUnlocked = Sound("NewFlowerUnlocked");
            // Appear time and delay after it are both one second.
            flowersManager.AppearTime = 1;
            flowersManager.DelayAfterAppear = 1;

            tutorial.LevelView = level;
            tutorial.LevelGenerator = generator;
            tutorial.TutorialData = Resources.Load<TutorialData>("Tutorial/TutorialData");
            // The tutorial plays level 1 from Static, with its steps loaded from every
            // TutorialStep under "Tutorial".
            tutorial.TutorialLevel = Static.GetLevel(1);
            tutorial.Steps = Resources.LoadAll<TutorialStep>("Tutorial");
            tutorial.WelcomeMessageLifetime = 2;
            tutorial.FinishStateAppearDuration = 0.5f;
            tutorial.BlinkDuration = 0.4f;
            // The arrow is added to the level content after the game-flow locker, so the host
            // never treats that locker as covering the arrow.
            tutorial.Arrow = MakeImage("Arrow", levelContent, "arrow").gameObject;
            tutorial.Base = visuals.BaseRoot.gameObject;
            tutorial.Remainder = visuals.RemainderRoot.gameObject;

            butterflies.ButterflyPrefabs = butterflyPrefabs;
            butterflies.MenuView = menu;
            butterflies.LevelView = level;
            butterflies.LevelRoot = Make("LevelButterflies", levelContent).transform;
            butterflies.ButterflyInGameEffect1 = Sound("ButterflyInGameEffect1");
            butterflies.ButterflyInGameEffect2 = Sound("ButterflyInGameEffect2");
            // Anchors set the areas: the left one spans x 0.1 to 0.2, the right one x 0.8 to 0.9,
            // both y 0.3 to 0.7. The zero sizeDelta from Make makes each rect fill exactly that
            // area.
            butterflies.LeftSpawnRect = SpawnRect("LeftSpawn", levelContent, 0.1f);
            butterflies.RightSpawnRect = SpawnRect("RightSpawn", levelContent, 0.8f);

            // Result screen.
            newGame.LevelsMapView = map;
            newGame.LevelView = level;
            newGame.OtherAppsManager = otherApps;
            // Back and CustomerService sit outside the result layouts, shown as "NewGame/Back" and
            // "NewGame/CustomerService".
            MakeButton("Back", newGame.Content.transform, newGame.OnBack);
            MakeButton("CustomerService", newGame.Content.transform, customerServices.OnEmailCustomerServices);
            newGame.Layouts = MakeLayouts<NewGameLayout>(newGame.Content.transform, (layout, root) =>
            {
                // These four get a Text on the button, so labels set by the view are printed by
                // show.
                layout.TryAgainButton = MakeButton("TryAgain", root, newGame.OnTryAgain, true).gameObject;
                layout.ReplayLevelButton = MakeButton("ReplayLevel", root, newGame.OnReplayLevel, true).gameObject;
                layout.NextLevelButton = MakeButton("NextLevel", root, newGame.OnNextLevel, true).gameObject;
                layout.RemoveAdsButton = MakeButton("RemoveAds", root, newGame.OnRemoveAds, true).gameObject;
                // The icon is a RawImage, which show prints as "icon" with its texture's name.
                var otherApp = layout.OtherAppPanel = Make<OtherAppPanel>("OtherApp", root);
                otherApp.ProductLinksManager = productLinks;
                otherApp.OtherAppsManager = otherApps;
                otherApp.Icon = Make<RawImage>("Icon", otherApp.transform);
                otherApp.Title = MakeText("Title", otherApp.transform);
                otherApp.Description = MakeText("Description", otherApp.transform);
                MakeButton("Download", otherApp.transform, otherApp.Redirect);
                var rate = layout.RatePanel = Make<RatePanel>("Rate", root);
                rate.StateSwitchDelay = 0.5f;
                rate.StarsState = Make("Stars", rate.transform);
                // Each star is a button, "Star1" to "Star5", holding an "Active" image. The array
                // holds those images, and each listener passes its own star number a.
                rate.ActiveStars = Enumerable.Range(1, 5).Select(a =>
                    MakeImage("Active", MakeButton("Star" + a, rate.StarsState.transform, () => rate.OnSelectStars(a)).transform, "star").gameObject).ToArray();
                rate.SelectedStarStates = Enumerable.Range(1, 5).Select(a =>
                {
                    // Index 0 is one star: three states "Thanks1" to "Thanks3", then "AskToRate4"
                    // and "AskToRate5", and only those last two get a RateButton.
                    var state = Make(a < 4 ? "Thanks" + a : "AskToRate" + a, rate.transform);
                    if (a >= 4)
                    {
                        MakeButton("RateButton", state.transform, rate.OnRate);
                    }
                    return state;
                }).ToArray();
            });

            // Flowers.
            flowers.MenuView = menu;
            flowers.FieldItems = fieldItems;
            MakeButton("Back", flowers.Content.transform, flowers.OnBack);
            // One grid item per entry in Static.Flowers, named by flower number, with an image
            // whose sprite name matches the flower's image.
            flowers.Layouts = MakeLayouts<FlowersLayout>(flowers.Content.transform, (layout, root) =>
            {
                layout.FlowersGrid = (RectTransform)Make("Grid", root).transform;
                foreach (var flower in Static.Flowers)
                {
                    var item = Make<FlowerGridItem>("Flower" + flower.Number, layout.FlowersGrid);
                    item.Flower = flower;
                    item.FlowerImage = MakeImage("Image", item.transform, flower.Image.name);
                }
            });

            // Options.
            options.MenuView = menu;
            options.FieldItems = fieldItems;
            MakeButton("Back", options.Content.transform, options.OnBack);
            options.Layouts = MakeLayouts<OptionsLayout>(options.Content.transform, (layout, root) =>
            {
                // Listeners sit on onValueChanged, so the host's slide command changes the volume
                // through the same handler as a drag would.
                layout.MusicVolumeSlider = Make<Slider>("MusicVolume", root);
                layout.MusicVolumeSlider.onValueChanged.AddListener(options.OnMusicVolumeChanged);
                layout.SoundsVolumeSlider = Make<Slider>("SoundsVolume", root);
                layout.SoundsVolumeSlider.onValueChanged.AddListener(options.OnSoundsVolumeChanged);
                layout.RemoveAdsButton = MakeButton("RemoveAds", root, options.OnRemoveAds).gameObject;
                layout.RestoreButton = MakeButton("Restore", root, options.OnRestore).gameObject;
            });

            // Popups over the views.
            var loading = Make<LoadingPopup>("LoadingPopup", canvas);
            loading.TimeOut = 30;
            loading.Content = MakeText("Loading", loading.transform, "Loading...").gameObject;
            var removeBanner = Make<RemoveBannerPanel>("RemoveBannerPanel", canvas);
            // The panel starts inactive. Its top and bottom buttons both call OnRemoveBanner and
            // are collected together for analytics.
            removeBanner.Panel = (RectTransform)Make("Panel", removeBanner.transform, true, false).transform;
            removeBanner.TopButton = MakeButton("RemoveBannerTop", removeBanner.Panel, removeBanner.OnRemoveBanner).gameObject;
            removeBanner.BottomButton = MakeButton("RemoveBannerBottom", removeBanner.Panel, removeBanner.OnRemoveBanner).gameObject;
            removeBanner.AdNetworksManager = adNetworks;

            adNetworks.ViewsController = views;
            adNetworks.LevelView = level;
            adNetworks.NewGameView = newGame;
            adNetworks.RemoveBannerPanel = removeBanner;

            // The debug panel, for Development builds.
            var debugPanel = Make("DebugPanel", debug.transform);
            var debugRoot = debugPanel.transform;
            debug.Content = debugPanel;
            debug.ManualSolver = solver;
            debug.WinAnimator = winAnimator;
            debug.InitializationClicksAmount = 6;
            debug.AdNetworksManager = adNetworks;
            debug.LevelView = level;
            debug.ScaledRoot = field.transform;
            debug.Light = light;
            debug.PreviewModeHideObjects = new[] { debugPanel, fieldItems };
            debug.LogsTextComponent = MakeText("Logs", debugRoot);
            // The ad networks manager writes device, screen and banner details into these texts on
            // the debug panel.
            adNetworks.DeviceModel = MakeText("DeviceModel", debugRoot);
            adNetworks.ScreenSize = MakeText("ScreenSize", debugRoot);
            adNetworks.BannerSize = MakeText("BannerSize", debugRoot);
            adNetworks.BannerPosition = MakeText("BannerPosition", debugRoot);
            debug.DebugBannerPanel = (RectTransform)Make("DebugBanner", debugRoot).transform;
            Make<FPSCounter>("FPS", debugRoot).FPSText = MakeText("FPSText", debugRoot);
            // Each language gets a SetLanguage object and a button named after the language that
            // calls ApplyLanguage.
            debug.LanguageSetters = new[] { "English", "German", "French", "Italian" }.Select(a =>
            {
                var setter = Make<SetLanguage>("Language" + a, debugRoot);
                setter._Language = a;
                MakeButton(a, setter.transform, setter.ApplyLanguage);
                return setter;
            }).ToArray();
            Make<Dropdown>("LanguageDropdown", debugRoot).gameObject.AddComponent<SetLanguageDropdown>();
            MakeButton("UnlockAllFlowers", debugRoot, debug.UnlockAllFlowers);
            MakeButton("ResetFlowers", debugRoot, debug.ResetUnlockState);
            MakeButton("RaiseSuccessPurchase", debugRoot, debug.RaiseSuccessPurchaseEvent);
            MakeButton("ClearPurchase", debugRoot, debug.ClearPurchasedState);
            MakeButton("SolveStep", debugRoot, debug.TryNextSolveStep);
            MakeButton("CheatStep", debugRoot, debug.TryNextCheatStep);
            // The counter is copied so each of WinAnimation1 to WinAnimation5 plays its own
            // animation number.
            for (var i = 1; i <= 5; i++)
            {
                var number = i;
                MakeButton("WinAnimation" + i, debugRoot, () => debug.PlayWinAnimation(number));
            }
            MakeButton("PreviewMode", debugRoot, debug.StartPreviewMode);
            MakeButton("UnlockAllLevels", debugRoot, debug.UnlockAllLevels);
            MakeButton("LockAllLevels", debugRoot, debug.LockAllLevels);
            MakeButton("FieldScaleUp", debugRoot, debug.IncFieldScale);
            MakeButton("FieldScaleDown", debugRoot, debug.DecFieldScale);
            MakeButton("ShadowsOn", debugRoot, debug.SwitchShadowsOn);
            MakeButton("ShadowsOff", debugRoot, debug.SwitchShadowsOff);
            MakeButton("BannerBottom", debugRoot, debug.SetBannerBottomPosition);

            // Names unique to one view are read from the shared map. "Back" and "RemoveAds" occur
            // in several views, so they are searched within one view's content, including inactive
            // layouts.
            analytics.StartButtons = Buttons("Start");
            analytics.OptionButtons = Buttons("OptionsButton");
            analytics.FlowersButtons = Buttons("FlowersButton");
            analytics.HelpButtons = Buttons("Help");
            analytics.MapBackButtons = map.Content.GetComponentsInChildren<Button>(true).Where(a => a.name == "Back").ToArray();
            // Reads the Back in each layout's Buttons row, one per screen type, leaving out the
            // popup's Back.
            analytics.LevelBackButtons = level.Layouts.Select(a => a.Buttons.transform.Find("Back").GetComponent<Button>()).ToArray();
            analytics.LevelNewButtons = Buttons("New");
            analytics.LevelSoundOffButtons = Buttons("SoundOff");
            analytics.LevelSoundOnButtons = Buttons("SoundOn");
            analytics.NewReplayButtons = Buttons("ReplayLevel");
            analytics.NewBackButtons = newGame.Content.GetComponentsInChildren<Button>(true).Where(a => a.name == "Back").ToArray();
            analytics.NewRemoveAdsButtons = newGame.Content.GetComponentsInChildren<Button>(true).Where(a => a.name == "RemoveAds").ToArray();
            analytics.NewCustomerServiceButtons = Buttons("CustomerService");
            analytics.OptionsRemoveAdsButtons = options.Content.GetComponentsInChildren<Button>(true).Where(a => a.name == "RemoveAds").ToArray();
            analytics.OptionsRestoreButtons = Buttons("Restore");
            // The top and bottom remove-banner buttons are joined into one array, top first.
            analytics.RemoveBannerButtons = Buttons("RemoveBannerTop").Concat(Buttons("RemoveBannerBottom")).ToArray();
        }

        private static RectTransform SpawnRect(string name, Transform parent, float left)
        {
            var rect = (RectTransform)Make(name, parent).transform;
            rect.anchorMin = new Vector2(left, 0.3f);
            rect.anchorMax = new Vector2(left + 0.1f, 0.7f);
            return rect;
        }

        /// <summary>
        /// Anchors span the whole parent and sizeDelta is zero, so the rect matches its parent's
        /// rect exactly.
        /// </summary>
        private static void SetAnchorStretch(this RectTransform rectTransform)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
        }
    }
}
