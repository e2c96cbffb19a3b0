/*
 * Holds one friend entry's data and shows its name and description in two Text labels; contentType
 * and url are only stored, not displayed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendTab : MonoBehaviour {
    public Text nameText;
    public Text descriptionText;

    public int contentType;
    public string friendName = string.Empty;
    public string description = string.Empty;
    public string url = string.Empty;

    public void Init(int contentType, string friendName, string description, string url)
    {
        this.contentType = contentType;
        this.friendName = friendName;
        this.description = description;
        this.url = url;

        nameText.text = friendName;
        descriptionText.text = description;
    }
}
