/*
 * Row in the online level list: SetLevelData keeps the record and shows name, author and rating.
 * The play button stores name, path and id in PlayerPrefs, sets local_game to 0 and loads the Game
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineLevelTab : MonoBehaviour {
    public Text levelNameText;
    public Text authorText;
    public Text ratingText;

    public OnlineLevelAttributes levelData;

    public void SetLevelData(OnlineLevelAttributes data)
    {
        levelData = data;
        levelNameText.text = data.name;
        authorText.text = data.author;
        ratingText.text = data.rating.ToString();
    }

    public void PlayLevelButton()
    {
        PlayerPrefs.SetString("level_name", levelData.name);
        PlayerPrefs.SetString("level_path", levelData.path);
        PlayerPrefs.SetInt("level_id", levelData.level_id);
        PlayerPrefs.SetInt("local_game", 0);
        FindObjectOfType<LoadingMenu>().ShowAndLoad("Game");
    }
}
