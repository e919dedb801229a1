// The start, in Unity's place: builds the scenes, loads "SampleScene", runs commands and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using EZCameraShake;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds no state of its own: scene builders, clicks and screens all work on Host and the
/// components it tracks, so Start must run before Command has any scene to load.
/// </summary>
public static class Game
{
    /// <summary>
    /// Seconds in every simulated frame; a wait of 1 second runs 1 / 0.02 = 50 frames and wait 2.5
    /// runs 125.
    /// </summary>
    const float Step = 0.02f;
    /// <summary>
    /// Only these names can appear on the shows line, listed in the order their objects sit in
    /// Host.objects, each name once.
    /// </summary>
    static readonly string[] panels = { "LosePanel", "AskConnectPanel", "ConnectPanel", "MainButton", "Explosion(Clone)", "EndPanel", "TutorialText" };

    /// <summary>
    /// Each click word runs one button action on the first active component of its type, looked up
    /// at click time; a word not in the map throws, and so does a click whose component is not
    /// active, since Find then gives null.
    /// </summary>
    static readonly Dictionary<string, Action> clicks = new()
    {
        ["Play"] = () => { Find<Generator>().setRunning(true); Find<MusicManagement>().PlayRandomClip(); },
        ["Square"] = () => Find<PlayerController>().SquareShape(),
        ["Circle"] = () => Find<PlayerController>().CircleShape(),
        ["Triangle"] = () => Find<PlayerController>().TriangleShape(),
        ["Connect"] = () => Find<Manager>().connectUser(),
        ["Disconnect"] = () => Find<Manager>().disconnectUser(),
        ["Register"] = () => Find<Manager>().Register(),
        ["Retry"] = () => Find<Manager>().relaunchGame(),
        ["Exit"] = () => Find<Manager>().ExitGame(),
        ["Tutorial"] = () => Find<Manager>().LoadTutorial(),
        ["Skip"] = () => Find<TutorialManager>().SkipTutorial(),
        ["Replay"] = () => Find<TutorialManager>().ReplayTutorial(),
        ["Submit"] = () => Find<DropdownSample>().OnButtonClick(),
    };

    /// <summary>
    /// Prints the opening screen, then one screen per input line until input ends or
    /// Application.Quit has set Host.quit.
    /// </summary>
    public static void Main()
    {
        Console.Write(Start());
        for (string line; !Host.quit && (line = Console.ReadLine()) != null;) Console.Write(Command(line));
    }

    /// <summary>
    /// Registers the four scene builders and queues SampleScene; LoadScene only sets Host.pending,
    /// so the load happens at the end of the frame run by wait 0. Calling Start again rebuilds the
    /// scene from scratch, which the tests use to restart the game.
    /// </summary>
    public static string Start()
    {
        (Host.scenes["SampleScene"], Host.scenes["Tutorial"]) = (BuildGame, BuildTutorial);
        (Host.scenes["Dropdown"], Host.scenes["Examples"]) = (BuildDropdown, BuildExamples);
        SceneManager.LoadScene("SampleScene");
        return Command("wait 0");
    }

    public static string Command(string line)
    {
        // At most three words, so the value given to type may contain spaces; an unknown first
        // word changes nothing but still runs a frame and prints.
        var words = line.Split(' ', 3);
        var frames = 1;
        switch (words[0])
        {
            case "click": clicks[words[1]](); break;
            // The first object of that name in Host.objects, active or not; no such object throws.
            case "type": Type(Host.objects.First(g => g.name == words[1]), words[2]); break;
            // Host clears the key after the first frame, so it is down for exactly one frame.
            case "key": Host.key = Enum.Parse<KeyCode>(words[1]); break;
            // Rounds to whole frames with a floor of one: wait 0 and wait 0.01 both give one
            // frame, since 0.01 / 0.02 = 0.5 rounds to even, giving 0.
            case "wait": frames = Math.Max(1, (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Step)); break;
            case "scene": SceneManager.LoadScene(words[1]); break;
        }
        // A frame that ends in a scene load returns true and is followed at once by another, so
        // the new scene gets its first Start and Update without using up a counted frame.
        for (int i = 0; i < frames; i++)
            while (Host.Frame(Step)) { }
        return Screen();
    }

    /// <summary>
    /// Tries Text first; TMP_InputField and TextMeshProUGUI derive from Text here, so they take
    /// that branch, and an object with none of the three throws at the dropdown.
    /// </summary>
    static void Type(GameObject field, string value)
    {
        if (field.GetComponent<Text>() is Text text) text.text = value;
        else if (field.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else field.GetComponent<TMP_Dropdown>().value = int.Parse(value);
    }

    /// <summary>
    /// Prints the active scene, then for each active object in Host order its text, first
    /// material's floats, sound plays and camera offset, then the shows, played, volume and player
    /// lines.
    /// </summary>
    static string Screen()
    {
        var screen = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        var shown = Host.objects.Where(g => g.activeInHierarchy).ToList();
        foreach (var g in shown)
        {
            // Newlines become " | " so each object's text stays on one line.
            if (g.GetComponent<Text>() is Text text) screen.AppendLine(g.name + ": " + text.text.Replace("\n", " | "));
            if (g.GetComponent<MeshRenderer>() is MeshRenderer renderer)
                screen.AppendLine(g.name + ": " + string.Join(" ", renderer.materials[0].floats));
            // plays counts every Play since the object was built, so a second clip on the same
            // source prints x2.
            if (g.GetComponent<AudioSource>() is { plays: > 0 } sound) screen.AppendLine($"sound {g.name}: {sound.clip.name} x{sound.plays}");
            // Printed only while the shaker's object is off its origin in x or y.
            if (g.GetComponent<CameraShaker>() != null && g.transform.position is var offset && (offset.x != 0 || offset.y != 0))
                screen.AppendLine($"camera offset {offset.x:0.00} {offset.y:0.00}");
        }
        screen.AppendLine("shows: " + string.Join(" ", shown.Select(g => g.name).Intersect(panels)));
        // Scans all objects, inactive ones too, and groups by object name and state, so ten cloned
        // phases in the same state print as one line with x10.
        foreach (var played in Host.objects.Select(g => g.GetComponent<Animator>()).Where(a => a?.state != null).GroupBy(a => a.gameObject.name + " " + a.state))
            screen.AppendLine($"played {played.Key} x{played.Count()}");
        // A volume never set on the mixer reads 0.0 dB.
        if (Find<MusicManagement>() is MusicManagement music) screen.AppendLine($"volume {music.audioMixer.floats.GetValueOrDefault("volume"):0.0} dB");
        if (Find<PlayerController>() is PlayerController player)
        {
            var y = player.transform.position.y;
            // The first active PhaseObject above the player in list order, not the nearest; if
            // none lies above, First throws.
            var next = shown.Select(g => g.GetComponent<PhaseObject>()).First(p => p?.transform.position.y > y);
            var color = next.shapeColor[next.shapeIndex].GetComponent<Light2D>().color;
            // Prints "gone" when no shape child of the player is active; the distance is phase y
            // minus player y, 3.00 for a phase at 0 and the player at -3.
            screen.AppendLine($"player {player.shape.FirstOrDefault(s => s.activeSelf)?.name ?? "gone"}, next {next.shapeObject[next.shapeIndex].name}"
                + $" colour {color.r:0.0} {color.g:0.0} {color.b:0.0} at {next.transform.position.y - y:0.00}");
        }
        return screen.ToString();
    }

    /// <summary>
    /// Null when no active object carries T.
    /// </summary>
    public static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Sets the parent before SetActive; an object under an inactive parent is inactive in
    /// hierarchy even when active itself.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        g.SetActive(active);
        return g;
    }

    static AudioClip Clip(string name, float length) => new() { name = name, length = length };

    /// <summary>
    /// Builds SampleScene in code; creation order sets the order of Start and Update calls and of
    /// the screen's lines.
    /// </summary>
    static void BuildGame()
    {
        Make("Main Camera").AddComponent<CameraShaker>();
        var manager = Make("Canvas").AddComponent<Manager>();
        manager.losePanel = Make("LosePanel", null, false);
        manager.askConnectPanel = Make("AskConnectPanel", null, false);
        // Active itself but under the inactive AskConnectPanel, so it stays hidden until that
        // panel shows.
        manager.connectPanel = Make("ConnectPanel", manager.askConnectPanel);
        manager.connectPanel.AddComponent<Animator>();
        manager.usernameInput = Make("Username", manager.connectPanel).AddComponent<TMP_InputField>();
        manager.passwordInput = Make("Password", manager.connectPanel).AddComponent<TMP_InputField>();
        manager.errorLabel = Make("Error", manager.connectPanel).AddComponent<TextMeshProUGUI>();
        manager.mainBtn = Make("MainButton", null, false);
        manager.connectDisconnectText = Make("ConnectDisconnect").AddComponent<TextMeshProUGUI>();
        manager.leaderboardText = Make("Leaderboard").AddComponent<TextMeshProUGUI>();

        var music = Make("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<Animator>();
        var songs = music.AddComponent<MusicManagement>();
        songs.clips = new[] { Clip("Song1", 4), Clip("Song2", 5), Clip("Song3", 6) };
        songs.audioMixer = new AudioMixer();
        songs.volumeSlider = Make("Volume").AddComponent<Slider>();
        songs.volumeSlider.value = 1;
        // Wired after the slider is set to 1, so building the scene does not call ChangeVolume.
        songs.volumeSlider.onValueChanged = songs.ChangeVolume;

        var generator = Make("Generator").AddComponent<Generator>();
        generator.speedState = new[] { 2f, 2.5f, 3f, 3.5f, 4f, 4.5f, 5f };
        generator.running = false;
        generator.timerText = Make("Timer").AddComponent<TextMeshProUGUI>();
        generator.levelText = Make("Level").AddComponent<TextMeshProUGUI>();
        // The inactive parent keeps the phase and explosion templates out of updates and
        // collisions; copies from Instantiate keep activeSelf but have no parent, so they come out
        // active.
        var templates = Make("Templates", null, false);
        var phase = generator.phaseObject = Make("Phase", templates);
        phase.AddComponent<Animator>();
        var phaseObject = phase.AddComponent<PhaseObject>();
        Make("Unknown", phase);
        // One array serves as both shapeObject and shapeColor, so the shape shown and the light
        // coloured are the same child; all three start inactive.
        phaseObject.shapeObject = phaseObject.shapeColor = new[] { "Square", "Circle", "Triangle" }
            .Select(n => Make(n, phase, false).AddComponent<Light2D>().gameObject).ToArray();
        phaseObject.colorSets = new[] { new Color(1, 0.2f, 0.2f), new Color(0.2f, 1, 0.2f), new Color(0.2f, 0.4f, 1) };
        phaseObject.wall = Make("Wall", phase);
        phaseObject.wall.tag = "Phase";
        // Against the player's default 1 × 1 box, the two touch while their centres are closer
        // than (4 + 1) / 2 = 2.5 across and (0.2 + 1) / 2 = 0.6 up and down.
        phaseObject.wall.AddComponent<Collider2D>().size = new Vector3(4, 0.2f, 0);

        var player = Make("Player").AddComponent<PlayerController>();
        player.transform.position = new Vector3(0, -3, 0);
        // Only Square starts active.
        player.shape = new[] { "Square", "Circle", "Triangle" }.Select(n => Make(n, player.gameObject, n == "Square")).ToArray();
        player.gameObject.AddComponent<AudioSource>().clip = Clip("Crash", 1);
        player.gameObject.AddComponent<Collider2D>();
        player.explosionParticle = Make("Explosion", templates);
    }

    static void BuildTutorial()
    {
        var tutorial = Make("TutorialManager").AddComponent<TutorialManager>();
        tutorial.video = Make("Video").AddComponent<UnityEngine.Video.VideoPlayer>();
        tutorial.video.length = 5;
        tutorial.endPanel = Make("EndPanel");
        tutorial.endPanel.AddComponent<Animator>();
        tutorial.tutorialText = Make("TutorialText");
    }

    static void BuildDropdown()
    {
        var sample = Make("DropdownSample").AddComponent<DropdownSample>();
        var placeholder = Make("Placeholder").AddComponent<TMP_Dropdown>();
        // Starts at -1, while the plain dropdown starts at 0.
        placeholder.value = -1;
        // The three fields are non-public, so they are set by reflection; if a field name does not
        // match, GetField returns null and SetValue throws.
        foreach (var (field, value) in new (string, object)[] { ("text", Make("Text").AddComponent<TextMeshProUGUI>()),
            ("dropdownWithoutPlaceholder", Make("Plain").AddComponent<TMP_Dropdown>()), ("dropdownWithPlaceholder", placeholder) })
            typeof(DropdownSample).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sample, value);
    }

    static void BuildExamples()
    {
        var review = Make("ExampleReview").AddComponent<U10PS_ExampleReview>();
        review.exampleName = Make("ExampleName").AddComponent<Text>();
        review.examples = new[] { Example<U10PS_DissolveOverTime>("Dissolve"), Example<U10PS_SnowOverTime>("Snow") };
    }

    /// <summary>
    /// Each example starts inactive, with one empty material, and its effect T is added after the
    /// renderer.
    /// </summary>
    static Example Example<T>(string name) where T : MonoBehaviour, new()
    {
        var g = Make(name, null, false);
        g.AddComponent<MeshRenderer>().materials = new[] { new Material() };
        g.AddComponent<T>();
        return new Example { name = name, objects = new[] { g } };
    }
}
