// Example host: plays the engine's part for the game's scripts on the Unity stand-in in stubs/.
// It builds the scenes (Scenes.cs), runs 60 frames a second of game time and turns typed commands
// into input. No game logic lives here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Stands in for the engine for one session: it keeps only the writer it reports to, and every
/// command advances game time in whole frames of the engine loop.
/// </summary>
public class Host
{
    private readonly TextWriter output;

    public Host(TextWriter output)
    {
        this.output = output;
        EngineLoop.Reset();
        // Engine log lines go to the same writer as command replies, so an error caught from a
        // press shows up in the transcript right where it happened.
        Debug.logHandler = line => output.WriteLine(line);
        Debug.isDebugBuild = true;   // a development build, so DebugCheats works
        Scenes.Register();
    }

    /// <summary>
    /// Builds what the game keeps across scenes, then loads the first scene and runs its first frame.
    /// </summary>
    public void Start(string scene = "Menu")
    {
        // Persistent objects are built before any scene, because the scene builders wire doors and
        // a speaker to the map and dialogue objects that Scenes.Persistent stores.
        EngineLoop.Build(Scenes.Persistent);
        SceneManager.LoadScene(scene);
        EngineLoop.ProcessEndOfFrame();
        Frames(1);
    }

    /// <summary>
    /// Runs one typed command; false once the game has quit.
    /// </summary>
    public bool Run(string line)
    {
        // Words are split on spaces with empty entries dropped, so extra spaces are ignored. A
        // blank line, or one starting with #, runs no frame and only reports whether the game has
        // quit.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return !Application.quitRequested;
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0])
        {
            case "click":
                // Coordinates are world units. They are turned into a screen point so the mouse
                // press lands where something at that world spot is drawn, and one frame lets
                // scripts read it.
                Input.SetMouseDown(Camera.main.WorldToScreenPoint(new Vector3(Number(words[1]), Number(words[2]), 0f)));
                Frames(1);
                break;
            case "press":
                int nth = 1;
                // A trailing integer picks among matches, counted from 1, but only when a name
                // comes before it: "press Close 2" presses the second Close, while "press 2" looks
                // for a control named 2.
                if (words.Length > 2 && int.TryParse(words[^1], out int n)) { nth = n; rest = string.Join(" ", words[1..^1]); }
                // As in the engine, UI input comes after the frame's Start calls, and a fault in a
                // click handler is logged while the game goes on.
                Frames(1);
                try { Press(rest, nth); }
                catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message); }
                // A second frame lets whatever the press opened or loaded run before the next
                // command.
                Frames(1);
                break;
            case "key":
                // The key name must match a KeyCode member exactly, as in "Escape"; Enum.Parse
                // throws on any other name.
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                Frames(1);
                break;
            case "set":
                // The last word is the value and the words between are the object's name: "set
                // Music Volume 0.5" sets the slider named Music Volume to 0.5.
                SetValue(string.Join(" ", words[1..^1]), Number(words[^1]));
                Frames(1);
                break;
            case "wait":
                // Seconds become frames at 60 a second, rounded: "wait 1.5" runs 90 frames and
                // "wait 0.005" runs none.
                Frames((int)Math.Round(Number(words[1]) * 60));
                break;
            case "show":
                Show();
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
        return !Application.quitRequested;
    }

    private void Frames(int count)
    {
        // Stops as soon as the game asks to quit, so no frame runs after Quit, even partway
        // through a long wait.
        for (int i = 0; i < count && !Application.quitRequested; i++) EngineLoop.Frame();
    }

    /// <summary>
    /// The invariant culture keeps a dot as the decimal mark whatever the machine's locale, so
    /// "0.5" parses to one half.
    /// </summary>
    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Active objects, each root followed by its children, as the screen's hierarchy lists them.
    /// </summary>
    private static IEnumerable<GameObject> Visible()
    {
        // Depth-first, with each object listed before its children. An inactive object ends its
        // branch, so nothing under it is listed.
        IEnumerable<GameObject> Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
                foreach (GameObject child in Walk(t.GetChild(i))) yield return child;
        }
        // Starts only from parentless objects, since Walk reaches every child. The result is
        // copied into a list, so callers loop over a fixed snapshot even if handlers add or
        // destroy objects.
        return EngineLoop.AllObjects.Where(go => go.transform.parent == null).ToList()
                         .SelectMany(go => Walk(go.transform)).ToList();
    }

    /// <summary>
    /// The first text on the object or below it serves as the label, so a button built with a Label
    /// child is named by that text. Without any text, the object's name is used.
    /// </summary>
    private static string Label(GameObject go) => go.GetComponentInChildren<TMP_Text>()?.text ?? go.name;

    private void Press(string text, int nth)
    {
        // Only objects with a Button or a click handler count. Each is matched exactly, and
        // case-sensitively, against either its name or its label.
        var matches = Visible().Where(go =>
            (go.GetComponent<Button>() != null || go.GetComponent<IPointerClickHandler>() != null) &&
            (go.name == text || Label(go) == text)).ToList();
        if (matches.Count < nth) { output.WriteLine("nothing to press: " + text); return; }

        GameObject target = matches[nth - 1];
        Button button = target.GetComponent<Button>();
        if (button != null)
        {
            // A disabled button is reported, and none of its listeners run.
            if (button.interactable) button.onClick.Invoke();
            else output.WriteLine("disabled: " + text);
            return;
        }
        // Other clickables get a pointer event placed at the object's own screen position, so a
        // handler that reads where it was clicked sees the object's spot.
        var pointer = new PointerEventData(EventSystem.current)
            { position = Camera.main.WorldToScreenPoint(target.transform.position) };
        target.GetComponent<IPointerClickHandler>().OnPointerClick(pointer);
    }

    private void SetValue(string name, float value)
    {
        // The first visible object with this exact name that has a slider or a dropdown is the one
        // that gets set.
        GameObject target = Visible().FirstOrDefault(go => go.name == name &&
            (go.GetComponent<Slider>() != null || go.GetComponent<TMP_Dropdown>() != null));
        if (target == null) { output.WriteLine("nothing to set: " + name); return; }
        // A slider wins when the object has both. A dropdown takes the value truncated to a whole
        // index, so 1.9 selects 1.
        Slider slider = target.GetComponent<Slider>();
        if (slider != null) slider.value = value;
        else target.GetComponent<TMP_Dropdown>().value = (int)value;
    }

    private void Show()
    {
        output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (GameObject go in Visible())
        {
            TMP_Text text = go.GetComponent<TMP_Text>();
            // Text inside a button is left to the button's own line. Text is cut at
            // maxVisibleCharacters, so a line still being typed shows only what has appeared: 40
            // characters with 12 visible prints the first 12.
            if (text != null && go.GetComponentInParent<Button>() == null && !string.IsNullOrEmpty(text.text))
                output.WriteLine("  text: " + text.text.Substring(0, Math.Min(text.text.Length, text.maxVisibleCharacters)));

            Button button = go.GetComponent<Button>();
            if (button != null)
                output.WriteLine("  button: " + Label(go) + (button.interactable ? "" : " (disabled)"));
            else if (go.GetComponent<IPointerClickHandler>() != null)
            {
                Image image = go.GetComponent<Image>();
                // A clickable without a Button is listed as a place. Its image is reported as
                // greyed when the red channel is under 0.5.
                output.WriteLine("  place: " + go.name + (image != null && image.color.r < 0.5f ? " (greyed)" : ""));
            }

            if (go.GetComponent<Slider>() is Slider slider)
                output.WriteLine($"  slider {go.name}: {slider.value:0.##}");
            if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
                output.WriteLine($"  dropdown {go.name}: {dropdown.value}");

            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null)
                output.WriteLine($"  sprite: {go.name} ({sprite.sprite.name}) at ({go.transform.position.x:0.##}, {go.transform.position.y:0.##})");

            foreach (AudioSource source in go.GetComponents<AudioSource>())
            {
                if (source.clip != null)
                    output.WriteLine($"  audio: {source.clip.name} {(source.isPlaying ? "playing" : "stopped")}, volume {source.volume:0.##}");
                if (source.lastOneShot != null)
                    output.WriteLine($"  effect: {source.lastOneShot.name}, volume {source.volume:0.##}");
            }
        }

        // Stats are printed only while a PlayerStats instance is set.
        PlayerStats s = PlayerStats.Instance;
        if (s != null)
            output.WriteLine($"  stats: money {s.money:0.##}, debt {s.totalDebt:0.##}, food {s.food:0.#}, energy {s.energy:0.#}, " +
                             $"joy {s.joy:0.#}, health {s.health:0.#}, day {s.currentDay} {s.currentHour:0.##}h, " +
                             $"week {s.weekNumber}, quota {s.weeklyQuota:0.##}, bandits in {s.daysUntilBandits}d" +
                             (s.banditsPending ? " (due)" : "") + $", perk points {s.perkPoints}");
    }
}
