// The engine's and the scene file's part: builds the screens in code, wires the managers' fields as the inspector
// would, calls their Awake as the engine does on load, and delivers typed UI events (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in code: one Managers object carrying the five managers, and a flat list
/// of screen objects whose depth only indents the Show output. The constructor only creates and
/// wires objects; Load must follow to run each manager's Awake, and Handle then drives public
/// members by reflection. Application and Screen are static, so a second Scene overwrites the first
/// one's dataPath, version and window state.
/// </summary>
public class Scene
{
    /// <summary>
    /// Also becomes Application.version; the tests serve this same value as the remote version when
    /// no newer version should be found.
    /// </summary>
    public const string Version = "1 0 0";

    public readonly MainManager Main;
    public readonly AccountManager Account;
    public readonly SettingsManager Settings;
    public readonly LanguageManager Language;
    public readonly UiAnimationManager Animation;

    /// <summary>
    /// Keyed by class name, such as SettingsManager; the first segment of every Handle target and
    /// every component path is looked up here.
    /// </summary>
    readonly Dictionary<string, MonoBehaviour> managers = new();
    /// <summary>
    /// Objects in creation order with their indent level; Show walks this list, so the
    /// constructor's order is the printed order.
    /// </summary>
    readonly List<(int depth, GameObject gameObject)> objects = new();

    public Scene(string updateServer, string dataPath)
    {
        // Set before any manager exists, so both values are already in place when Load runs the
        // managers' Awake.
        Application.dataPath = dataPath;
        Application.version = Version;

        // All five managers are components of this one object, which is never added to the objects
        // list, so Show does not print it.
        var managerObject = new GameObject("Managers");
        Main = Manager<MainManager>(managerObject);
        Account = Manager<AccountManager>(managerObject);
        Settings = Manager<SettingsManager>(managerObject);
        Language = Manager<LanguageManager>(managerObject);
        Animation = Manager<UiAnimationManager>(managerObject);
        Main.updateServer = updateServer;
        // The managers hold references to each other and to the same screen objects, so a
        // SetActive done by one manager is seen by the others.
        Main.accountManager = Settings.accountManager = Account;
        Account.mainManager = Main;
        Settings.languageManager = Language;

        // Depth 0 marks a top screen; the objects added after it, up to the next depth 0, are
        // printed indented beneath it.
        Main.mainMenuScreen = Account.mainMenuScreen = Settings.mainmenuScreen = Add("mainMenuScreen", 0);
        Main.txt_username = Add<TextMeshProUGUI>("txt_username");
        Main.txt_Role = Add<TextMeshProUGUI>("txt_Role");
        Main.bt_vertretungsplan = Add<Button>("bt_vertretungsplan", animated: true);
        Main.bt_schoolcalendar = Add<Button>("bt_schoolcalendar", animated: true);
        Main.datetimeSubScreenScreen = Settings.DateTimeSubScreen = Add("datetimeSubScreenScreen", 1);
        Main.txt_datetime = Add<TextMeshProUGUI>("txt_datetime", 2);
        // These sprites have no objects of their own; Show prints only their names, such as
        // sprite=vertretungsplan_enabled on the button using one.
        Main.image_btvetretungsplan_disabled = new Sprite { name = "vertretungsplan_disabled" };
        Main.image_btvetretungsplan_enabled = new Sprite { name = "vertretungsplan_enabled" };
        Main.image_btschoolcalendar_disabled = new Sprite { name = "schoolcalendar_disabled" };
        Main.image_btschoolcalendar_enabled = new Sprite { name = "schoolcalendar_enabled" };
        Main.SchoolcalendarScreen = Add("SchoolcalendarScreen", 0);
        Main.vertretungsplanScreen = Add("vertretungsplanScreen", 0);
        Main.calculationScreen = Add("calculationScreen", 0);

        Main.welcomeScreen = Account.welcomeScreen = Add("welcomeScreen", 0);
        Account.welcomeScreenTitleAnimator = Add<Animator>("title");
        Account.scroll_view_content = Add("scroll_view_content", 1);
        Account.bt_PermissionsBasic = Add<Button>("bt_PermissionsBasic", 2);
        Account.bt_PermissionsSchool = Add<Button>("bt_PermissionsSchool", 2);
        Account.bt_PermissionsClass = Add<Button>("bt_PermissionsClass", 2);
        Account.IF_PermissionsSchoolPassword = Add<TMP_InputField>("IF_PermissionsSchoolPassword", 2);
        Account.IF_PermissionsClassPassword = Add<TMP_InputField>("IF_PermissionsClassPassword", 2);
        Account.txt_subtitle_class = Add<TextMeshProUGUI>("txt_subtitle_class", 2);
        Account.IF_class = Add<TMP_InputField>("IF_class", 2);
        Account.bt_lightmode = Add<Button>("bt_lightmode", 2);
        Account.bt_darkmode = Add<Button>("bt_darkmode", 2);
        Account.txt_error = Add<TextMeshProUGUI>("txt_error", 2);

        Main.settingsScreen = Account.settingsScreen = Settings.settingsScreen = Add("settingsScreen", 0);
        Settings.ScrollViewContent = (RectTransform)Add("ScrollViewContent", 1).transform;
        // The two arrays are matched by index: each index holds the German and the English word
        // for one label.
        Language.deutsch = new[] { "Einstellungen", "Benutzername", "Vollbild" };
        Language.english = new[] { "Settings", "Username", "Fullscreen" };
        // ToArray runs Label at once, so the three labels sit in the list right after
        // ScrollViewContent. Index 2 creates an object named label_Fullscreen showing Vollbild;
        // english must be set first because Label reads it.
        Language.texts = Language.deutsch.Select(Label).ToArray();
        Settings.IF_Username = Add<TMP_InputField>("IF_Username", 2);
        Settings.bt_Permissions_Basic = Add<Button>("bt_Permissions_Basic", 2);
        Settings.bt_Permissions_School = Add<Button>("bt_Permissions_School", 2);
        Settings.bt_Permissions_Class = Add<Button>("bt_Permissions_Class", 2);
        Settings.txt_Password_School = Add<TextMeshProUGUI>("txt_Password_School", 2);
        Settings.IF_PermissionsSchoolPassword = Add<TMP_InputField>("IF_PermissionsSchoolPassword", 2);
        Settings.IF_PermissionsSchoolPassword_textfield = Add<TextMeshProUGUI>("IF_PermissionsSchoolPassword_textfield", 3);
        Settings.txt_Password_Class = Add<TextMeshProUGUI>("txt_Password_Class", 2);
        Settings.IF_PermissionsClassPassword = Add<TMP_InputField>("IF_PermissionsClassPassword", 2);
        Settings.IF_PermissionsClassPassword_textfield = Add<TextMeshProUGUI>("IF_PermissionsClassPassword_textfield", 3);
        Settings.txt_Subtitle_Klasse = Add<TextMeshProUGUI>("txt_Subtitle_Klasse", 2);
        Settings.IF_Klasse = Add<TMP_InputField>("IF_Klasse", 2);
        Settings.txt_rolle = Add<TextMeshProUGUI>("txt_rolle", 2);
        Settings.bt_Appearance_Light = Add<Button>("bt_Appearance_Light", 2);
        Settings.bt_Appearance_Dark = Add<Button>("bt_Appearance_Dark", 2);
        Settings.bt_Language_Deutsch = Add<Button>("bt_Language_Deutsch", 2);
        Settings.bt_Language_English = Add<Button>("bt_Language_English", 2);
        // animated gives the toggle an Animator, on which the typed animation events set their
        // flags.
        Settings.toggle_Fullscreen = Add<Toggle>("toggle_Fullscreen", 2, animated: true);
        Settings.toggle_Autostart = Add<Toggle>("toggle_Autostart", 2, animated: true);
        Settings.txt_Error = Add<TextMeshProUGUI>("txt_Error", 2);
    }

    // What the engine does on load.
    public void Load()
    {
        // Awake is looked up as a non-public instance method, so a public Awake would not be
        // found, and a manager without one is skipped by the null check. Each call is wrapped
        // separately, so an Awake that throws is logged and the remaining managers still load.
        foreach (MonoBehaviour manager in managers.Values)
            Run(() => manager.GetType().GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(manager, null));
    }

    // One typed UI event: `TARGET MEMBER [VALUE]` or `show`.
    public void Handle(string line)
    {
        // Checked before splitting, so show works with surrounding spaces; any other line with
        // fewer than two words is ignored.
        if (line.Trim() == "show")
        {
            Console.Write(Show());
            return;
        }
        // At most three parts, so the value keeps its spaces: SettingsManager.IF_Username text new
        // name sets the field's text property to "new name".
        string[] parts = line.Split(' ', 3);
        if (parts.Length < 2)
            return;
        // A missing value becomes "", which a string member takes as is; other types fail to
        // convert, and Run logs that failure.
        string value = parts.Length > 2 ? parts[2] : "";
        Run(() =>
        {
            // Resolve, Convert and the invocation all run inside Run, so an unknown name or a bad
            // value prints the exception's type and message instead of ending the read loop.
            object target = Resolve(parts[0]);
            Type type = target.GetType();
            // Public methods are tried before fields, then properties. A method receives either no
            // argument or its first parameter converted from the value.
            if (type.GetMethod(parts[1]) is { } method)
            {
                ParameterInfo[] parameters = method.GetParameters();
                method.Invoke(target, parameters.Length == 0 ? null : new[] { Convert(value, parameters[0].ParameterType) });
            }
            else if (type.GetField(parts[1]) is { } field)
                field.SetValue(target, Convert(value, field.FieldType));
            else if (type.GetProperty(parts[1]) is { } property)
                property.SetValue(target, Convert(value, property.PropertyType));
            else
                throw new MissingMemberException(type.Name, parts[1]);
        });
    }

    // The scene as a person would see it.
    public string Show()
    {
        // Each object gives one line: indent, name, then only the parts that apply. An input field
        // at depth 2 prints as four spaces, its name, [its text] and enabled.
        var text = new StringBuilder();
        foreach (var (depth, gameObject) in objects)
        {
            text.Append(new string(' ', depth * 2)).Append(gameObject.name);
            if (!gameObject.activeSelf)
                text.Append(" (hidden)");
            if (gameObject.GetComponent<TextMeshProUGUI>() is { } label)
                text.Append($" \"{label.text.Replace("\n", "\\n")}\"");
            if (gameObject.GetComponent<TMP_InputField>() is { } field)
                text.Append($" [{field.text}]");
            if (gameObject.GetComponent<Toggle>() is { } toggle)
                text.Append(toggle.isOn ? " on" : " off");
            // Buttons, toggles and input fields are all Selectable, so each shows its enabled
            // state and, when set, its sprite and a color other than white.
            if (gameObject.GetComponent<Selectable>() is { } selectable)
            {
                text.Append(selectable.enabled ? " enabled" : " disabled");
                if (selectable.image.sprite != null)
                    text.Append(" sprite=" + selectable.image.sprite.name);
                if (selectable.image.color != Color.white)
                    text.Append(" color=" + selectable.image.color);
            }
            if (gameObject.GetComponent<Animator>() is { } animator)
                text.Append(" animator:").AppendJoin(',', new[] { "PlayAnimation", "MouseEnter", "on" }.Where(animator.GetBool));
            text.AppendLine();
        }
        // Ends with the window size last passed to Screen.SetResolution, for example window
        // 1920x1080 full screen.
        return text.AppendLine($"window {Screen.width}x{Screen.height}" + (Screen.fullScreen ? " full screen" : "")).ToString();
    }

    T Manager<T>(GameObject managerObject) where T : MonoBehaviour, new()
    {
        var manager = managerObject.AddComponent<T>();
        // Indexing overwrites, so a second manager of the same class would replace the first in
        // every lookup.
        managers[typeof(T).Name] = manager;
        return manager;
    }

    /// <summary>
    /// depth only indents Show's output and parents nothing, so SetActive on a screen leaves its
    /// children's activeSelf as it was.
    /// </summary>
    GameObject Add(string name, int depth)
    {
        var gameObject = new GameObject(name);
        objects.Add((depth, gameObject));
        return gameObject;
    }

    T Add<T>(string name, int depth = 1, bool animated = false) where T : Component, new()
    {
        GameObject gameObject = Add(name, depth);
        // The Animator sits on the same object as T, so GetComponent<Animator> on that object
        // finds it and Show reports its flags.
        if (animated)
            gameObject.AddComponent<Animator>();
        return gameObject.AddComponent<T>();
    }

    TextMeshProUGUI Label(string text, int index)
    {
        // The object's name comes from the English word at the same index, whatever language the
        // text starts in.
        var label = Add<TextMeshProUGUI>("label_" + Language.english[index], 2);
        label.text = text;
        return label;
    }

    // A manager by its class name, then its fields: `SettingsManager.IF_Username`.
    object Resolve(string path)
    {
        // After the first segment only public fields are followed. A name that is not a field
        // throws MissingFieldException, and an unknown manager throws from the dictionary; Run
        // catches both.
        string[] names = path.Split('.');
        object target = managers[names[0]];
        foreach (string name in names.Skip(1))
            target = (target.GetType().GetField(name) ?? throw new MissingFieldException(target.GetType().Name, name)).GetValue(target);
        return target;
    }

    // A component is given by the path of an object that carries it, as the inspector takes a dragged object.
    object Convert(string value, Type type)
    {
        // Three cases in order: strings pass through, components come from an object path, and
        // everything else goes through ChangeType with the invariant culture, turning 1 into an
        // int or true into a bool.
        if (type == typeof(string))
            return value;
        if (typeof(Component).IsAssignableFrom(type))
            return ((Component)Resolve(value)).gameObject.GetComponent(type);
        return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }

    // An exception from a handler is logged and the program goes on, as the engine does.
    static void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            // A method invoked by reflection has its exception wrapped in
            // TargetInvocationException, so the inner one is printed to show the handler's own
            // error.
            Exception cause = e is TargetInvocationException ? e.InnerException : e;
            Console.WriteLine($"{cause.GetType().Name}: {cause.Message}");
        }
    }
}
