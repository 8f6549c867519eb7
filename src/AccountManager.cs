/*
 * Handles first-run account creation and stores the account as pretty-printed JSON in config.json
 * under the application data folder. UI callbacks in the Vars region fill the current* fields.
 * CreateAccount checks the password for the chosen permission level and the username length, then
 * CreateJson writes the file and has MainManager reapply the settings. GetJson is static, so other
 * managers read the same file directly. DeleteAccount removes the file and rebuilds the welcome
 * screen with its defaults and a timed title animation.
 */
using System.IO;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AccountManager : MonoBehaviour
{
    // Main
    public MainManager mainManager;
    public Animator welcomeScreenTitleAnimator;
    public GameObject mainMenuScreen;
    public GameObject welcomeScreen;
    public GameObject settingsScreen;

    //BUttons
    public Button bt_PermissionsBasic;
    public Button bt_PermissionsSchool;
    public Button bt_PermissionsClass;
    public Button bt_lightmode;
    public Button bt_darkmode;

    //InputFeilds
    public TMP_InputField IF_PermissionsSchoolPassword;
    public TMP_InputField IF_PermissionsClassPassword;
    public TMP_InputField IF_class;

    //Text
    public TextMeshProUGUI txt_error;

    //Data
    [HideInInspector]
    public string currentUsername;

    [HideInInspector]
    public AppearanceMode currentAppearanceMode;

    [HideInInspector]
    public PermissionState currentPermissionState;

    [HideInInspector]
    public Languages currentLanguage;

    [HideInInspector]
    public bool currentFullscreen;

    [HideInInspector]
    public bool currentAutostart;

    //IntroAnimation
    public GameObject scroll_view_content;

    //Text
    public TextMeshProUGUI txt_subtitle_class;

    //Passwords

    public static string permissionSchoolPassword = "<SCHOOL_PASSWORD>";
    public static string permissionClasslPassword = "<CLASS_PASSWORD>";

    /// <summary>
    /// Every read and write of the account uses this path, and the other managers treat the file's
    /// existence as "an account exists".
    /// </summary>
    public static string path()
    {
        return Application.dataPath + "/config.json";
    }

    /// <summary>
    /// Replaces any existing file with a new AccountData. Permission and appearance are cast to
    /// int, so school is stored as 1 and darkmode as 1.
    /// </summary>
    public void CreateJson(string username = "user", PermissionState permissionState = PermissionState.basic, AppearanceMode appearanceMode = AppearanceMode.lightmode, string klasse = "", Languages language = Languages.deutsch, bool fullScreen = false, bool autoStart = false)
    {
        StreamWriter writer = new StreamWriter(path());
        AccountData _accountData = new AccountData()
        {
            username = username,
            permissionState = (int)permissionState,
            appearance = (int)appearanceMode,
            klasse = klasse,
            language = language,
            fullScreen = fullScreen,
            autoStart = autoStart
        };
        writer.WriteLine(JsonUtility.ToJson(_accountData, true));
        // The writer must be closed before LoadSettings, because LoadSettings reopens this same
        // file through GetJson and must see the new content.
        writer.Close();

        mainManager.LoadSettings();
    }

    /// <summary>
    /// Reads and parses the whole file on every call. A missing file makes StreamReader throw,
    /// which is why the Awake methods check File.Exists first.
    /// </summary>
    public static AccountData GetJson()
    {
        StreamReader reader = new StreamReader(path());
        AccountData account = JsonUtility.FromJson<AccountData>(reader.ReadToEnd());
        reader.Close();
        return account;
    }

    /// <summary>
    /// The checks run in order: the password for the selected level, then the username. The first
    /// failure shows a German message and returns without writing. For example, basic with the name
    /// "A" skips both password checks and shows "Benutzername zu kurz!".
    /// </summary>
    public void CreateAccount()
    {
        if (currentPermissionState == PermissionState.school && IF_PermissionsSchoolPassword.text != permissionSchoolPassword)
        {
            print("PW");
            SetSavingError("Falsches Passwort!");
            return;
        }
        if (currentPermissionState == PermissionState.klasse && IF_PermissionsClassPassword.text != permissionClasslPassword)
        {
            print("PW");
            SetSavingError("Falsches Passwort!");
            return;
        }
        if (currentUsername.Length < 2)
        {
            print("username");
            SetSavingError("Benutzername zu kurz!");
            return;
        }
        // The class text is taken from IF_class whatever the permission level, so a basic account
        // can also store one.
        CreateJson(currentUsername, currentPermissionState, currentAppearanceMode, IF_class.text, currentLanguage, currentFullscreen, currentAutostart);

        welcomeScreen.SetActive(false);
        mainMenuScreen.SetActive(true);
        mainManager.LoadSettings();

    }

    /// <summary>
    /// SetUpWelcomeScreen is started without awaiting, so this returns while the title animation is
    /// still running.
    /// </summary>
    public void DeleteAccount()
    {
        File.Delete(path());
        settingsScreen.SetActive(false);
        SetUpWelcomeScreen();
    }

    /// <summary>
    /// Resets the pending choice to basic and lightmode. It mirrors that choice on the buttons: the
    /// button of the chosen option is disabled so it reads as selected, and the others stay
    /// clickable.
    /// </summary>
    public async Task SetUpWelcomeScreen()
    {
        welcomeScreen.SetActive(true);

        txt_error.text = "";

        currentPermissionState = PermissionState.basic;
        currentAppearanceMode = AppearanceMode.lightmode;

        bt_PermissionsBasic.enabled = false;
        bt_PermissionsSchool.enabled = true;
        bt_PermissionsClass.enabled = true;
        bt_lightmode.enabled = false;
        bt_darkmode.enabled = true;

        IF_PermissionsClassPassword.gameObject.SetActive(false);
        IF_PermissionsSchoolPassword.gameObject.SetActive(false);
        txt_subtitle_class.gameObject.SetActive(false);
        IF_PermissionsClassPassword.gameObject.SetActive(false);
        IF_PermissionsSchoolPassword.gameObject.SetActive(false);

        // Scrolls the welcome form back to its top.
        scroll_view_content.transform.localPosition = new Vector3(0f, 0f, 0f);


        // The animator sees "PlayAnimation" true for 3000 ms and then false.
        welcomeScreenTitleAnimator.SetBool("PlayAnimation", true);
        await Task.Delay(3000);
        welcomeScreenTitleAnimator.SetBool("PlayAnimation", false);
    }

    #region Vars

    /// <summary>
    /// The UI passes indices that are cast without a range check; for appearance, 0 is lightmode
    /// and 1 is darkmode.
    /// </summary>
    public void SetAppearanceMode(int mode)
    {
        currentAppearanceMode = (AppearanceMode)mode;
    }

    public void SetPermissionState(int mode)
    {
        currentPermissionState = (PermissionState)mode;
    }

    public void SetUsername(string name)
    {
        currentUsername = name;
    }

    public void SetLanguage(int mode)
    {
        currentLanguage = (Languages)mode;
    }

    /// <summary>
    /// This flips the value instead of receiving it, so it must run exactly once per UI change to
    /// stay in step with the toggle.
    /// </summary>
    public void SetFullscreen()
    {
        currentFullscreen = !currentFullscreen;
    }

    public void SetAutostart()
    {
        currentAutostart = !currentAutostart;
    }

    public void SetSavingError(string deutsch)
    {
        txt_error.text = deutsch;
    }

    #endregion

    #region Data
    /// <summary>
    /// JsonUtility serializes these public fields; permissionState and appearance hold the int
    /// values of the enums below.
    /// </summary>
    public class AccountData
    {
        public string username;
        public int permissionState;
        public int appearance;
        public string klasse;
        public Languages language;
        public bool fullScreen;
        public bool autoStart;
    }

    public enum AppearanceMode
    {
        lightmode,
        darkmode
    }
    /// <summary>
    /// The declaration order fixes the stored ints (basic 0, school 1, klasse 2).
    /// MainManager.LoadSettings and SettingsManager.SaveSettings compare against these numbers.
    /// </summary>
    public enum PermissionState
    {
        basic,
        school,
        klasse
    }
    public enum Languages
    {
        deutsch,
        english
    }

    #endregion
}
