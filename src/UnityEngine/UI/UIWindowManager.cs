using UnityEngine;

namespace UnityEngine.UI {
    // Manager to handle escape key presses
    public class UIWindowManager : MonoBehaviour {

        protected virtual void Update() { // Escape key event
            if (Input.GetKeyUp(KeyCode.Escape)) {
                // Try hiding focused window with action type Hide or Toggle
                bool anyFocusedWindowHidden = true;
                // Stays true only while this press has hidden nothing; any hidden window sets it
                // false.
                var allWindows = UIWindow.GetWindows();
                foreach (var window in allWindows) {
                    if (window.escapeKeyAction != UIWindow.EscapeKeyAction.NoAction && window.IsOpen) {
                        if (window.escapeKeyAction == UIWindow.EscapeKeyAction.Hide ||
                            window.escapeKeyAction == UIWindow.EscapeKeyAction.Toggle ||
                            (window.escapeKeyAction == UIWindow.EscapeKeyAction.HideIfFocused && window.IsFocused)) {
                            // Hide window
                            window.Hide();
                            anyFocusedWindowHidden = false;
                        }
                    }
                }
                // Runs only when the first pass hid nothing, so one press never hides and shows in
                // the same frame. A Toggle window closes on one press and reopens on the next.
                if (anyFocusedWindowHidden) {
                    // Try finding any closed window with Toggle action and then show it
                    foreach (var window in allWindows) {
                        if (!window.IsOpen && window.escapeKeyAction == UIWindow.EscapeKeyAction.Toggle) {
                            window.Show();
                        }
                    }
                }
            }
        }
    }
}
