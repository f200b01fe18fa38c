// The start: does the engine's part. Builds the scene that gameManager expects, runs its frames and takes typed
// commands as the scene's buttons and the player's scripts would call them, printing the game's state after each.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// manager is replaced by build on every scene load, so after SceneManager.LoadScene it names the
/// newly built gameManager that state and run read.
/// </summary>
public static class game
{
    /// <summary>
    /// One simulated frame: frames(1) runs 50 of them and a tap lasts exactly one.
    /// </summary>
    public const double frameSeconds = 0.02;
    public static gameManager manager;

    /// <summary>
    /// Every object gets a RectTransform so anchoredPosition can be read; a null parent makes a
    /// root object, and an inactive object is still joined to its parent.
    /// </summary>
    static GameObject make(string name, Transform parent, bool active = true)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static TextMeshProUGUI label(string name, Transform parent) => make(name, parent).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// A root object with a label child, used as a prefab: the tests read a spawned copy's label as
    /// its first child.
    /// </summary>
    static Transform popup(string name)
    {
        Transform fx = make(name, null).transform;
        label("text", fx);
        return fx;
    }

    /// <summary>
    /// Runs as Engine.sceneBuilder on every scene load. AddComponent sends Awake at once, so the
    /// static instances of advert, bgmusic and iOSHapticController exist as soon as their
    /// components are added, which the coinReward assignment below relies on. The order in which
    /// children are made matters too, since the tests reach objects by index.
    /// </summary>
    public static void build()
    {
        GameObject managerObject = new GameObject("gameManager");
        gameManager gm = manager = managerObject.AddComponent<gameManager>();
        // Added disabled; the tick test expects startGame to enable it.
        managerObject.AddComponent<spawner>().enabled = false;
        gm.challengeManagerScript = managerObject.AddComponent<challengeManager>();
        gm.feverScript = managerObject.AddComponent<fever>();
        gm.feverScript.gameManagerScript = gm;
        managerObject.AddComponent<bgmusic>();
        // These sit beside bgmusic, so the tests read their volumes, in order, through
        // bgmusic.instance.
        for (int i = 0; i < 3; i++)
        {
            managerObject.AddComponent<AudioSource>();
        }
        managerObject.AddComponent<advert>().gameManagerScript = gm;
        advert.instance.coinReward = 100;
        managerObject.AddComponent<iOSHapticController>();
        gm._cam = make("camera", null).transform;
        gm._cam.gameObject.AddComponent<Camera>();

        gm.player = new GameObject("player");
        gm.playerMovementScript = gm.player.AddComponent<playerMovement>();
        gm.joyStickScript = gm.player.AddComponent<SingleJoystickPlayerController>();
        gm.playerMovementScript.health = 3;
        gm.playerMovementScript.hpMeter = make("hpMeter", null).transform;
        // One heart per point of the starting health of 3.
        for (int i = 0; i < 3; i++)
        {
            make("heart", gm.playerMovementScript.hpMeter);
        }
        // The body must be the player's first child and the shadow its second: the tests find car
        // n at GetChild(0).GetChild(n) and the shadow at GetChild(1).
        Transform body = make("body", gm.player.transform).transform;
        for (int i = 0; i < 59; i++)
        {
            make("car" + i, body, false).AddComponent<MeshRenderer>();
        }
        make("shadow", gm.player.transform);
        Transform effects = make("effects", gm.player.transform).transform;
        make("hit", effects);
        make("smoke", effects);

        Transform canvas = make("Canvas", null).transform;
        Transform menu = make("menuPanel", canvas).transform;
        make("leadersboard", menu);
        Transform settings = make("bg", make("settingPanel", canvas).transform).transform;
        foreach (string button in new[] { "removeads", "haptic", "wave", "bitcoin", "Logo", "restorepurchase" })
        {
            make(button, settings);
        }
        // removeads, the first child, sits at -120 and haptic at -60; once removeads is hidden,
        // the settings test expects haptic to end at -120.
        settings.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -120);
        settings.GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -60);

        gm.gamePanel = make("game", canvas);
        gm.revivePanel = make("revive", canvas, false);
        gm.gameoverPanel = make("gameover", canvas, false);
        gm.resumePanel = make("resume", canvas, false);
        Transform play = gm.gamePanel.transform, over = gm.gameoverPanel.transform;
        gm.resumeLabel = label("count", gm.resumePanel.transform);
        gm.gameScoreLabel = label("score", play);
        gm.scoreLabel = new[] { label("score", over) };
        gm.highScoreLabel = label("best", over);
        // Index 0 is the menu's label and 1 the game-over panel's; coinUIFxSpawnLoc below keeps
        // the same order.
        gm.coinLabel = new[] { label("coins", menu), label("coins", over) };
        gm.feverLabel = label("fever", play);
        // The fever test reads this multiplier label as the fever label's first child.
        label("multiplier", gm.feverLabel.transform);
        gm.shopIndicator = make("shopIndicator", menu, false);
        gm.gameoverGift = make("gift", over);
        gm.controlTut = make("controlTutorial", play);
        gm.joystickController = new[] { make("joystick", play), make("joystickHandle", play) };
        gm.shareBtnImage = make("share", over).AddComponent<Image>();

        gm.mysteryBoxPanel = make("mysterybox", canvas, false);
        gm.mysteryBoxPanel.AddComponent<Image>().enabled = false;
        gm.mysteryBoxPanel.AddComponent<Button>();
        gm.mysteryBox = make("box", gm.mysteryBoxPanel.transform);
        // The box starts 600 units left of its target; both are set as world positions.
        gm.mysteryBox.transform.position = new Vector3(-600, -200, 0);
        make("open", gm.mysteryBox.transform).AddComponent<Button>();
        gm.mysteryBoxPos = make("boxTarget", gm.mysteryBoxPanel.transform).transform;
        gm.mysteryBoxPos.position = new Vector3(0, -200, 0);
        gm.mysteryCarBody = make("mysteryCar", canvas, false);
        // One hidden car per player car, so the same index names the same car in both lists.
        for (int i = 0; i < 59; i++)
        {
            make("car" + i, gm.mysteryCarBody.transform, false);
        }
        gm.shareCanvas = make("shareCanvas", null, false);
        // The screenshot test reads the best label as child 0 and the score as child 1.
        label("best", gm.shareCanvas.transform);
        label("score", gm.shareCanvas.transform);

        gm.scoreFx = popup("scorePopup");
        gm.scoreFxSpawnLoc = make("scoreFx", play).transform;
        gm.coinUIFx = popup("coinPopup");
        gm.coinUIFxSpawnLoc = new[] { make("coinFx", menu).transform, make("coinFx", over).transform };
        // Car 22 is won by watching ads, never from the mystery box.
        gm.adUnlockableCars.Add(22);
    }

    /// <summary>
    /// Splits the span into whole frames of about frameSeconds, at least one. For example, 1 s
    /// gives 50 frames of 0.02 s, while 0.01 s gives 0.5, which Math.Round takes to 0 and Math.Max
    /// raises to one frame of 0.01 s.
    /// </summary>
    public static void frames(double seconds)
    {
        int count = Math.Max(1, (int)Math.Round(seconds / frameSeconds));
        for (int i = 0; i < count; i++)
        {
            // Each frame gets an equal share, so the time advanced is the span asked for, not the
            // rounded count times frameSeconds.
            Engine.Frame(seconds / count);
        }
    }

    /// <summary>
    /// One line for the console: panels lists the active ones by object name in this fixed order,
    /// and car is blank while no skin is set.
    /// </summary>
    public static string state()
    {
        gameManager gm = manager;
        string panels = string.Join(",", new[] { gm.gamePanel, gm.revivePanel, gm.gameoverPanel, gm.resumePanel, gm.mysteryBoxPanel }.Where(p => p.activeSelf).Select(p => p.name));
        return $"score={gm.score} best={gm.highScore} coins={gm.coin} run={(gm.gameStarted ? "on" : "off")} panels={panels} " +
            $"car={gm.activePlayerSkin?.GetSiblingIndex()} health={gm.playerMovementScript.health} invincible={(gm.playerMovementScript.invincible ? "yes" : "no")} " +
            $"fever={(gm.feverScript.isFever ? "on" : "off")} x={gm.feverMultiplier} timescale={Time.timeScale}";
    }

    // One typed command: a public gameManager method with an optional int, "wait S", "tap", "pause" or "resume".
    public static string run(string command)
    {
        // The method is looked up before the keywords are checked, but wait, tap, pause and resume
        // are handled first whatever it finds.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        MethodInfo method = typeof(gameManager).GetMethod(words[0]);
        if (words[0] == "wait")
        {
            // The invariant culture makes 0.1 parse the same under every locale.
            frames(double.Parse(words[1], CultureInfo.InvariantCulture));
        }
        else if (words[0] == "tap")
        {
            // Input.GetMouseButtonDown(0) sees the press only during the next frame, so one frame
            // is run at once.
            Engine.Press();
            frames(frameSeconds);
        }
        else if (words[0] == "pause" || words[0] == "resume")
        {
            // Sends OnApplicationPause(true or false) to every enabled behaviour on an active
            // object.
            Engine.Pause(words[0] == "pause");
        }
        else if (method == null)
        {
            return "unknown command: " + command;
        }
        else
        {
            // A GameObject parameter always receives the game-over gift, which the coin ad hides;
            // any other parameter takes the command's number converted to its type, so addScore 5
            // passes 5.
            object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(GameObject) ? manager.gameoverGift : Convert.ChangeType(int.Parse(words[1]), p.ParameterType)).ToArray();
            // A method that returns IEnumerator is a coroutine; starting it runs it to its first
            // yield at once, and later frames carry it on.
            if (method.Invoke(manager, args) is IEnumerator routine)
            {
                manager.StartCoroutine(routine);
            }
        }
        return state();
    }

    public static void Main()
    {
        // LoadScene calls the builder, so the builder must be registered first; the single frame
        // that follows sends Start before the first state is printed.
        Engine.sceneBuilder = build;
        SceneManager.LoadScene(0);
        frames(frameSeconds);
        Console.WriteLine(state());
        string line;
        // Reads commands until the end of input and skips blank lines, which would give no command
        // word.
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() != string.Empty)
            {
                Console.WriteLine(run(line));
            }
        }
    }
}
