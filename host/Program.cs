// The start: plays Unity's part. It loads the startup scene, runs frames at a fixed step, feeds
// the player's typed commands as input and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Utils.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Printed once at start and again for any command whose first word matches no case in
        /// Execute.
        /// </summary>
        public const string Help = "commands: click PATH | card ID|base|remainder | drag PATH DX | slide PATH VALUE | key KEYCODE | tap X Y | wait SECONDS | show | quit";

        /// <summary>
        /// Reads commands from standard input. Run returns 0 once it sees quit or the input ends.
        /// </summary>
        public static int Main(string[] args)
        {
            return Run(args, Console.In);
        }

        /// <summary>Plays one game: options --screen WxH and --seed N, then a command a line.</summary>
        public static int Run(string[] args, TextReader input)
        {
            // Without --seed the seed comes from the tick count, so two runs differ. Passing the
            // same --seed with the same commands repeats the random choices made through
            // UnityEngine.Random.
            var screen = "1920x1080";
            var seed = Environment.TickCount;
            // Options are read in pairs. A lone trailing word fails the i + 1 check and is
            // ignored: with args ["--seed"] the loop body never runs. An unknown option throws
            // here, outside Run's try, so it ends the program.
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--screen") screen = args[i + 1];
                else if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
                else throw new ArgumentException("Unknown option " + args[i] + ". Options: --screen WxH, --seed N.");
            }
            // "1280x720" gives [1280, 720]. A value with no 'x' gives one element, so size[1]
            // throws. Text that is not a number makes int.Parse throw. Neither case is caught
            // here.
            var size = screen.Split('x').Select(int.Parse).ToArray();
            Screen.SetResolution(size[0], size[1], true);
            UnityEngine.Random.InitState(seed);
            Console.WriteLine(string.Format("Host. Screen {0}x{1}, seed {2}. {3}", size[0], size[1], seed, Help));

            Scenes.Register();
            Engine.LoadScene(0);
            // Scene 0 only adds the startup managers. Frames are stepped until a scene that builds
            // a Canvas is loaded, which Scenes does for scene 1.
            while (GameObject.Find("Canvas") == null)
            {
                Engine.Step();
            }
            // Runs one second of frames before the first show, so the start view has had time to
            // come up.
            Wait(1);
            Show();

            string line;
            // Lines are trimmed; blank lines and lines starting with # are skipped without an
            // echo. Each kept line is echoed with "> " before its output.
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                if (line == "quit")
                {
                    break;
                }
                // Only these exception kinds are reported and skipped; they are what bad commands
                // raise: a missing word (IndexOutOfRangeException), a bad number, or no match or
                // an ambiguous match (ArgumentException). Any other exception ends the run.
                try
                {
                    Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidOperationException)
                {
                    Console.WriteLine("Host. " + e.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs one command split into words. Every case except show and the help fallback steps
        /// frames afterwards, so the game reacts before the next line is read.
        /// </summary>
        private static void Execute(string[] words)
        {
            // A paused engine is resumed first, so the frames a command steps actually advance.
            if (Engine.IsPaused)
            {
                Engine.Pause(false);
            }
            // Uses the invariant culture so "0.5" reads as one half whatever the machine's locale.
            float Number(int index) => float.Parse(words[index], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                // The lock check comes first. A Button fires onClick only while interactable. An
                // object without a Button gets every IPointerClickHandler called with an empty
                // event.
                case "click":
                    var target = Find(words[1]);
                    if (IsLocked(target.transform, words[1])) break;
                    var button = target.GetComponent<Button>();
                    if (button != null)
                    {
                        if (button.interactable) button.onClick.Invoke();
                        else Console.WriteLine("Host. " + words[1] + " is not interactable.");
                    }
                    else
                    {
                        target.GetComponents<IPointerClickHandler>().ToList().ForEach(a => a.OnPointerClick(new PointerEventData()));
                    }
                    Wait(0.1f);
                    break;
                // The event carries the card's screen position from the main camera, for handlers
                // that read where the tap landed.
                case "card":
                    var card = FindCard(words[1]);
                    if (IsLocked(card.transform, words[1])) break;
                    card.OnPointerClick(new PointerEventData { position = Camera.main.WorldToScreenPoint(card.transform.position) });
                    Wait(0.1f);
                    break;
                // Sends one OnDrag with horizontal delta DX, steps a frame, then ends the drag
                // with the same event. There is no lock check here.
                case "drag":
                    var dragged = Find(words[1]);
                    var drag = new PointerEventData { delta = new Vector2(Number(2), 0) };
                    dragged.GetComponents<IDragHandler>().ToList().ForEach(a => a.OnDrag(drag));
                    Engine.Step();
                    dragged.GetComponents<IEndDragHandler>().ToList().ForEach(a => a.OnEndDrag(drag));
                    Wait(0.1f);
                    break;
                // A Dropdown takes precedence over a Slider. Its value is truncated to an int, so
                // "slide X 2.7" selects option 2.
                case "slide":
                    var slid = Find(words[1]);
                    if (slid.GetComponent<Dropdown>() != null) slid.GetComponent<Dropdown>().value = (int)Number(2);
                    else slid.GetComponent<Slider>().value = Number(2);
                    Wait(0.1f);
                    break;
                // The key name is matched case-insensitively. The key is held for exactly one
                // frame, then released.
                case "key":
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    Input.PressKey(key);
                    Engine.Step();
                    Input.ReleaseKey(key);
                    Wait(0.1f);
                    break;
                // Moves the mouse to X Y and releases button 0, for code that reads a mouse-up at
                // a screen point rather than a UI event.
                case "tap":
                    Input.mousePosition = new Vector3(Number(1), Number(2));
                    Input.ReleaseMouseButton(0);
                    Wait(0.1f);
                    break;
                case "wait":
                    Wait(Number(1));
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("Host. " + Help);
                    break;
            }
        }

        /// <summary>
        /// Frame count is seconds / FrameTime rounded, and at least 1. With FrameTime 0.02,
        /// Wait(0.1f) steps 5 frames, while Wait(0) or a negative value still steps one.
        /// </summary>
        private static void Wait(float seconds)
        {
            for (var i = 0; i < Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)); i++)
            {
                Engine.Step();
            }
        }

        /// <summary>
        /// Pre-order: the root first, then each child's subtree in sibling order. IsLocked treats
        /// later entries as drawn over earlier ones.
        /// </summary>
        private static IEnumerable<Transform> Descendants(Transform root) => new[] { root }.Concat(root.Cast<Transform>().SelectMany(Descendants));

        /// <summary>
        /// Full path from the scene root, for example "Canvas/Views/Map/Content/Back", which
        /// ShownPath then trims.
        /// </summary>
        private static string PathOf(Transform transform) => transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;

        /// <summary>The path as show prints it: without the Canvas, the views' Content and their layouts.</summary>
        private static string ShownPath(Transform transform) => string.Join("/", PathOf(transform).Split('/').Where(a => a != "Content" && !a.StartsWith("Layout")).Skip(2));

        /// <summary>The active object whose path ends with the given names, e.g. Start or Level/Back.</summary>
        private static GameObject Find(string path)
        {
            // "Canvas/Views/Map/Content/Back" shows as "Map/Back". The "/" prefix makes a match
            // cover whole names, so "Back" does not match "PlayBack". Only active objects with a
            // Button, Slider, Dropdown or any event handler count.
            var found = Descendants(GameObject.Find("Canvas").transform)
                .Where(a => a.gameObject.activeInHierarchy && ("/" + ShownPath(a)).EndsWith("/" + path))
                .Where(a => a.GetComponent<Button>() != null || a.GetComponent<Slider>() != null || a.GetComponent<Dropdown>() != null || a.GetComponents<IEventSystemHandler>().Any())
                .ToList();
            // Exactly one match is required. None, or several (listed by shown path), throws an
            // ArgumentException that Run reports.
            if (found.Count != 1)
            {
                throw new ArgumentException(found.Count == 0 ? "Nothing active to use at " + path + "." :
                    path + " is ambiguous: " + string.Join(", ", found.Select(ShownPath)));
            }
            return found[0].gameObject;
        }

        /// <summary>True, said in one line, where an active input locker (a click area) is drawn over the
        /// target and takes its tap: over every card in the world, and on the canvas over what comes
        /// before it, though not over the target's own children.</summary>
        private static bool IsLocked(Transform target, string name)
        {
            // Skips everything up to and including the target, then drops the target's own
            // subtree. A card lies outside the canvas, so IndexOf gives -1 and Skip(0) searches
            // the whole canvas: any active ClickArea locks every card.
            var drawn = Descendants(GameObject.Find("Canvas").transform).ToList();
            var isLocked = drawn.Skip(drawn.IndexOf(target) + 1).Except(Descendants(target))
                .Any(a => a.gameObject.activeInHierarchy && a.GetComponent<Assets.Scripts.Utils.ClickArea>() != null);
            if (isLocked)
            {
                Console.WriteLine("Host. Input is locked: " + name + " takes no tap.");
            }
            return isLocked;
        }

        /// <summary>
        /// "base" and "remainder" take the last card under that pile root. Any other word is
        /// compared with each card's Id as text, and the first match under the visuals container
        /// wins. Cards without CardInfo are never picked.
        /// </summary>
        private static Card FindCard(string id)
        {
            var visuals = VisualsContainer.Instance;
            var pile = id == "base" ? visuals.BaseRoot : id == "remainder" ? visuals.RemainderRoot : null;
            var cards = (pile ?? visuals.transform).GetComponentsInChildren<Card>().Where(a => a.CardInfo != null).ToList();
            var card = pile != null ? cards.LastOrDefault() : cards.FirstOrDefault(a => a.Id.ToString() == id);
            return card ?? throw new ArgumentException("No card " + id + " on the table.");
        }

        /// <summary>Prints the active view, what it shows, the piles in a level, and the shown ads.</summary>
        private static void Show()
        {
            // Searches inactive views too (the true argument), then keeps only those whose
            // IsActive is set.
            var views = GameObject.Find("Views").GetComponentsInChildren<ViewBase>(true).Where(a => a.IsActive);
            Console.WriteLine("screen: " + string.Join(", ", views.Select(a => a.name)));
            // Walks active canvas objects in drawing order; one object can print several lines,
            // one per component kind below.
            foreach (var transform in Descendants(GameObject.Find("Canvas").transform).Where(a => a.gameObject.activeInHierarchy))
            {
                var name = ShownPath(transform);
                var text = transform.GetComponent<Text>();
                var image = transform.GetComponent<Image>();
                var button = transform.GetComponent<Button>();
                // Empty or nearly transparent texts (alpha 0.05 or less) are left out. Line breaks
                // print as " / " to keep one line each.
                if (text != null && text.text.Length > 0 && text.color.a > 0.05f)
                    Console.WriteLine(string.Format("  text {0}: {1}", name, text.text.Replace("\n", " / ")));
                if (button != null)
                    Console.WriteLine("  button " + name + (button.interactable ? string.Empty : " (locked)"));
                if (transform.GetComponent<Assets.Scripts.Butterflies.Butterfly>() != null)
                    Console.WriteLine(string.Format("  butterfly {0} at ({1:0}, {2:0})", name, transform.position.x, transform.position.y));
                // Images whose parent is named "Rotation" are skipped. In Scenes these are the
                // butterfly wings, already covered by the butterfly line.
                if (image != null && image.sprite != null && image.color.a > 0.05f && transform.parent.name != "Rotation")
                    Console.WriteLine(string.Format("  image {0}: {1}{2}", name, image.sprite.name, image.color.a < 1 ? string.Format(" (alpha {0:0.##})", image.color.a) : string.Empty));
                // The selected option is marked with "*", e.g. "*English, German".
                if (transform.GetComponent<Dropdown>() != null)
                    Console.WriteLine(string.Format("  dropdown {0}: {1}", name, string.Join(", ", transform.GetComponent<Dropdown>().options.Select((a, i) => (i == transform.GetComponent<Dropdown>().value ? "*" : string.Empty) + a.text))));
                if (transform.GetComponent<Slider>() != null)
                    Console.WriteLine(string.Format("  slider {0}: {1:0.##}", name, transform.GetComponent<Slider>().value));
                if (transform.GetComponent<RawImage>()?.texture != null)
                    Console.WriteLine("  icon " + name + ": " + transform.GetComponent<RawImage>().texture.name);
            }
            var visuals = VisualsContainer.Instance;
            // Piles print only while a Level/Content object is found and the base panel is active
            // in the hierarchy.
            if (GameObject.Find("Level/Content") != null && visuals.BasePanel.gameObject.activeInHierarchy)
            {
                // Field cards are sorted by Y then X and grouped by Y, so each printed line is one
                // row of the level, left to right.
                var field = visuals.FieldCardsRoot.GetComponentsInChildren<Card>().Where(a => a.LevelCard != null).OrderBy(a => a.LevelCard.Y).ThenBy(a => a.LevelCard.X);
                foreach (var row in field.GroupBy(a => a.LevelCard.Y))
                {
                    Console.WriteLine("  field: " + string.Join(" ", row.Select(Face)));
                }
                Console.WriteLine("  base: " + string.Join(" ", visuals.BaseRoot.GetComponentsInChildren<Card>().Select(Face)));
                var remainder = visuals.RemainderRoot.GetComponentsInChildren<Card>();
                // Only the count and the last card under the remainder root are printed, e.g.
                // "remainder: 12 cards, top 40:##".
                Console.WriteLine(string.Format("  remainder: {0} cards{1}", remainder.Length, remainder.Length > 0 ? ", top " + Face(remainder.Last()) : string.Empty));
                Console.WriteLine(string.Format("  field scale {0:0.###}, shadows {1}", GameObject.Find("Field").transform.localScale.x, GameObject.Find("Light").GetComponent<Light>().shadows));
                var flowers = GameObject.Find("FlowerSprites").GetComponentsInChildren<SpriteRenderer>();
                if (flowers.Any())
                    Console.WriteLine("  flowers: " + string.Join(" ", flowers.Select(a => string.Format("{0}@{1:0.#},{2:0.#}", a.sprite.name, a.transform.localPosition.x, a.transform.localPosition.y))));
            }
            // Lists every placement AATKitBinding reports as shown, after all screen lines.
            foreach (var placement in AATKitBinding.ShownPlacements)
            {
                Console.WriteLine("  ad " + placement);
            }
        }

        /// <summary>A card as "id:face", "id:##" face down, "~" after it while hidden; a face drawn from a
        /// localized mesh shows its mesh.</summary>
        private static string Face(Card card)
        {
            // An opened card shows its CardInfo Id, or "?" if there is none; an unopened one shows
            // "##". A "~" is added when the first child is inactive. Card 7 face down and hidden
            // prints "7:##~".
            var face = (card.IsOpened ? card.CardInfo?.Id ?? "?" : "##") + (card.transform.GetChild(0).gameObject.activeSelf ? string.Empty : "~");
            var renderer = card.FilterMesh.GetComponent<MeshRenderer>();
            // The first material being CardLetters (the localizator's AdditionalMaterial) means
            // the face comes from a named mesh, so its name is added in parentheses.
            if (card.IsOpened && renderer.sharedMaterials[0].name == "CardLetters")
            {
                face += "(" + card.FilterMesh.sharedMesh.name + ")";
            }
            return card.Id + ":" + face;
        }
    }
}
