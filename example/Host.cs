// The host's part, which Unity's scenes and input play in the game: it builds the objects that
// scenes 1, 2 and 4 hold, passes a player's commands on, and prints what the scene shows.
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One simulated frame in unscaled seconds; deltaTime is this times Time.timeScale, so at 0.1 a
/// frame advances the game by 1/600 s.
/// </summary>
public static class Host
{
    const float FrameSeconds = 1 / 60f;

    public static void Start()
    {
        // Set before the first frame: LoadScene only records the scene, and the Frame in Show
        // builds it through this hook.
        Engine.BuildScene = Build;
        SceneManager.LoadScene(1);
        Show();
    }

    /// <summary>Runs one command, then one frame, and prints the scene.</summary>
    public static void Run(string line)
    {
        // At most three words, the third keeping the rest of the line; an empty line gives a null
        // verb and the unknown-command branch.
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var verb = words.FirstOrDefault();
        if (verb == "click" && words.Length > 1)
        {
            var names = words[1].Split('.');
            // Checks only the first MonoBehaviour of each object, inactive ones included.
            var component = Engine.Objects.Select(o => o.GetComponent<MonoBehaviour>())
                .FirstOrDefault(b => b != null && b.GetType().Name == names[0]);
            // Refused commands return before Show, so no frame runs.
            if (component == null || names.Length != 2 || component.GetType().GetMethod(names[1]) == null)
            {
                Console.WriteLine("no such component or method in this scene: " + words[1]);
                return;
            }
            // No third word sends null, a whole number an int, anything else the string, e.g.
            // "LevelSelected 3" sends 3.
            object argument = words.Length < 3 ? null : int.TryParse(words[2], out var number) ? number : words[2];
            component.gameObject.SendMessage(names[1], argument);
        }
        else if ((verb == "enter" || verb == "exit") && words.Length == 2)
        {
            var player = Engine.Objects.FirstOrDefault(o => o.tag == "Player" && o.activeInHierarchy);
            var target = Engine.Objects.FirstOrDefault(o => o.name == words[1] && o.activeInHierarchy);
            if (player == null || target == null)
            {
                Console.WriteLine("no active vehicle, or no active object " + words[1]);
                return;
            }
            // Stands in for physics contact: the target's trigger handlers get the active
            // Player-tagged object's Collider.
            target.SendMessage(verb == "enter" ? "OnTriggerEnter" : "OnTriggerExit", player.GetComponent<Collider>());
        }
        else if (verb == "wait" && words.Length == 2
            && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
        {
            // Whole frames, e.g. "wait 1" runs 60 and "wait 0.1" runs 6; Show then adds one more.
            for (var i = 0; i < Math.Round(seconds / FrameSeconds); i++) Engine.Frame(FrameSeconds);
        }
        else
        {
            Console.WriteLine("unknown command: " + line);
            return;
        }
        Show();
    }

    static void Show()
    {
        // Runs a frame first so pending loads and Awake and Start calls show in the print.
        Engine.Frame(FrameSeconds);
        // Active objects in creation order, with quoted Text, "(red)" only for exactly Color.red,
        // and Image fill to two decimals.
        var shown = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.name
            + (o.GetComponent<Text>() is Text t ? " \"" + t.text + "\"" + (t.color == Color.red ? " (red)" : "") : "")
            + (o.GetComponent<Image>() is Image i ? " fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : ""));
        // Invariant culture prints timeScale 0.1 with a point; unset PlayerPrefs keys print 0.
        Console.WriteLine(FormattableString.Invariant(
            $"[scene {Engine.Scene}] {string.Join(", ", shown)} | timeScale {Time.timeScale} | Coins {PlayerPrefs.GetInt("Coins")}, CurrentLevel {PlayerPrefs.GetInt("CurrentLevel")}, SelectedLevel {PlayerPrefs.GetInt("SelectedLevel")}"));
    }

    /// <summary>
    /// Engine.Frame calls this after emptying the object list; other scene indexes stay empty.
    /// </summary>
    static void Build(int scene)
    {
        if (scene == 1)
        {
            new GameObject("MenuManager").AddComponent<MenuManager>().QuitDialoug = Make("QuitDialoug", false);
        }
        else if (scene == 2)
        {
            var levels = new GameObject("LevelManager").AddComponent<LevelManager>();
            levels.Levels = Enumerable.Range(1, 10).Select(n => Make("Lock" + n)).ToArray();
            levels.Loading = Make("Loading", false);
            // ProgressBar is nested in the hidden Loading, so it is active in hierarchy only while
            // Loading is shown.
            Make("ProgressBar", true, Make("ProgressFrame", true, levels.Loading)).AddComponent<Image>();
        }
        else if (scene == 4)
        {
            var gm = new GameObject("GameManager").AddComponent<GameManager>();
            gm.FinalizeButton = Make("FinalizeButton", false);
            gm.WinDialoug = Make("WinDialoug", false);
            gm.GameOverDilog = Make("GameOverDilog", false);
            gm.GamePauseDilog = Make("GamePauseDilog", false);
            gm.MissionObjective = Make("MissionObjective", false);
            gm.Fuelbar = Make("Fuelbar", false);
            gm.FuelFilling = Make("FuelFilling", true, gm.Fuelbar).AddComponent<Image>();
            // Only TractorTrolly starts active, so enter and exit use it until Tractor is shown.
            gm.Vehicles = new[] { Vehicle("Tractor", false), Vehicle("TractorTrolly", true) };
            // Arrows are children of the vehicles, so they hide with them and keep their offset.
            gm.Arrow1 = Make("Arrow1", true, gm.Vehicles[0]);
            gm.Arrow2 = Make("Arrow2", true, gm.Vehicles[1]);
            gm.LevelTargets = Enumerable.Range(1, 10).Select(n =>
            {
                var target = Make("Target" + n, false);
                // Target n stands at (100n, 0, -50n), e.g. Target3 at (300, 0, -150).
                target.transform.position = new Vector3(100 * n, 0, -50 * n);
                target.AddComponent<AttachTrolly>().gm = gm;
                return target;
            }).ToArray();
            gm.TrollyLoading = Enumerable.Range(1, 7).Select(n => Make("TrollyLoading" + n, false)).ToArray();
            gm.BtnRemoveAds = Make("BtnRemoveAds");
            gm.ObjectiveStatment = Make("ObjectiveStatment").AddComponent<Text>();
            gm.timeText = Make("timeText").AddComponent<Text>();
        }
        else
        {
            Console.WriteLine("the build has no scene " + scene);
        }
    }

    static GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var made = new GameObject(name);
        made.SetActive(active);
        if (parent != null) made.transform.SetParent(parent.transform);
        return made;
    }

    static GameObject Vehicle(string name, bool active)
    {
        var vehicle = Make(name, active);
        // The tag and Collider are what the enter and exit commands look for.
        vehicle.tag = "Player";
        vehicle.AddComponent<Collider>();
        return vehicle;
    }
}
