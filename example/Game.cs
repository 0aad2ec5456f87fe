using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host: does Unity's part for the game on the engine stand-in. It builds the scenes as the editor
/// would have wired them, runs the frames, and turns typed commands into the player's clicks and drags.
/// Nothing is drawn: the printed screen is the picture.
/// </summary>
public static class Game
{
    private static Rigidbody shellPrefab;
    private static GameObject powerUpPrefab;
    private static Rigidbody smallTankPrefab;

    public static void Main()
    {
        Start();
        Console.Write(Screen());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            Console.Write(Command(line));
        }
    }

    public static void Start()
    {
        Engine.quit = false;
        // The prefabs are made before any scene is registered or loaded, so they stay out of the
        // scene and are only copied in. Shell and power-up come first because Tank reads both into
        // the small tank.
        shellPrefab = Shell();
        powerUpPrefab = PowerUp();
        // The small tank is built at the origin because only its copies are placed.
        smallTankPrefab = Tank<enemy>("enemySmall", Vector3.zero, 0.4f, 10).GetComponent<Rigidbody>();
        // Build index 0 is the menu and 1 to 20 are Level1 to Level20; Build receives the index.
        SceneManager.Register(new[] { "menu" }.Concat(Enumerable.Range(1, 20).Select(i => "Level" + i)).ToArray(), Build);
        SceneManager.LoadScene("menu");
        Show();
    }

    public static string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A word that does not parse with the invariant culture becomes NaN, which turns numeric
        // off, so "wait 1,5" is an unknown command.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        bool numeric = !numbers.Any(float.IsNaN);
        // The key is the word count glued to the first word: "drag 700 364" gives "3drag". An
        // empty line gives "0", and extra or missing words match no case, so both end as unknown
        // commands.
        switch (words.Length + words.FirstOrDefault())
        {
            case "2click":
                Button button = GameObject.Find(words[1])?.GetComponent<Button>();
                // A missing or non-interactable button takes the click silently, and the screen is
                // still returned.
                if (button != null && button.interactable)
                {
                    button.onClick.Invoke();
                    // A click may load a scene, and a loaded scene takes two frames to show.
                    Show();
                }
                break;
            case "3drag" when numeric:
                Drag(numbers[0], numbers[1]);
                break;
            case "2wait" when numeric:
                Engine.Run(numbers[0]);
                break;
            default:
                return "unknown command: " + line + "\n";
        }
        return Screen();
    }

    /// <summary>
    /// The scene, each visible text, the tanks' health and where tanks and power-ups stand in screen pixels.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder("[" + SceneManager.GetActiveScene().name + "]\n");
        // Texts faded to zero alpha are left out. A text under a button is printed with the
        // button's name.
        foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.alpha > 0))
        {
            Button button = text.transform.parent?.GetComponent<Button>();
            string name = (button == null ? (Component)text : button).gameObject.name;
            screen.AppendLine(name + ": " + text.text + (button != null && !button.interactable ? " (not interactable)" : ""));
        }
        Camera cam = GameObject.Find("Main Camera")?.GetComponent<Camera>();
        // The menu has no camera, so it shows texts only.
        if (cam == null)
        {
            return screen.ToString();
        }
        foreach (player p in Object.FindObjectsOfType<player>())
        {
            screen.AppendLine(Tank(cam, p, p.m_HealsSlider));
        }
        foreach (enemy e in Object.FindObjectsOfType<enemy>())
        {
            screen.AppendLine(Tank(cam, e, e.m_HealsSlider));
        }
        foreach (GameObject powerUp in GameObject.FindGameObjectsWithTag("healsUp"))
        {
            screen.AppendLine("power-up at " + Pixel(cam, powerUp.transform.position));
        }
        return screen.ToString();
    }

    /// <summary>
    /// Two frames: the one whose end loads a scene, and the one that starts it.
    /// </summary>
    private static void Show()
    {
        Engine.Frame();
        Engine.Frame();
    }

    private static string Pixel(Camera cam, Vector3 position)
    {
        Vector3 p = cam.WorldToScreenPoint(position);
        return "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")";
    }

    private static string Tank(Camera cam, mainBihaviar tank, Slider health)
    {
        // Health is rounded; "frozen" marks a tank that cannot act yet, as during a level's intro.
        return tank.gameObject.name + ": health " + Mathf.RoundToInt(health.value) + " at " + Pixel(cam, tank.transform.position) + (tank.getCanAct() ? "" : ", frozen");
    }

    /// <summary>
    /// Presses on the tank, drags the pointer to the pixel and releases, as Unity sends it.
    /// </summary>
    private static void Drag(float x, float y)
    {
        GameObject tank = GameObject.FindGameObjectWithTag("Player");
        // With no player tank, as in the menu, a drag does nothing.
        if (tank == null)
        {
            return;
        }
        // Each message goes out with the pointer where it should be at that moment: on the tank's
        // own screen point for the press, and at the target for the drag and the release.
        Input.mousePosition = tank.GetComponent<player>().cam.WorldToScreenPoint(tank.transform.position);
        tank.SendMessage("OnMouseDown");
        Input.mousePosition = new Vector3(x, y, 0);
        tank.SendMessage("OnMouseDrag");
        tank.SendMessage("OnMouseUp");
    }

    private static void BuildMenu()
    {
        menu m = new GameObject("menu").AddComponent<menu>();
        Label("BestResultText", "");
        Label("BestResultCout", "");
        MenuButton("ButtonReplay", m.onReplay);
        MenuButton("ButtonPlay", m.onPlayNewGame);
        MenuButton("ButtonExit", m.onExit);
    }

    /// <summary>
    /// The menu for build index 0, else a level: more tanks as the rounds go on, and a boss from round 5.
    /// </summary>
    private static void Build(int index)
    {
        if (index == 0)
        {
            BuildMenu();
            return;
        }
        new GameObject("gameManager").AddComponent<gameManager>();
        Text score = Label("ScoreCount", "");
        Label("rateRound", "");
        Text rate = Label("rateText", "1");
        var view = new GameObject("Main Camera");
        // Twenty units up and turned 90 degrees about x, the camera looks straight down, so world
        // x becomes screen x and world z becomes screen y.
        view.transform.position = new Vector3(0, 20, 0);
        view.transform.rotation = Quaternion.Euler(90, 0, 0);
        Camera cam = view.AddComponent<Camera>();
        Ortho2dCamera fit = view.AddComponent<Ortho2dCamera>();
        // The field is not public, so it is set through reflection.
        typeof(Ortho2dCamera).GetField("autoSetUniform", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fit, true);
        // Each border is a sphere of radius 1000, so its near surface lies at x = 7 or -7 and z =
        // 12.5 or -12.5 (1007 - 1000 and 1012.5 - 1000).
        foreach (Vector3 side in new[] { new Vector3(1007, 0, 0), new Vector3(-1007, 0, 0), new Vector3(0, 0, 1012.5f), new Vector3(0, 0, -1012.5f) })
        {
            var border = new GameObject("border") { tag = "border" };
            border.transform.position = side;
            border.AddComponent<Collider>().radius = 1000;
        }
        BuildPlayer(cam, score, rate);
        // One enemy in levels 1 to 5, two in 6 to 10, and so on up to four in 16 to 20.
        int count = 1 + (index - 1) / 5;
        for (int i = 0; i < count; i++)
        {
            // Enemies are spread evenly across x from -4.5 to 4.5: with two, they stand at -2.25
            // and 2.25.
            Tank<enemy>("enemy" + (i + 1), new Vector3(-4.5f + 9 * (i + 0.5f) / count, 0, 5), 0.5f, 20);
        }
        if (index >= 5)
        {
            // From level 5 a boss joins, holding the small-tank prefab.
            Tank<bossEnemy>("boss", new Vector3(3, 0, 9), 0.8f, 30).enemySmall = smallTankPrefab;
        }
    }

    private static void BuildPlayer(Camera cam, Text score, Text rate)
    {
        var tank = new GameObject("player") { tag = "Player" };
        tank.AddComponent<Rigidbody>().drag = 1;
        tank.AddComponent<Collider>();
        player p = tank.AddComponent<player>();
        p.collisionEnemy = tank.AddComponent<AudioSource>();
        p.destroySound = tank.AddComponent<AudioSource>();
        p.powerUpSound = tank.AddComponent<AudioSource>();
        p.cam = cam;
        p.ScoreCounter = score;
        p.UiRate = rate;
        p.m_MinLaunchForce = 5;
        p.m_MaxLaunchForce = 30;
        p.m_ChargeSpeed = 5;
        // The aim bar spans the same 5 to 30 as the launch force and starts at the minimum.
        p.m_AimSlider = Bar(tank, "AimSlider", 5, 30, 5);
        p.m_HealsSlider = Bar(tank, "HealsSlider", 0, 100, 100);
        p.destroy = Child(tank, "Explosion", Vector3.zero).AddComponent<ParticleSystem>();
        tank.transform.position = new Vector3(0, 0, -8);
    }

    /// <summary>
    /// An enemy tank with its turret and flamethrower.
    /// </summary>
    private static T Tank<T>(string name, Vector3 position, float radius, int heals) where T : enemy, new()
    {
        var tank = new GameObject(name) { tag = "enemy" };
        tank.AddComponent<Rigidbody>().drag = 2;
        tank.AddComponent<Collider>().radius = radius;
        T e = tank.AddComponent<T>();
        e.destroySound = tank.AddComponent<AudioSource>();
        // An enemy's bar runs from 0 to 1 and starts full; its hit points are kept in heals.
        e.m_HealsSlider = Bar(tank, "HealsSlider", 0, 1, 1);
        e.powerUp = powerUpPrefab;
        e.destroy = Child(tank, "Explosion", Vector3.zero).AddComponent<ParticleSystem>();
        e.heals = heals;
        e.rotationSpeed = 3;
        e.mouveSpead = 6;
        GameObject turret = Child(tank, "turret", Vector3.zero);
        enemyShoot gun = turret.AddComponent<enemyShoot>();
        gun.shootSound = turret.AddComponent<AudioSource>();
        gun.arrov = shellPrefab;
        gun.Reload = 2;
        gun.Power = 8;
        GameObject thrower = Child(tank, "flamethrower", Vector3.zero);
        enemyFire flamethrower = thrower.AddComponent<enemyFire>();
        flamethrower.fireSound = thrower.AddComponent<AudioSource>();
        // The flame sits 2 units ahead of the flamethrower, and its trigger sphere of 0.4 is what
        // the flame reaches.
        GameObject flame = Child(thrower, "flame", new Vector3(0, 0, 2));
        flame.AddComponent<fire>();
        flamethrower.fire = flame.AddComponent<ParticleSystem>();
        Collider reach = flame.AddComponent<Collider>();
        reach.radius = 0.4f;
        reach.isTrigger = true;
        tank.transform.position = position;
        // Turned 180 degrees about y, enemies face -z, toward the player at z = -8.
        tank.transform.rotation = Quaternion.Euler(0, 180, 0);
        return e;
    }

    private static Rigidbody Shell()
    {
        var shellObject = new GameObject("shell") { tag = "shell" };
        Rigidbody body = shellObject.AddComponent<Rigidbody>();
        Collider collider = shellObject.AddComponent<Collider>();
        collider.radius = 0.2f;
        collider.isTrigger = true;
        shell s = shellObject.AddComponent<shell>();
        s.explosion = Child(shellObject, "ShellExplosion", Vector3.zero).AddComponent<ParticleSystem>();
        s.explosionSound = Child(shellObject, "ShellSound", Vector3.zero).AddComponent<AudioSource>();
        // The Rigidbody is returned because the turret's arrov field holds a Rigidbody.
        return body;
    }

    private static GameObject PowerUp()
    {
        var powerUp = new GameObject("powerUp") { tag = "healsUp" };
        powerUp.AddComponent<Collider>().isTrigger = true;
        powerUp.AddComponent<PowerUpRotation>();
        return powerUp;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        // SetParent keeps the world pose, so the local pose is set after it to place the child
        // relative to its parent.
        child.transform.localPosition = localPosition;
        child.transform.localRotation = Quaternion.identity;
        return child;
    }

    private static Slider Bar(GameObject owner, string name, float min, float max, float value)
    {
        Slider slider = Child(owner, name, Vector3.zero).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        return slider;
    }

    private static Text Label(string name, string text)
    {
        Text label = new GameObject(name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static void MenuButton(string name, UnityAction onClick)
    {
        Button button = new GameObject(name).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        // The label is a child so that Screen prints it under the button's name.
        Child(button.gameObject, "Text", Vector3.zero).AddComponent<Text>();
    }
}
