/*
 * Popup that sets its message text, shows itself and, with autoHide, hides again after hideDelay
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Notification : BaseMenu {
    public Text messageText;
    public float hideDelay = 3f;

    public void ShowMessage(string message, bool autoHide)
    {
        messageText.text = message;
        Show();

        if (autoHide)
        {
            StartCoroutine(HideAfterDelay());
        }
    }

    IEnumerator HideAfterDelay()
    {
        yield return new WaitForSeconds(hideDelay);
        Hide();
    }
}
