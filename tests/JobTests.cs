// One short test a job of ../shared/PROJECT.md, through the start's own scene. The engine's state is static,
// so the tests run one at a time.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its scene through the start's Scene class on a fresh temporary folder. It then
/// checks the managers' fields, the files they write and the static Screen and Application state.
/// Because that state is static, a later Start in the same test replaces Application.dataPath, and
/// the assertions read it only for the newest scene.
/// </summary>
public class JobTests
{
    // A scene on a data folder of its own, its update check served from a folder through a file: address.
    static Scene Start(string config = null, string servedVersion = Scene.Version)
    {
        // A new temporary root on every call, so no config or version file carries over from
        // another scene.
        string root = Directory.CreateTempSubdirectory().FullName;
        // The data folder sits inside a folder named SchoolApp-Data, the install folder name that
        // the update check strips.
        string dataPath = Path.Combine(root, "SchoolApp-Data", "Data");
        Directory.CreateDirectory(dataPath);
        // The served tree holds Data/version.txt for the version and archive/refs/heads/Data.zip
        // for the archive, whose content is just the word archive so that a download can be
        // recognised.
        Directory.CreateDirectory(Path.Combine(root, "updates", "Data"));
        Directory.CreateDirectory(Path.Combine(root, "updates", "archive", "refs", "heads"));
        File.WriteAllText(Path.Combine(root, "updates", "Data", "version.txt"), servedVersion);
        File.WriteAllText(Path.Combine(root, "updates", "archive", "refs", "heads", "Data.zip"), "archive");
        // Without a config the scene loads as a first start; with one it loads as a returning
        // account.
        if (config != null)
            File.WriteAllText(Path.Combine(dataPath, "config.json"), config);
        // The served folder becomes a file: URI ending in a slash, in the same form as the start's
        // default server address.
        var scene = new Scene(new Uri(Path.Combine(root, "updates")).AbsoluteUri + "/", dataPath);
        // Load runs the managers' Awake, so each test sees the scene after loading, update check
        // included.
        scene.Load();
        return scene;
    }

    /// <summary>
    /// Enums are written as numbers, as JsonUtility writes them; only permission and full screen
    /// vary, and the doubled braces are literal braces in the interpolated string.
    /// </summary>
    static string Config(int permission, bool fullScreen) =>
        $"{{\"username\":\"Max\",\"permissionState\":{permission},\"appearance\":0,\"klasse\":\"5a\",\"language\":0,\"fullScreen\":{(fullScreen ? "true" : "false")},\"autoStart\":false}}";

    [Fact]
    public void UpdateCheckDownloadsTheArchiveOnlyWhenTheServedVersionIsNewer()
    {
        // A served version different from Scene.Version; the archive is expected to be downloaded.
        Start(servedVersion: "1 0 1");
        // Removing SchoolApp-Data from the data path gives the archive's place beside the install
        // folder: root/SchoolApp-Data/Data becomes root//Data, the same file as root/Data.
        string archive = Application.dataPath.Replace("SchoolApp-Data", null);
        Assert.Equal("archive", File.ReadAllText(archive));

        // A second start on a new root with an equal version: no archive is expected there, and
        // the served version is expected to be stored as version.txt in the data folder.
        Start(servedVersion: Scene.Version);
        Assert.False(File.Exists(Application.dataPath.Replace("SchoolApp-Data", null)));
        Assert.Equal(Scene.Version, File.ReadAllText(Application.dataPath + "/version.txt"));

        // Nothing is served at this address, so the check fails; load is still expected to go on
        // and show the welcome screen, because that data folder has no config.
        var offline = new Scene("file:///nowhere/", Application.dataPath);
        offline.Load();
        Assert.True(offline.Account.welcomeScreen.activeSelf && !offline.Main.mainMenuScreen.activeSelf);
    }

    [Fact]
    public async Task FirstStartShowsTheWelcomeScreenAndPlaysTheTitleFor3Seconds()
    {
        Scene scene = Start();
        Assert.True(scene.Account.welcomeScreen.activeSelf);
        Assert.False(scene.Main.mainMenuScreen.activeSelf);
        Assert.False(scene.Account.bt_PermissionsBasic.enabled);
        Assert.False(scene.Account.bt_lightmode.enabled);
        // A first start is expected to use a 960x540 window.
        Assert.Equal((960, 540, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(scene.Account.welcomeScreenTitleAnimator.GetBool("PlayAnimation"));
        // Waits past the three seconds with some margin; the flag is cleared from another thread,
        // which the Animator's concurrent dictionary allows.
        await Task.Delay(3500);
        Assert.False(scene.Account.welcomeScreenTitleAnimator.GetBool("PlayAnimation"));
    }

    [Fact]
    public void ReturningStartShowsTheMainMenuByPermissionAndFullScreen()
    {
        // Permission 2 with full screen: both feature buttons enabled, the clock sub-screen
        // visible and a 1920x1080 full-screen window.
        Scene scene = Start(Config(2, true));
        Assert.True(scene.Main.mainMenuScreen.activeSelf);
        Assert.False(scene.Main.welcomeScreen.activeSelf);
        Assert.Equal("Max", scene.Main.txt_username.text);
        Assert.True(scene.Main.bt_vertretungsplan.enabled && scene.Main.bt_schoolcalendar.enabled);
        Assert.Equal("schoolcalendar_enabled", scene.Main.bt_schoolcalendar.image.sprite.name);
        Assert.True(scene.Main.datetimeSubScreenScreen.activeSelf);
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));

        // Permission 1 in a window: only the first feature button is enabled, with its enabled
        // sprite, and the clock stays hidden.
        scene = Start(Config(1, false));
        Assert.True(scene.Main.bt_vertretungsplan.enabled);
        Assert.Equal("vertretungsplan_enabled", scene.Main.bt_vertretungsplan.image.sprite.name);
        Assert.False(scene.Main.bt_schoolcalendar.enabled);
        Assert.Equal("schoolcalendar_disabled", scene.Main.bt_schoolcalendar.image.sprite.name);
        Assert.False(scene.Main.datetimeSubScreenScreen.activeSelf);
        Assert.Equal((960, 540, false), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void ClockShowsTheTimeAndTheLongDate()
    {
        Scene scene = Start(Config(0, false));
        // The expected text is the short time, a newline and the long date, both in the current
        // culture.
        Assert.Equal(DateTime.Now.ToShortTimeString() + "\n" + DateTime.Today.ToLongDateString(), scene.Main.txt_datetime.text);
    }

    [Fact]
    public void CreateAccountRefusesWrongPasswordsAndShortNamesThenWritesTheConfig()
    {
        Scene scene = Start();
        AccountManager account = scene.Account;
        account.SetUsername("Max");
        // Permission 2 asks for the class password, so the school password typed into the class
        // field must be refused.
        account.SetPermissionState(2);
        account.IF_PermissionsClassPassword.text = AccountManager.permissionSchoolPassword;
        account.CreateAccount();
        Assert.Equal("Falsches Passwort!", account.txt_error.text);
        account.SetPermissionState(1);
        account.IF_PermissionsSchoolPassword.text = "falsch";
        account.CreateAccount();
        Assert.Equal("Falsches Passwort!", account.txt_error.text);
        account.IF_PermissionsSchoolPassword.text = AccountManager.permissionSchoolPassword;
        // The password is now right, so only the one-letter name is left to refuse; no config may
        // be written, and the welcome screen stays.
        account.SetUsername("M");
        account.CreateAccount();
        Assert.Equal("Benutzername zu kurz!", account.txt_error.text);
        Assert.False(File.Exists(AccountManager.path()));
        Assert.True(account.welcomeScreen.activeSelf);

        account.SetUsername("Max");
        account.SetAppearanceMode(1);
        account.SetLanguage(1);
        // These two take no value, so one call each turns full screen and autostart from off to
        // on, as the expected true values show.
        account.SetFullscreen();
        account.SetAutostart();
        account.IF_class.text = "5a";
        account.CreateAccount();
        // The JSON written by CreateAccount is read back to check that every chosen value reached
        // the file.
        AccountManager.AccountData data = AccountManager.GetJson();
        Assert.Equal(("Max", 1, 1, "5a", AccountManager.Languages.english, true, true),
            (data.username, data.permissionState, data.appearance, data.klasse, data.language, data.fullScreen, data.autoStart));
        Assert.False(account.welcomeScreen.activeSelf);
        Assert.True(account.mainMenuScreen.activeSelf);
        Assert.Equal("Max", scene.Main.txt_username.text);
        Assert.True(scene.Main.bt_vertretungsplan.enabled);
        Assert.Equal("vertretungsplan_enabled", scene.Main.bt_vertretungsplan.image.sprite.name);
    }

    [Fact]
    public void DeleteAccountShowsTheWelcomeScreenForABasicAccount()
    {
        Scene scene = Start();
        AccountManager account = scene.Account;
        account.SetUsername("Max");
        account.SetPermissionState(2);
        account.SetAppearanceMode(1);
        // Class permission with the class password, plus appearance 1, so the later check shows
        // these choices do not survive deletion.
        account.IF_PermissionsClassPassword.text = AccountManager.permissionClasslPassword;
        account.CreateAccount();
        // Opened by hand, so that DeleteAccount can be seen closing it.
        account.settingsScreen.SetActive(true);

        account.DeleteAccount();
        Assert.False(File.Exists(AccountManager.path()));
        Assert.False(account.settingsScreen.activeSelf);
        Assert.True(account.welcomeScreen.activeSelf);

        // After deletion the welcome choices are back to their defaults: a new account made
        // without a password gets permission 0 and appearance 0.
        account.SetUsername("Eva");
        account.CreateAccount();
        Assert.Equal((0, 0), (AccountManager.GetJson().permissionState, AccountManager.GetJson().appearance));
    }

    [Fact]
    public void OpenSettingsFillsTheScreenFromTheConfig()
    {
        Scene scene = Start(Config(0, true));
        SettingsManager settings = scene.Settings;
        // Fills the screen from config.json; for each setting, the button of the current choice is
        // disabled, so only the other one can be picked.
        settings.SetUpSettingsScreen();
        Assert.Equal(("Max", "5a", true, false),
            (settings.IF_Username.text, settings.IF_Klasse.text, settings.toggle_Fullscreen.isOn, settings.toggle_Autostart.isOn));
        Assert.False(settings.bt_Permissions_Basic.enabled || settings.bt_Appearance_Light.enabled || settings.bt_Language_Deutsch.enabled);
        Assert.True(settings.bt_Permissions_Class.enabled && settings.bt_Appearance_Dark.enabled && settings.bt_Language_English.enabled);
        Assert.True(settings.IF_PermissionsSchoolPassword.enabled && settings.IF_PermissionsClassPassword.enabled);
        Assert.Equal("", settings.IF_PermissionsSchoolPassword.text);

        // Changes appearance and language to 1 in the JSON text, so in each row the other button
        // is the one left enabled.
        scene = Start(Config(2, false).Replace("\"appearance\":0", "\"appearance\":1").Replace("\"language\":0", "\"language\":1"));
        settings = scene.Settings;
        settings.SetUpSettingsScreen();
        Assert.False(settings.bt_Permissions_Class.enabled || settings.bt_Appearance_Dark.enabled || settings.bt_Language_English.enabled);
        Assert.True(settings.bt_Permissions_Basic.enabled && settings.bt_Appearance_Light.enabled && settings.bt_Language_Deutsch.enabled);
        // With class permission, the class password label shows while its field is disabled and
        // tinted. The tint must match exactly, because Color compares its floats by value.
        Assert.True(settings.txt_Password_Class.gameObject.activeSelf);
        Assert.False(settings.txt_Password_School.gameObject.activeSelf || settings.IF_PermissionsClassPassword.enabled);
        Assert.Equal(new Color(0, 0, 0, 0.196f), settings.IF_PermissionsClassPassword.image.color);
    }

    [Fact]
    public void SaveSettingsChecksPermissionAndNameThenWritesAndSwitchesLanguage()
    {
        Scene scene = Start();
        scene.Account.SetUsername("Max");
        scene.Account.SetPermissionState(1);
        scene.Account.IF_PermissionsSchoolPassword.text = AccountManager.permissionSchoolPassword;
        scene.Account.CreateAccount();
        SettingsManager settings = scene.Settings;
        settings.SetUpSettingsScreen();
        // Raising the account to class permission without the class password must fail.
        settings.SetPermissionState(2);
        settings.SaveSettings();
        Assert.Equal("Falsches Passwort", settings.txt_Error.text);
        // Setting up again reloads permission 1 from the config, so the next save can fail only on
        // the name.
        settings.SetUpSettingsScreen();
        settings.IF_Username.text = "M";
        settings.SaveSettings();
        Assert.Equal("Dein Benutzername ist zu kurz", settings.txt_Error.text);

        settings.IF_Username.text = "Moritz";
        // The language switch applies on save: afterwards all labels show the English strings, and
        // the next error message is in English.
        settings.SetLanguage(1);
        settings.SetFullScreen(true);
        settings.SaveSettings();
        AccountManager.AccountData data = AccountManager.GetJson();
        Assert.Equal(("Moritz", 1, AccountManager.Languages.english, true), (data.username, data.permissionState, data.language, data.fullScreen));
        Assert.True(settings.mainmenuScreen.activeSelf);
        Assert.False(settings.settingsScreen.activeSelf);
        Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(scene.Language.english, Array.ConvertAll(scene.Language.texts, text => text.text));

        settings.SetUpSettingsScreen();
        settings.SetPermissionState(2);
        settings.SaveSettings();
        Assert.Equal("Wrong Password", settings.txt_Error.text);
    }

    [Fact]
    public void TypedEventsDriveTheAnimators()
    {
        // Typed events go through Handle, just as the start feeds it lines from standard input.
        Scene scene = Start(Config(0, false));
        Animator button = scene.Main.bt_vertretungsplan.gameObject.GetComponent<Animator>();
        // The argument names the button's field; Convert then fetches the component the method
        // needs from the button's object.
        scene.Handle("UiAnimationManager MouseEnter MainManager.bt_vertretungsplan");
        Assert.True(button.GetBool("MouseEnter"));
        scene.Handle("UiAnimationManager MouseExit MainManager.bt_vertretungsplan");
        Assert.False(button.GetBool("MouseEnter"));

        Animator toggle = scene.Settings.toggle_Fullscreen.gameObject.GetComponent<Animator>();
        // The switch state is a static field, so it keeps its value across scenes in the same run
        // and is read before the flips.
        bool wasOn = UiAnimationManager.ToggleFullscreen_Switch_is_on;
        // Each event flips the static state and sets the Animator's on flag to match, so two
        // events return both to the starting value.
        scene.Handle("UiAnimationManager ToggleFullscren_SwitchOn SettingsManager.toggle_Fullscreen");
        Assert.Equal(!wasOn, toggle.GetBool("on"));
        scene.Handle("UiAnimationManager ToggleFullscren_SwitchOn SettingsManager.toggle_Fullscreen");
        Assert.Equal(wasOn, toggle.GetBool("on"));
        Assert.Equal(wasOn, UiAnimationManager.ToggleFullscreen_Switch_is_on);
    }

    [Fact]
    public void QuitEndsTheStart()
    {
        string dataPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "SchoolApp-Data", "Data");
        // Runs the built start in a process of its own, because a quit ends the whole process and
        // would otherwise end the test runner. The data folder does not exist yet.
        var start = Process.Start(new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "Start.dll"), "file:///nowhere/", dataPath]) { RedirectStandardInput = true, RedirectStandardOutput = true });
        start.StandardInput.WriteLine("MainManager Quit");
        // Exiting within 30 seconds shows that the quit event ended the process; the folder shows
        // the start ran as far as creating it.
        Assert.True(start.WaitForExit(30000));
        Assert.True(Directory.Exists(dataPath));
    }
}
