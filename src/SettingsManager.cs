/*
 * Edits an existing account from the settings screen. SetUpSettingsScreen loads the stored values
 * into the form and marks the current choices by disabling their buttons. The setters in
 * SettingsVars record new picks in private fields. SaveSettings validates those picks, rewrites
 * the whole account through AccountManager.CreateJson and then applies the language. These pending
 * fields are separate from AccountManager's and are seeded from config.json in Awake.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    public AccountManager accountManager;
    public LanguageManager languageManager;

    //Screens
    public GameObject settingsScreen;
    public GameObject mainmenuScreen;
    public GameObject DateTimeSubScreen;

    //InitFeild-Passwords

    //School
    public TMP_InputField IF_PermissionsSchoolPassword;
    public TextMeshProUGUI IF_PermissionsSchoolPassword_textfield;

    //Class
    public TMP_InputField IF_PermissionsClassPassword;
    public TextMeshProUGUI IF_PermissionsClassPassword_textfield;
    public TMP_InputField IF_Klasse;
    public TextMeshProUGUI txt_rolle;

    public TextMeshProUGUI txt_Error;

    /// <summary>
    /// SaveSettings writes these as they stand. Without the seeding in Awake, untouched settings
    /// would be saved as enum defaults: lightmode, basic, deutsch and false.
    /// </summary>
    AccountManager.AppearanceMode currentAppearanceMode;
    AccountManager.PermissionState currentPermissionState;
    AccountManager.Languages currentLanguage;
    bool currentlyFullscreen;
    bool currentlyAutoStart;

    //Data Manager Buttons
    public Button bt_Permissions_Basic;
    public Button bt_Permissions_School;
    public Button bt_Permissions_Class;
    public Button bt_Appearance_Light;
    public Button bt_Appearance_Dark;
    public Button bt_Language_Deutsch;
    public Button bt_Language_English;

    //Data InputFeilds
    public TMP_InputField IF_Username;
    public TextMeshProUGUI txt_Password_School;
    public TextMeshProUGUI txt_Password_Class;

    //Subtitles
    public TextMeshProUGUI txt_Subtitle_Klasse;

    //Toggles
    public Toggle toggle_Fullscreen;
    public Toggle toggle_Autostart;

    //Scroll-View-Content
    public RectTransform ScrollViewContent;

    /// <summary>
    /// Without a config file the fields keep their defaults. SetUpSettingsScreen calls this again
    /// so the fields match the latest save.
    /// </summary>
    void Awake()
    {
        if (File.Exists(AccountManager.path()))
        {
            //Get Default-Settings from config.json on Start
            currentAppearanceMode = (AccountManager.AppearanceMode)AccountManager.GetJson().appearance;
            currentPermissionState = (AccountManager.PermissionState)AccountManager.GetJson().permissionState;
            currentLanguage = (AccountManager.GetJson().language);
            currentlyFullscreen = AccountManager.GetJson().fullScreen;
            currentlyAutoStart = AccountManager.GetJson().autoStart;

        }
    }

    #region SettingsVars
    public void SetAppearanceMode(int mode)
    {
        currentAppearanceMode = (AccountManager.AppearanceMode)mode;

    }
    public void SetPermissionState(int mode)
    {
        currentPermissionState = (AccountManager.PermissionState)mode;
    }
    public void SetLanguage(int mode)
    {
        currentLanguage = (AccountManager.Languages)mode;
    }
    public void SetFullScreen(bool fullscreen)
    {
        currentlyFullscreen = fullscreen;
    }
    public void SetAutostart(bool autostart)
    {
        currentlyAutoStart = autostart;
    }
    #endregion

    public void SaveSettings()
    {
        //Passwords
        if ((int)currentPermissionState > AccountManager.GetJson().permissionState)
        {
            if (currentPermissionState == AccountManager.PermissionState.school && IF_PermissionsSchoolPassword.text != AccountManager.permissionSchoolPassword)
            {
                SetSavingError("Falsches Passwort", "Wrong Password");
                return;
            }
            if (currentPermissionState == AccountManager.PermissionState.klasse && IF_PermissionsClassPassword.text != AccountManager.permissionClasslPassword)
            {
                SetSavingError("Falsches Passwort", "Wrong Password");
                return;
            }
        }


        //Name
        if (IF_Username.text.Length < 2)
        {
            SetSavingError("Dein Benutzername ist zu kurz", "Your username is to short");
            return;
        }

        //Fullscreen
        if (currentlyFullscreen)
        {
            Screen.SetResolution(1920, 1080, true);
            DateTimeSubScreen.SetActive(true);
        }
        else
        {
            Screen.SetResolution(960, 540, false);
            DateTimeSubScreen.SetActive(false);
        }

        mainmenuScreen.SetActive(true);
        settingsScreen.SetActive(false);
        // Rewrites the whole file, including the class text from IF_Klasse, and refreshes the
        // feature buttons through MainManager.LoadSettings.
        accountManager.CreateJson(IF_Username.text, currentPermissionState, currentAppearanceMode, IF_Klasse.text, currentLanguage, currentlyFullscreen, currentlyAutoStart);
        // The language is applied from the pending choice just saved.
        languageManager.setLanguage(currentLanguage);
    }

    public void SetUpSettingsScreen()
    {
        //Get JSON
        AccountManager.AccountData _account = AccountManager.GetJson();
        // Re-seeding the pending fields from the file discards any picks that were left unsaved on
        // an earlier visit.
        Awake();

        ScrollViewContent.localPosition = new Vector3(0, 0);

        //Set all Buttons and Inputfields to be enabled
        #region SetUpData

        //Rights
        bt_Permissions_Basic.enabled = true;
        bt_Permissions_School.enabled = true;
        bt_Permissions_Class.enabled = true;

        //Appearance
        bt_Appearance_Light.enabled = true;
        bt_Appearance_Dark.enabled = true;

        //Language
        bt_Language_Deutsch.enabled = true;
        bt_Language_English.enabled = true;

        //InitFeild-Passwort
        txt_Password_School.gameObject.SetActive(false);
        txt_Password_Class.gameObject.SetActive(false);
        // The password fields start empty and non-interactive and are re-enabled below according
        // to the stored level.
        IF_PermissionsSchoolPassword.text = "";
        IF_PermissionsClassPassword.text = "";
        IF_PermissionsSchoolPassword.enabled = false;
        IF_PermissionsClassPassword.enabled = false;

        //Color
        IF_PermissionsSchoolPassword.image.color = Color.white;
        IF_PermissionsClassPassword.image.color = Color.white;

        //Subtitles
        txt_Subtitle_Klasse.gameObject.SetActive(false);

        txt_Error.text = "";

        #endregion

        //Text
        IF_Username.text = _account.username;
        IF_Klasse.text = _account.klasse;

        //Toggle
        toggle_Fullscreen.isOn = _account.fullScreen;
        toggle_Autostart.isOn = _account.autoStart;

        //Set Mode Button
        if (_account.appearance == 0)
        {
            bt_Appearance_Light.enabled = false;
        }
        else if (_account.appearance == 1)
        {
            bt_Appearance_Dark.enabled = false;
        }

        //Set Permission Button
        if (_account.permissionState == 0)
        {
            bt_Permissions_Basic.enabled = false;
            IF_PermissionsSchoolPassword.enabled = true;
            IF_PermissionsClassPassword.enabled = true;
            txt_Subtitle_Klasse.gameObject.SetActive(false);
        }
        else if (_account.permissionState == 1)
        {
            bt_Permissions_School.enabled = false;
            txt_Password_School.gameObject.SetActive(true);
            txt_Subtitle_Klasse.gameObject.SetActive(true);
            IF_PermissionsSchoolPassword.enabled = true;
            IF_PermissionsSchoolPassword.text = AccountManager.permissionSchoolPassword;
        }
        else if (_account.permissionState == 2)
        {
            bt_Permissions_Class.enabled = false;
            txt_Password_Class.gameObject.SetActive(true);
            txt_Subtitle_Klasse.gameObject.SetActive(true);
            IF_PermissionsSchoolPassword.image.color = new(0, 0, 0, 0.196f);
            IF_PermissionsClassPassword.image.color = new(0, 0, 0, 0.196f);
        }

        //Set Language Button
        if (_account.language == AccountManager.Languages.deutsch)
        {
            bt_Language_Deutsch.enabled = false;
        }
        else if (_account.language == AccountManager.Languages.english)
        {
            bt_Language_English.enabled = false;
        }
    }

    /// <summary>
    /// The message language follows the saved language in config.json, not the pending choice.
    /// </summary>
    private void SetSavingError(string deutsch, string english)
    {
        if (AccountManager.GetJson().language == AccountManager.Languages.english)
        {
            txt_Error.text = english;
        }
        else if (AccountManager.GetJson().language == AccountManager.Languages.deutsch)
        {
            txt_Error.text = deutsch;
        }
    }
}
