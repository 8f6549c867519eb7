/*
 * Switches every listed text between German and English. texts, deutsch and english are parallel
 * arrays, so entry i of each string array belongs to texts[i], and both arrays need at least as
 * many entries as texts.
 */
using TMPro;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    public TextMeshProUGUI[] texts;
    public string[] deutsch;
    public string[] english;

    public void setLanguage(AccountManager.Languages language)
    {
        if (language == AccountManager.Languages.deutsch)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].text = deutsch[i];
            }
        }
        else if (language == AccountManager.Languages.english)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].text = english[i];
            }
        }
    }
}
