/*
 * At startup, shows the main menu with every other screen hidden, checks the update server and
 * starts a clock loop. It then either applies the saved account or, when config.json is missing,
 * opens the welcome screen. LoadSettings turns the stored permission level into enabled feature
 * buttons and sets the window size. It runs from here and from AccountManager.CreateJson after
 * each save. CheckForUpdates compares the space-separated version numbers of the app with a file
 * fetched from the server.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainManager : MonoBehaviour
{
    //Screens
    public GameObject mainMenuScreen;
    public GameObject SchoolcalendarScreen;
    public GameObject vertretungsplanScreen;
    public GameObject settingsScreen;
    public GameObject calculationScreen;
    public GameObject welcomeScreen;
    public GameObject datetimeSubScreenScreen;

    //Elements
    public Button bt_vertretungsplan;
    public Button bt_schoolcalendar;
    public Sprite image_btvetretungsplan_disabled;
    public Sprite image_btschoolcalendar_disabled;
    public Sprite image_btvetretungsplan_enabled;
    public Sprite image_btschoolcalendar_enabled;

    //Texts
    public TextMeshProUGUI txt_username;
    public TextMeshProUGUI txt_datetime;
    public TextMeshProUGUI txt_Role;

    public AccountManager accountManager;

    //Update server
    public string updateServer = "https://updates.example/SchoolApp/";

    private void Awake()
    {
        //Check for updates
        CheckForUpdates();

        //Set up screens
        mainMenuScreen.SetActive(true);
        SchoolcalendarScreen.SetActive(false);
        vertretungsplanScreen.SetActive(false);
        settingsScreen.SetActive(false);
        calculationScreen.SetActive(false);
        welcomeScreen.SetActive(false);
        datetimeSubScreenScreen.SetActive(false);

        // The feature buttons stay off until LoadSettings enables them by permission level.
        bt_vertretungsplan.enabled = false;
        bt_schoolcalendar.enabled = false;

        // The clock loop is not awaited, so Awake carries on while the loop keeps running.
        UpdateDatetime();

        //Welcome-Screen
        if (File.Exists(AccountManager.path()))
        {
            LoadSettings();
            return;
        }

        // With no config, the welcome screen takes over for first-run account creation.
        welcomeScreen.SetActive(true);
        mainMenuScreen.SetActive(false);
        accountManager.SetUpWelcomeScreen();

        // The window size is set here only for first run; otherwise LoadSettings sets it from the
        // fullScreen flag.
        Screen.SetResolution(960, 540, false);
    }

    private async Task UpdateDatetime()
    {
        while (true)
        {
            txt_datetime.text = DateTime.Now.ToShortTimeString() + "\n" + DateTime.Today.ToLongDateString();
            // Waits until the next full minute. At 10:15:42 it waits (60 - 42) * 1000 = 18000 ms,
            // so the text refreshes at 10:16:00.
            await Task.Delay((60 - DateTime.Now.Second) * 1000);
        }
    }

    public void LoadSettings()
    {
        //Reset
        bt_schoolcalendar.enabled = false;
        bt_schoolcalendar.image.sprite = image_btschoolcalendar_disabled;

        bt_vertretungsplan.enabled = false;
        bt_vertretungsplan.image.sprite = image_btvetretungsplan_disabled;


        AccountManager.AccountData _account = AccountManager.GetJson();
        // Level 1 (school) enables only vertretungsplan, level 2 (klasse) enables both buttons,
        // and 0 enables neither.
        if(_account.permissionState == 1)
        {
            bt_vertretungsplan.enabled = true;
            bt_vertretungsplan.image.sprite = image_btvetretungsplan_enabled;
        }
        if (_account.permissionState == 2)
        {
            bt_vertretungsplan.enabled = true;
            bt_vertretungsplan.image.sprite = image_btvetretungsplan_enabled;

            bt_schoolcalendar.enabled = true;
            bt_schoolcalendar.image.sprite = image_btschoolcalendar_enabled;
        }
        txt_username.text = _account.username;

        //Fullscreen
        if (_account.fullScreen)
        {
            Screen.SetResolution(1920, 1080, true);
            datetimeSubScreenScreen.SetActive(true);
        }
        else
        {
            Screen.SetResolution(960, 540, false);
            datetimeSubScreenScreen.SetActive(false);
        }

    }

    public void Quit()
    {
        Application.Quit();
    }

    public void CheckForUpdates()
    {
        using (var client = new WebClient())
        {
            try
            {
                // A WebException on this download counts as an unreachable server, and the app
                // continues without updating.
                client.DownloadFile(updateServer + "Data/version.txt", Application.dataPath + "/version.txt");
            }
            catch (WebException)
            {
                //Server unreachable: start without updating
                return;
            }

            // Both versions are split at spaces and compared part by part as ints from the left.
            // App "1 2 0" against online "1 3 0" matches on 1, then 2 < 3 starts the download. App
            // "1 2 0" against online "1 2" compares only two equal parts and downloads nothing.
            string[] application_version = Application.version.Split(Convert.ToChar(" "));
            string[] online_version = File.ReadAllText(Application.dataPath + "/version.txt").Split(Convert.ToChar(" "));


            for (int i = 0; i < application_version.Length && i < online_version.Length; i++)
            {
                if (int.Parse(application_version[i]) > int.Parse(online_version[i]))
                {
                    break;
                }
                if (int.Parse(application_version[i]) < int.Parse(online_version[i]))
                {
                    // The archive goes to the data path with every "SchoolApp-Data" removed from
                    // it.
                    client.DownloadFile(updateServer + "archive/refs/heads/Data.zip", Application.dataPath.Replace("SchoolApp-Data", null));
                    break;
                }
            }
        }
    }
}
