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
}
