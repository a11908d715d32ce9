// The host's part, as Unity does it for SushiCatsManager's scene: it builds the scene with blank objects, takes
// the device's values, runs the frame loop and turns each input line into a button press, a key or a wait.
// Usage: Example WIDTHxHEIGHT LANGUAGE PLATFORM [SAVE_FOLDER], then one command a line on standard input.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the one SushiCatsManager that Build creates and Do acts on, so Build must run before any
/// Do.
/// </summary>
public static class Program
{
    public static SushiCatsManager manager;

    /// <summary>
    /// The quit flag is checked before each read, so a command that calls Application.Quit ends the
    /// loop without reading another line.
    /// </summary>
    static void Main(string[] args)
    {
        Build(args);
        string line;
        while (!FrameLoop.quit && (line = Console.ReadLine()) != null)
        {
            Do(line);
        }
    }

    /// <summary>
    /// Each new GameObject also adds itself to FrameLoop.objects, which Build's hiding step and
    /// Do's screen command search.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// Reset comes first, so a second Build starts from an empty scene and reads saved data again.
    /// The device values are set before FrameLoop.Frame, which runs each active behaviour's Start.
    /// </summary>
    public static SushiCatsManager Build(string[] args)
    {
        FrameLoop.Reset();
        // For example, "1080x1920" gives width 1080 and height 1920. Without an x, size[1] is out
        // of range and Build throws.
        string[] size = args[0].Split('x');
        Screen.width = int.Parse(size[0]);
        Screen.height = int.Parse(size[1]);
        // Enum.Parse needs a member name such as Japanese or IPhonePlayer, in matching case; any
        // other text throws.
        Application.systemLanguage = Enum.Parse<SystemLanguage>(args[1]);
        Application.platform = Enum.Parse<RuntimePlatform>(args[2]);
        // With no fourth argument, saves go to a folder named save, relative to the working
        // directory.
        Application.persistentDataPath = args.Length > 3 ? args[3] : "save";

        // One blank object for every public field, with the component that the field's type names.
        manager = new GameObject("SushiCatsManager").AddComponent<SushiCatsManager>();
        // GetFields with no flags returns only public fields. Array fields such as purchaseBtn
        // match no branch and are filled below, and fields of other types keep their values.
        foreach (FieldInfo field in typeof(SushiCatsManager).GetFields())
        {
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(manager, new GameObject(field.Name));
            }
            else if (field.FieldType == typeof(Transform))
            {
                field.SetValue(manager, new GameObject(field.Name).transform);
            }
            else if (field.FieldType.IsSubclassOf(typeof(Component)))
            {
                // Fields typed as a component, such as _rgM, get a new object here. Behaviours
                // added this way join FrameLoop, so they start and update like the manager.
                field.SetValue(manager, new GameObject(field.Name).AddComponent(field.FieldType));
            }
        }
        Camera.main = manager.gameCam.AddComponent<Camera>();
        Camera.main.orthographicSize = manager.oriOrtho;
        manager.gameCam.transform.position = new Vector3(0f, 0f, -10f);
        // Vector3 is a struct, so defaultPosCam keeps the start position (0, 0, -10) even after
        // the camera moves.
        manager.defaultPosCam.position = manager.gameCam.transform.position;

        // Sixteen store slots. For example, slot 3 has purchaseBtn3 and a hidden purchasedBtn3
        // holding sushiIcon3 and FlagBtn3, whose check3 starts off.
        manager.purchaseBtn = new GameObject[16];
        manager.purchasedBtn = new GameObject[16];
        for (int i = 0; i < 16; i++)
        {
            manager.purchaseBtn[i] = Child(manager.storePanel, "purchaseBtn" + i);
            manager.purchasedBtn[i] = Child(manager.storePanel, "purchasedBtn" + i);
            Child(manager.purchasedBtn[i], "sushiIcon" + i);
            Child(Child(manager.purchasedBtn[i], "FlagBtn" + i), "check" + i).SetActive(false);
            manager.purchasedBtn[i].SetActive(false);
        }
        GameObject adIcons = Child(manager.shopAdBtn_Active, "adIcons");
        Child(adIcons, "adIcon");
        Child(adIcons, "adFreeIcon");
        Child(manager.shopAdbtn_Deactive, "adCountdown").AddComponent<Text>();
        for (int i = 0; i < 5; i++)
        {
            Child(manager.achievePanel, "achieve" + i).SetActive(false);
        }
        manager.bonusResult.AddComponent<Text>();
        manager.storebonusResult.AddComponent<Text>();

        // The 26 sushi prefabs sit under an inactive parent, so GameObject.Find skips them. Their
        // clones, made under stackParent, are active.
        RailGroupManager rgM = manager._rgM;
        GameObject prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        rgM.sushiPrefabs = new GameObject[26];
        for (int i = 0; i < 26; i++)
        {
            rgM.sushiPrefabs[i] = Child(prefabs, "sushi" + i);
            rgM.sushiPrefabs[i].AddComponent<Rigidbody2D>();
        }
        // The stack hangs under playGameGroup, so it hides whenever that group is hidden.
        rgM.stackParent = Child(manager.playGameGroup, "stack").transform;
        rgM._scM = manager;
        manager._iapM._scM = manager;
        manager._admobManager._scM = manager;

        // Each name must match an object created above; otherwise Find returns null and SetActive
        // throws. This Find also sees inactive objects, unlike GameObject.Find.
        string[] hidden = { "storePanel", "playPanel", "resultPanel", "buyPopupPanel", "buyFailPanel", "optionPanel",
            "achievePanel", "backToMainPanel", "resultHidePanel", "playGameGroup", "playGameGroupStatic",
            "bonusResult", "storebonusResult", "addCointEffectText" };
        foreach (string name in hidden)
        {
            FrameLoop.objects.Find(o => o.name == name).SetActive(false);
        }

        FrameLoop.Frame();
        FrameLoop.Focus(true);
        return manager;
    }

    // A public method of SushiCatsManager with its argument, "escape", "wait SECONDS" or "screen".
    public static void Do(string line)
    {
        // The line splits into at most two words, so an argument may contain spaces; a bare
        // command has no words[1].
        string[] words = line.Trim().Split(' ', 2);
        if (words[0] == "escape")
        {
            // Frame clears the key at its end, so the press lasts exactly one frame.
            Input.keyDown = KeyCode.Escape;
            FrameLoop.Frame();
        }
        else if (words[0] == "wait")
        {
            // There are 60 frames per simulated second, so "wait 0.5" runs 30 frames.
            for (int i = 0; i < float.Parse(words[1]) * 60f; i++)
            {
                FrameLoop.Frame();
            }
        }
        else if (words[0] == "screen")
        {
            Console.WriteLine("active: " + string.Join(" ", FrameLoop.objects.Where(o => o.activeInHierarchy).Select(o => o.name)));
            // Lists every object with a Text, including inactive ones.
            foreach (GameObject o in FrameLoop.objects.Where(o => o.GetComponent<Text>() != null))
            {
                Console.WriteLine(o.name + ": " + o.GetComponent<Text>().text);
            }
            Console.WriteLine("camera: " + Camera.main.transform.position + " size " + Camera.main.orthographicSize);
        }
        else
        {
            // GetMethod by name alone throws AmbiguousMatchException when the name is overloaded.
            MethodInfo method = typeof(SushiCatsManager).GetMethod(words[0]);
            if (method == null || method.IsStatic)
            {
                Console.WriteLine("unknown command: " + line);
                return;
            }
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            // Only one-parameter methods get the argument; any other parameter count receives null
            // for each parameter.
            if (parameters.Length == 1)
            {
                Type type = parameters[0].ParameterType;
                // A GameObject argument is looked up among active objects by name, so an inactive
                // or unknown name passes null. Other types go through Convert.ChangeType, for
                // example "3" to int 3.
                values[0] = type == typeof(GameObject) ? GameObject.Find(words[1]) : Convert.ChangeType(words[1], type);
            }
            method.Invoke(manager, values);
            // One frame after the call lets Update and any due timers react to it.
            FrameLoop.Frame();
        }
    }
}
