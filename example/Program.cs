// The host's part, as Unity plays it: builds scene 0 (the tutorial) and scene 1 (the timed
// level) with their serialized fields, runs the frames and turns each input line into a click.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main reads commands from standard input. The tests call Start, Run and Npcs directly and read
/// what Print would show through GameObject.Find.
/// </summary>
public static class Game
{
    /// <summary>
    /// One frame is a sixtieth of a second, and Act turns seconds into frames with it: "wait 2.5"
    /// runs Math.Round(2.5 / Step) = 150 frames.
    /// </summary>
    const float Step = 1 / 60f;
    /// <summary>
    /// These are the names Print lists under "shown:". GameObject.Find sees only objects active in
    /// the hierarchy, so a panel is listed only while it and all its parents are active.
    /// </summary>
    static readonly string[] Panels = { "TutorialArea", "TutorialButton", "Objectives", "GetStarted", "Hint", "Settings", "paperball", "laxative", "Choices", "Dialogue", "Lose", "End", "NextScene" };

    // In the order of the DialogueManager's nPCs, which "{N" hands the talk on to.
    public static readonly NPC[] Npcs =
    {
        Npc("Dexter", 5, "0", "Psst! Grab the paper balls.", "Then go see the Chef.",
            "1", "Now throw one at Germione.", "2", "Ha! Her face!",
            "3", "The school is in chaos!", "Here comes Germione.", "{1", "4", "Run!"),
        Npc("Germione Hanger", 2, "0", "I am studying.", "1", "!", "Ouch! Who did that?", "PROFESSOR!",
            "4", "My notes are ruined!", "I will tell!"),
        Npc("Cafeteria Chef", 3, "0", "Out of my kitchen!",
            "1", "#-1", "Mystery meat today.", "T-1 hour to lunch. Shoo!", "#-2", "Thanks! Have a cookie.",
            "#-3", "Help? Take this to Dexter.", "{0",
            "2", "#-1", "Still meat.", "#-2", "No more.", "#-3", "Thanks again!"),
        Npc("Proffesor McRonald", 2, "0", "No running in the halls.",
            "1", "Is that a paper ball?", "Detention! Game over."),
    };

    /// <summary>
    /// Main plays until the input ends or a script quits. After each line it echoes the command,
    /// acts on it and prints the state.
    /// </summary>
    public static void Main()
    {
        // Act and Send parse numbers with the current culture, so this makes "wait 0.5" and an
        // argument of "0.5" read the same on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        bool quit = false;
        // The flag is set when a script calls Application.Quit, which stops the loop before the
        // next line is read.
        Application.quitting += () => quit = true;
        Start();
        // One frame runs every script's Start before the first print.
        Run(1);
        Print();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Act(line);
            Print();
        }
        // When the input runs out, Quit is raised here, and the stub's Quit saves PlayerPrefs
        // before raising quitting. It is skipped when a script already quit, so it does not run
        // twice.
        if (!quit)
        {
            Application.Quit();
        }
    }

    // Registers the scenes and loads scene 0, as the game starts.
    public static void Start()
    {
        // This must be set before LoadScene, which calls it after destroying every object whose
        // root is not kept.
        SceneManager.sceneBuilder = Build;
        SceneManager.LoadScene(0);
    }

    public static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(Step);
        }
    }

    // "mouse X Y", "click", "wait SECONDS", or "NAME/Method [argument]": a click on the object NAME.
    static void Act(string line)
    {
        // Words are split on single spaces: "mouse" needs two numbers after it and "wait" needs
        // one.
        string[] words = line.Split(' ');
        // Every command except "wait" lets one second pass, which is 60 frames.
        float seconds = 1;
        if (words[0] == "mouse")
        {
            // This only moves the pointer; the frames that follow let the hover checks see it.
            Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
        }
        else if (words[0] == "wait")
        {
            seconds = float.Parse(words[1]);
        }
        else
        {
            // The click flag lasts a single frame, since Engine.Frame clears it at the end of the
            // frame. GetMouseButtonDown therefore sees it only in the first frame run below.
            Input.Click();
            if (words[0] != "click")
            {
                // The named method runs at once, before any frame, and the same click is still
                // seen by the frame after it.
                Send(line);
            }
        }
        // Math.Round turns the time into whole frames: 0.5 s is 30 frames, and a wait of about
        // half a frame or less runs none.
        Run((int)Math.Round(seconds / Step));
    }

    // The click on the shown object goes to its own script that has the method, else to the
    // first shown script that has it, as the button's target.
    static void Send(string line)
    {
        int slash = line.IndexOf('/');
        // For "Dexter/TriggerDialogue" the object is "Dexter" and the call is "TriggerDialogue".
        // An argument may follow the method after a space.
        string[] call = line.Substring(slash + 1).Split(' ');
        GameObject target = GameObject.Find(line.Substring(0, Math.Max(slash, 0)));
        // The target's own scripts come first, then every active script. An inactive or absent
        // target gives no candidates at all. For "NextScene/LoadNextScene" the button has no
        // script, so the method is found on the SceneActions of the SceneManager object.
        foreach (MonoBehaviour script in target ? target.GetComponents<MonoBehaviour>().Concat(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) : new MonoBehaviour[0])
        {
            // Looking up a method by its name alone finds only public methods.
            MethodInfo method = script.GetType().GetMethod(call[0]);
            if (method != null)
            {
                // Each parameter gets the single argument converted to its type, so
                // "SettingsMenu/SetVolume -20" passes -20f. A method without parameters ignores
                // the argument.
                method.Invoke(script, method.GetParameters().Select(p => Convert.ChangeType(call[1], p.ParameterType)).ToArray());
                return;
            }
        }
        // This is reached when no script, whether the target's or any other active one, has a
        // public method of that name.
        Console.WriteLine("nothing to click there");
    }

    /// <summary>
    /// ChaosBar, Fill and TimerText are built in both scenes, so the first line can always be read.
    /// The Dialogue and End lines print only while those panels are active.
    /// </summary>
    static void Print()
    {
        Slider bar = GameObject.Find("ChaosBar").GetComponent<Slider>();
        Console.WriteLine($"scene {SceneManager.GetActiveScene().buildIndex}, chaos {bar.value}/{bar.maxValue} {GameObject.Find("Fill").GetComponent<Image>().color}, timer {Text("TimerText")}");
        Console.WriteLine("shown: " + string.Join(", ", Panels.Where(p => GameObject.Find(p))));
        if (GameObject.Find("Dialogue"))
        {
            Console.WriteLine($"{Text("Name")}: {Text("Text")}");
        }
        if (GameObject.Find("End"))
        {
            Console.WriteLine($"time {Text("ThisTime")}, best {Text("HighTime")}");
        }
        // An outline object is found only while it is active, which marks the character the mouse
        // is over.
        Console.WriteLine("characters: " + string.Join(", ", Npcs.Select(n => n.NPC_Name).Where(n => GameObject.Find(n)).Select(n => GameObject.Find(n + " outline") ? n + " (outlined)" : n)));
    }

    /// <summary>
    /// The object must be active and carry a TextMeshProUGUI.
    /// </summary>
    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// LoadScene calls this with the build index. Only scene 0 makes the SceneManager object, the
    /// Timer and the tutorial. In scene 1, lose and timer stay null, so its ChaosManager gets no
    /// lose area or timer and DialogueManager gets an empty tutorialTexts.
    /// </summary>
    static void Build(int scene)
    {
        GameObject[] characters = new GameObject[Npcs.Length];
        for (int i = 0; i < Npcs.Length; i++)
        {
            // Scene 1 shows the characters at once, tagged Character. In scene 0 they start hidden
            // and untagged, and the tutorial activates them through thingsToSetActive.
            characters[i] = Make(Npcs[i].NPC_Name, null, scene == 1, scene == 1 ? "Character" : "Untagged");
            // The formula x = 3i + 3 places the characters at x 3, 6, 9 and 12 on y 0. With the 2
            // by 2 box below, Germione covers x 5 to 7, so a mouse at 6.5 hits her and one at 7.5
            // hits nothing.
            characters[i].transform.position = new Vector3(3 * i + 3, 0, 0);
            // The hidden outline is a child handed to NPC_Click_Interaction as outlineSprite; the
            // tests see it shown while the mouse is over the character.
            GameObject outline = Make(Npcs[i].NPC_Name + " outline", characters[i], false);
            Add<Image>(outline, "sprite", Npcs[i].outlineImage);
            Add<DialogueTrigger>(characters[i], "speaker", Npcs[i]);
            Add<AudioSource>(characters[i], "clip", Clip(Npcs[i].NPC_Name + " voice"));
            // The stub's Raycast returns the first active box, centred on the object's position,
            // that contains the point.
            Add<Collider2D>(characters[i], "size", new Vector2(2, 2));
            Add<NPC_Click_Interaction>(characters[i], "outlineSprite", outline);
        }
        // TimerText is made in both scenes, but only scene 0's Timer is given it.
        TextMeshProUGUI timerText = Add<TextMeshProUGUI>(Make("TimerText", null, true, "timer"), "text", "00:00");
        GameObject[] tutorialTexts = new GameObject[0];
        GameObject lose = null;
        Timer timer = null;
        if (scene == 0)
        {
            GameObject nextSceneButton = Make("NextScene", null, false);
            // The objects that live on across the scenes.
            GameObject manager = Make("SceneManager");
            GameObject settings = Make("Settings", manager, true, "Settings");
            lose = Make("Lose", manager, false, "lose");
            GameObject end = Make("End", manager, false);
            Add<TextMeshProUGUI>(Make("ThisTime", end, true, "thisTime"));
            Add<TextMeshProUGUI>(Make("HighTime", end, true, "highTime"));
            // The slider's range is -80 to 0, and the stub Slider clamps any value set outside it.
            Add<SettingsMenu>(manager, "audioMixer", new AudioMixer(), "slider", Add<Slider>(Make("Volume", settings), "minValue", -80f, "maxValue", 0f), "toggle", Add<Toggle>(Make("SFX", settings)));
            Add<SceneActions>(manager, "nextSceneButton", nextSceneButton, "characters", characters, "endGame", end, "loseCondition", lose, "clickSounds", new[] { Clip("Click 1"), Clip("Click 2") });
            Add<AudioSource>(manager);
            // The Timer sits on its own root, apart from the manager; the tests find the same
            // instance after loading scene 1.
            timer = Add<Timer>(Make("Timer"), "timerText", timerText);
            // Hint starts hidden and is also in thingsToSetActive; the tests see it hidden again
            // once Dexter talks.
            tutorialTexts = new[] { Make("Hint", null, false) };
        }
        GameObject chaosBar = Make("ChaosBar");
        // The keys are green at 0, yellow at 0.5 and red at 1. At 10 of 30 the gradient is
        // evaluated at 1/3, two thirds of the way from green to yellow, which gives RGBA(0.667,
        // 1.000, 0.000, 1.000).
        Gradient gradient = new Gradient { colorKeys = new[] { new GradientColorKey(new Color(0, 1, 0, 1), 0), new GradientColorKey(new Color(1, 1, 0, 1), 0.5f), new GradientColorKey(new Color(1, 0, 0, 1), 1) } };
        // The bar holds 30 in scene 0 and 40 in scene 1. At ten per event, as the tests show,
        // three events fill the first bar and four fill the second.
        Add<ChaosManager>(Make("ChaosManager"), "chaosBar", Add<Slider>(chaosBar, "maxValue", scene == 0 ? 30f : 40f), "fill", Add<Image>(Make("Fill", chaosBar)), "loseConditionArea", lose, "gradient", gradient, "time", timer, "allNPCButtons", characters);
        GameObject items = Make("Interactables");
        Interactables interactables = Add<Interactables>(items);
        // There are two items of each kind, tagged with their kind; the tests expect both of a
        // kind to be gone after a single collect.
        foreach (string tag in new[] { "paperball", "paperball", "laxative", "laxative" })
        {
            Make(tag, items, true, tag);
        }
        Make("Mix", items);
        GameObject dialogueManager = Make("DialogueManager");
        GameObject box = Make("Dialogue", dialogueManager, false);
        // nPCs keeps the order of Npcs, which "{N" indexes. booleans is the Interactables whose
        // events list the tests add to in order to move dialogue, chaos and characters on.
        Add<DialogueManager>(dialogueManager, "nPCs", Npcs.ToList(), "nameText", Add<TextMeshProUGUI>(Make("Name", box)), "dialogueText", Add<TextMeshProUGUI>(Make("Text", box)), "speakerImage", Add<Image>(Make("Speaker", box)).gameObject, "dialogueArea", box, "booleans", interactables, "tutorialTexts", tutorialTexts, "audioClips", new[] { Clip("Ouch"), Clip("Laugh") });
        GameObject choiceManager = Make("ChoiceManager");
        Add<ChoiceManager>(choiceManager, "choiceArea", Make("Choices", choiceManager, false));
        // Camera.main in the stub is the first active Camera, and this is the only one built.
        Add<Camera>(Make("Main Camera"));
        if (scene == 0)
        {
            GameObject tutorial = Make("Tutorial");
            GameObject area = Make("TutorialArea", tutorial);
            // The tests see this sprite cleared once StartChaos runs.
            Add<Image>(area, "sprite", new Sprite());
            // thingsToSetActive holds the four characters followed by Hint, if it exists.
            Add<TutorialScript>(tutorial, "tutorialButton", Make("TutorialButton", area), "getStartedButton", Make("GetStarted", area, false), "tutorialArea", area, "objectivesArea", Make("Objectives", area, false), "thingsToSetActive", characters.Concat(tutorialTexts).ToArray(), "time", timer);
        }
    }

    /// <summary>
    /// Make creates a root object when parent is null; the object is active and untagged unless
    /// told otherwise.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent?.transform);
        go.SetActive(active);
        return go;
    }

    // Adds the component with its serialized fields set, as the scene file sets them.
    static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        // The stub runs Awake inside AddComponent, so Awake sees none of the values set below.
        T component = go.AddComponent<T>();
        // fields holds name and value pairs: Add<Slider>(go, "minValue", -80f) sets minValue.
        // Private fields are found too, which reaches [SerializeField] ones. A name that is not a
        // field of T throws.
        for (int i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// A clip carries only its name, which the stub prints as "sound: NAME" when it plays.
    /// </summary>
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Each NPC gets its own NPC_Pic and outlineImage objects, so the tests can compare them by
    /// reference. removeAfterEvent is the event count at which the tests see that character leave
    /// once the dialogue has ended.
    /// </summary>
    static NPC Npc(string name, int removeAfterEvent, params string[] dialogues) => new NPC { NPC_Name = name, NPC_Pic = new Sprite(), outlineImage = new Sprite(), removeAfterEvent = removeAfterEvent, dialogues = dialogues.ToList() };
}
