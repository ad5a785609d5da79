// The start: does the engine's part and no more. It builds the "Game" scene from the game's own
// classes, as the scene would hold them, runs frames on the engine stand-in and takes typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game {
    const string usage = "usage: start | sound | restart | post | name TEXT | hold KEY N | click X Y | run N | hit A B | shield";

    /// <summary>
    /// Main runs the command loop: seed Random, open the scene, print the screen, then handle one
    /// input line at a time. A first argument that is not an integer makes int.Parse throw before
    /// the scene opens.
    /// </summary>
    public static void Main(string[] args) {
        // A seed makes a run repeatable.
        if (args.Length > 0)
            UnityEngine.Random.InitState(int.Parse(args[0]));
        Open();
        Console.WriteLine(Show());
        string line;
        // Console.ReadLine gives null at end of input, which ends the loop. Each command line is
        // answered with the screen after it.
        while ((line = Console.ReadLine()) != null)
            Console.WriteLine(Run(line));
    }

    // Registers the scene, builds it and runs its first frame.
    public static void Open() {
        // Tests call Open again and again, so the clock is reset each time. The first Frame then
        // moves it to one step, 0.02.
        Time.time = 0;
        // Load looks the name up here. A later SceneManager.LoadScene("Game") is carried out by
        // Engine.Frame through this same entry, so each reload runs Build again.
        Engine.scenes["Game"] = Build;
        Engine.Load("Game");
        // This frame sends Start to every live, enabled behaviour, so the scripts have started
        // before Show reads the GUI.
        Engine.Frame();
    }

    /// <summary>
    /// With several objects of one name, such as the walls or the balls, this gives the earliest
    /// one still in the scene. An unknown name gives null.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);

    /// <summary>
    /// Every object made here gets a Collider, so a reported hit always has a collider to pass on.
    /// With inScene false the object is a prefab that gets no messages until it is cloned.
    /// </summary>
    static GameObject Thing(string name, float x, float y, float z, bool inScene = true) {
        GameObject thing = new GameObject(name, inScene);
        thing.transform.position = new Vector3(x, y, z);
        thing.AddComponent<Collider>();
        return thing;
    }

    /// <summary>
    /// Widget objects get no Collider, so a "hit" naming one delivers a null collider.
    /// </summary>
    static T Widget<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// The prefab sits outside the scene, so its Ball gets no Awake or Start here. Instantiate
    /// copies its field values, including currentType and both clips, and the clone is woken then.
    /// </summary>
    static GameObject BallPrefab(string name, Ball.BallType type) {
        GameObject ball = Thing(name, 0, 0, 0, false);
        ball.tag = "Ball";
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<AudioSource>();
        ball.AddComponent<AudioManager>();
        Ball script = ball.AddComponent<Ball>();
        script.currentType = type;
        script.appearSound = Clip("appear");
        script.bounceSound = Clip("bounce");
        return ball;
    }

    /// <summary>
    /// Objects are in the scene when their components are added, so Awake and OnEnable reach each
    /// script before the fields below are set. Only Start, in the next frame, sees them filled in.
    /// </summary>
    static void Build() {
        GameObject camera = Thing("Main Camera", 0, 10, -15);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        camera.AddComponent<AudioManager>().isMusic = true;
        CameraShake shake = camera.AddComponent<CameraShake>();
        shake.shakeDuration = 0.5f;
        shake.enabled = false;

        GameObject floor = Thing("Floor", 0, 0, 40);
        GameObject death = Thing("Death", 0, 0, -9);
        // Makes three walls at x -10, 0 and 10.
        for (int i = 0; i < 3; i++)
            Thing("Wall", i * 10 - 10, 1, 5).AddComponent<Wall>();
        GameObject hero = Thing("Hero", 0, 1, 0);
        hero.AddComponent<Rigidbody>();
        hero.AddComponent<AudioSource>();
        hero.AddComponent<AudioManager>();
        Hero heroScript = hero.AddComponent<Hero>();
        heroScript.death = death;
        heroScript.shield = new GameObject("Shield");
        heroScript.shield.SetActive(false);
        heroScript.soundHit = Clip("hit");
        heroScript.soundDie = Clip("die");

        GameObject spawner = new GameObject("Spawner");
        Shooter shooter = spawner.AddComponent<Shooter>();
        // Disabled behaviours get neither Start, FixedUpdate nor Update from Engine.Frame, so no
        // shots or waves happen until they are switched on.
        shooter.enabled = false;
        shooter.player = hero;
        shooter.lBullets.Add(BallPrefab("Bullet", Ball.BallType.None));
        shooter.clickEffect = new GameObject("Click Effect", false);
        BallCreator ballCreator = spawner.AddComponent<BallCreator>();
        ballCreator.enabled = false;
        ballCreator.floor = floor;
        foreach (Ball.BallType type in new[] { Ball.BallType.None, Ball.BallType.Bouncy, Ball.BallType.Cannonball, Ball.BallType.Multiplier, Ball.BallType.Cannonball })
            ballCreator.lBalls.Add(BallPrefab("Ball", type));

        GameObject gui = new GameObject("GUI");
        gui.AddComponent<AudioSource>();
        gui.AddComponent<AudioManager>();
        gui.AddComponent<bl_GetScores>();
        gui.AddComponent<bl_PostScore>();
        GUIManager manager = gui.AddComponent<GUIManager>();
        manager.mainMenu = new GameObject("Main Menu");
        manager.goHighscoreDialogue = new GameObject("Highscore Dialogue");
        manager.goHighscoreDialogue.SetActive(false);
        manager.goGameOverDialogue = new GameObject("Game Over Dialogue");
        manager.goGameOverDialogue.SetActive(false);
        manager.txUserHighscore = Widget<InputField>("Name");
        manager.txHighscoreBoard = Widget<Text>("Board");
        manager.txFinalScore = Widget<Text>("Final Score");
        manager.txLevel = Widget<Text>("Level");
        manager.slExperience = Widget<Slider>("Experience");
        // Without this the slider keeps its default maximum of 1 and clamps every value to 0..1.
        manager.slExperience.maxValue = 100;
        manager.levelUpEffect = new GameObject("Level Up Effect");
        manager.levelUpEffect.SetActive(false);
        manager.shooter = shooter;
        manager.ballCreator = ballCreator;
        manager.soundClick = Clip("click");
        manager.soundLevelUp = Clip("levelup");
    }

    // One line of input: the engine's part of one thing a player does, then the frames it takes.
    public static string Run(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The manager is looked up on each call because a reload replaces every object in the
        // scene.
        GUIManager manager = Find("GUI").GetComponent<GUIManager>();
        int frames = 1;
        try {
            // An empty or blank line has no first word, so FirstOrDefault gives null and falls to
            // the usage reply without running a frame.
            switch (words.FirstOrDefault()) {
                case "start": manager.startGame(); break;
                case "sound": manager.changeSound(); break;
                case "restart": manager.restart(); break;
                case "post": manager.postScore(); break;
                // "name" is the first word, so the trimmed line starts with it. Cutting four
                // characters keeps inner spaces: "name  Ann Lee " becomes "Ann Lee".
                case "name": manager.txUserHighscore.text = line.Trim().Substring(4).Trim(); break;
                case "run": frames = int.Parse(words[1]); break;
                case "hold":
                    // The frame count is parsed before the key. For "hold Q 3" the Enum.Parse
                    // failure still gives usage, with nothing added to held.
                    frames = int.Parse(words[2]);
                    Input.held.Add(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "click":
                    // Both coordinates are parsed before anything is set, so a bad Y leaves the
                    // mouse untouched. Decimals need a point whatever the machine's culture.
                    Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                    Input.mouseDown = true;
                    break;
                case "hit":
                    GameObject a = Find(words[1]), b = Find(words[2]);
                    if (a == null || b == null)
                        return usage;
                    Engine.Collide(a, b);
                    break;
                case "shield": Find("Hero").GetComponent<Hero>().gainShield(); break;
                default: return usage;
            }
        } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException) {
            return usage;
        }
        for (int i = 0; i < frames; i++)
            Engine.Frame();
        // A reloaded scene starts in the frame after the reload.
        if (Find("GUI").GetComponent<GUIManager>() != manager)
            Engine.Frame();
        // Keys and clicks last only for this command's frames, so the next command starts with no
        // input.
        Input.held.Clear();
        Input.mouseDown = false;
        return Show();
    }

    // The screen in two lines.
    static string Show() {
        GUIManager manager = Find("GUI").GetComponent<GUIManager>();
        IEnumerable<string> shown = new[] { manager.mainMenu, manager.goGameOverDialogue, manager.levelUpEffect, Find("Hero").GetComponent<Hero>().shield }
            .Where(o => o.activeSelf).Select(o => o.name);
        List<AudioSource> sources = Engine.objects.Select(o => o.GetComponent<AudioSource>()).Where(s => s != null).ToList();
        // Clips are grouped by name in the order each first played: two appear and one bounce give
        // "appear x2, bounce x1".
        string clips = string.Join(", ", sources.SelectMany(s => s.played).GroupBy(c => c.name).Select(g => g.Key + " x" + g.Count()));
        // Clearing makes each screen report only the clips played since the previous one.
        sources.ForEach(s => s.played.Clear());
        // Board line breaks become " / " so the screen stays two lines; x is shown with two
        // decimals in invariant format.
        return string.Format(CultureInfo.InvariantCulture, "{0} | xp {1}/{2} | score {3} | shown: {4} | {5} | balls {6} | x {7:F2} | music {8} | clips: {9}\nname: {10} | board: {11}",
            manager.txLevel.text, manager.slExperience.value, manager.slExperience.maxValue, manager.score, string.Join(", ", shown),
            manager.txFinalScore.text, manager.ballCreator.lBallsInLevel.Count, Find("Hero").transform.position.x,
            Camera.main.GetComponent<AudioSource>().paused ? "paused" : "on", clips, manager.txUserHighscore.text, manager.txHighscoreBoard.text.Replace("\n", " / "));
    }
}
