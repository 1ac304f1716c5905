/*
 * Drives the game from the console. Main registers the scenes, loads the main menu and runs two
 * frames. It then reads one command per line until quit, end of input or Engine.QuitRequested.
 * Execute finds its target among Engine.AllObjects by name and acts on it as a player would,
 * through a button click, a slider value, a key, CF2Input axes and buttons, or pointer events on a
 * joystick. It then advances one frame, or two when the active scene changed. Screen prints what
 * is visible, and each command runs inside Guarded, so a thrown exception is printed and the loop
 * goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using ControlFreak2;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part: loads the main menu, then turns typed commands into taps, slider moves, keys,
/// joystick and touch-button input, and runs the frames.
/// </summary>
public static class Program
{
    /// <summary>
    /// The tags Screen lists around the player. Objects with other tags, including Player itself,
    /// are left out.
    /// </summary>
    static readonly string[] NearbyTags = { "Pedestrian", "Police", "RivalGang", "WaveRivalGang", "Vehicle", "ParkedCar", "PoliceCar", "UsedCar" };
    /// <summary>
    /// Compass sectors in 45-degree steps, clockwise from +z as north; Screen computes the index.
    /// </summary>
    static readonly string[] Directions = { "N", "NE", "E", "SE", "S", "SW", "W", "NW" };

    public static void Main()
    {
        MenuBuilder.Register();
        SceneManager.LoadScene("MainMenuScene");
        // Two frames, as Execute runs after a scene change, so the menu's Start methods have run
        // before the first command arrives.
        Guarded(Engine.Step);
        Guarded(Engine.Step);
        Console.WriteLine("Main menu. Type help for the commands.");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // When input is piped, the command is echoed, so the output reads as a transcript.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            // Empty entries are dropped, so repeated spaces do not shift the arguments. A blank
            // line yields no arguments and prints the help.
            Guarded(() => Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
        }
    }

    /// <summary>Prints an exception that a script throws, as Unity's console would, and goes on.</summary>
    static void Guarded(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            // Only the first line of the stack trace is kept, to show where the exception was
            // thrown.
            Console.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
        }
    }

    /// <summary>Runs one command; the ones that act run a frame (two when a scene loads, so its Start runs).</summary>
    public static void Execute(string[] args)
    {
        // Missing arguments become empty strings, so an empty command falls through to the help
        // text.
        string command = args.Length > 0 ? args[0] : "";
        string name = args.Length > 1 ? args[1] : "";
        switch (command)
        {
            case "click":
                GameObject button = Find<Button>(name, "button");
                if (button == null)
                {
                    return;
                }
                // Selecting first means that a listener reading EventSystem.current's selected
                // object sees this button. One listener serves several buttons, as with the nine
                // weapon selectors.
                EventSystem.current.SetSelectedGameObject(button);
                button.GetComponent<Button>().onClick.Invoke();
                break;
            case "slide":
                GameObject slider = Find<Slider>(name, "slider");
                if (slider == null)
                {
                    return;
                }
                // Setting value fires onValueChanged only when the value actually changes, so
                // sliding to the current value runs no callback. A missing VALUE throws, and
                // Guarded prints it.
                slider.GetComponent<Slider>().value = float.Parse(args[2], CultureInfo.InvariantCulture);
                break;
            case "key":
                // Case-insensitive, so "key escape" finds KeyCode.Escape. An unknown name throws
                // and is printed by Guarded.
                Engine.PressKey(Enum.Parse<KeyCode>(name, true));
                break;
            case "stick":
                float x = float.Parse(args[2], CultureInfo.InvariantCulture);
                float y = float.Parse(args[3], CultureInfo.InvariantCulture);
                GameObject stick = Find<IPointerDownHandler>(name, "joystick");
                // A release (0 0) goes through even when the stick is missing or inactive, so the
                // axes can always be zeroed. Only a push needs the stick.
                if (stick == null && (x != 0 || y != 0))
                {
                    return;
                }
                // Aim drives the Aim axes; any other stick name drives the Horizontal and Vertical
                // move axes.
                CF2Input.SetAxis(name == "Aim" ? "AimHorizontal" : "Horizontal", x);
                CF2Input.SetAxis(name == "Aim" ? "AimVertical" : "Vertical", y);
                var data = new PointerEventData(EventSystem.current);
                // Every component on the stick object gets the event: pointer-up on 0 0,
                // pointer-down otherwise. Without a stick the loop has nothing to visit.
                foreach (Component c in stick != null ? stick.GetComponents<Component>() : new Component[0])
                {
                    if (x == 0 && y == 0)
                    {
                        (c as IPointerUpHandler)?.OnPointerUp(data);
                    }
                    else
                    {
                        (c as IPointerDownHandler)?.OnPointerDown(data);
                    }
                }
                break;
            case "hold":
            case "release":
                CF2Input.SetButton(name, command == "hold");
                break;
            case "wait":
                // wait advances time through Engine.Run and returns, so no extra frame is stepped.
                Engine.Run(float.Parse(name, CultureInfo.InvariantCulture));
                return;
            case "screen":
                Screen();
                return;
            default:
                Console.WriteLine("Commands: click NAME | slide NAME VALUE | key NAME | stick Move|Aim X Y | hold NAME | release NAME");
                Console.WriteLine("          wait SECONDS | screen | help | quit.  A button inside another: click PARENT/NAME (e.g. click 3/Buy)");
                return;
        }
        // The scene name is taken before the frame, so a load that happens during that frame is
        // noticed and gets its second frame.
        string scene = SceneManager.GetActiveScene().name;
        Engine.Step();
        if (SceneManager.GetActiveScene().name != scene)
        {
            Engine.Step();
        }
    }

    /// <summary>The active object named NAME (or PARENT/NAME) that has a T; says so when it is inactive or unknown.</summary>
    static GameObject Find<T>(string path, string kind)
    {
        // For "3/Buy", parts is ["3", "Buy"]: the object must be named Buy and its parent must be
        // named 3. A plain name matches any parent.
        string[] parts = path.Split('/');
        string name = parts[parts.Length - 1];
        var matches = Engine.AllObjects.Where(go => go.name == name && go.GetComponent<T>() != null
            && (parts.Length == 1 || (go.transform.parent != null && go.transform.parent.name == parts[0]))).ToList();
        // Matches that are inactive are not returned. They only change the message to "is not
        // active" instead of "no ... named".
        GameObject found = matches.FirstOrDefault(go => go.activeInHierarchy);
        if (found == null)
        {
            Console.WriteLine(matches.Count > 0 ? path + " is not active" : "no " + kind + " named " + path);
        }
        return found;
    }

    static void Screen()
    {
        var objects = Engine.AllObjects.Where(go => go.activeInHierarchy).ToList();
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
        foreach (GameObject go in objects)
        {
            // The first text found wins, checked in the order UI Text, TextMeshProUGUI,
            // TextMeshPro. Newlines are flattened so each object takes one line.
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<TextMeshPro>()?.text;
            if (text != null)
            {
                Console.WriteLine("  " + go.name + ": " + text.Replace("\n", " "));
            }
        }
        // Buttons are printed through Path, in the form that click accepts.
        string buttons = string.Join(" ", objects.Where(go => go.GetComponent<Button>() != null).Select(Path));
        string sliders = string.Join(" ", objects.Where(go => go.GetComponent<Slider>() != null)
            .Select(go => go.name + "=" + go.GetComponent<Slider>().value.ToString("0.##", CultureInfo.InvariantCulture)));
        Console.WriteLine(buttons.Length > 0 ? "  buttons: " + buttons : "  no buttons");
        if (sliders.Length > 0)
        {
            Console.WriteLine("  sliders: " + sliders);
        }
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player == null)
        {
            return;
        }
        Vector3 p = player.transform.position;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  player at ({0:0.0}, {1:0.0}, {2:0.0})", p.x, p.y, p.z));
        // Nearest first by horizontal distance. Only objects within 40 units are printed.
        foreach (GameObject go in objects.Where(o => NearbyTags.Contains(o.tag)).OrderBy(o => Flat(o.transform.position - p)))
        {
            Vector3 d = go.transform.position - p;
            if (Flat(d) <= 40)
            {
                // Atan2(dx, dz) is the angle clockwise from +z. Dividing by π/4 and adding 8 keeps
                // it positive before mod 8. For d = (1, 0, 1): π/4 gives 1 + 8 = 9, and 9 mod 8 =
                // 1, which is NE. For d = (-1, 0, 0): -π/2 gives -2 + 8 = 6, which is W.
                int sector = (int)Math.Round(Math.Atan2(d.x, d.z) / (Math.PI / 4) + 8) % 8;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "    {0} {1} {2:0.0} m {3}", go.tag, go.name, Flat(d), Directions[sector]));
            }
        }
    }

    /// <summary>
    /// Distance in the x-z plane; height differences are ignored.
    /// </summary>
    static double Flat(Vector3 d)
    {
        return Math.Sqrt(d.x * d.x + d.z * d.z);
    }

    static string Path(GameObject go)
    {
        // Uniqueness is counted over every object in Engine.AllObjects that has a Button. A
        // repeated name such as Buy is printed as PARENT/NAME, for example 3/Buy.
        bool unique = Engine.AllObjects.Count(o => o.name == go.name && o.GetComponent<Button>() != null) == 1;
        return unique || go.transform.parent == null ? go.name : go.transform.parent.name + "/" + go.name;
    }
}
