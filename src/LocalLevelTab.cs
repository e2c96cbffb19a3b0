/*
 * List entry for a locally saved level: opening stores its name under the level_name preference
 * and loads the LevelEditor scene through the LoadingMenu, and deleting hands the name to the
 * ConfirmMenu and shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalLevelTab : MonoBehaviour {
    public Text levelNameText;

    public string levelName = string.Empty;
    public string levelPath = string.Empty;

    public void SetLevelData(string name, string path)
    {
        levelName = name;
        levelPath = path;
        levelNameText.text = name;
    }

    public void OpenLevelButton()
    {
        PlayerPrefs.SetString("level_name", levelName);
        FindObjectOfType<LoadingMenu>().ShowAndLoad("LevelEditor");
    }

    public void DeleteLevelButton()
    {
        ConfirmMenu confirmMenu = FindObjectOfType<ConfirmMenu>();
        confirmMenu.SetLevelName(levelName);
        confirmMenu.Show();
    }
}
