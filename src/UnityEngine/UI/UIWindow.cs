/*
 * Base for fading windows: each instance sits in a static list from Awake to OnDestroy, and the
 * one shown last is focused. Show and Hide tween the CanvasGroup alpha ignoring time scale, so
 * fades also run while paused. The window stops receiving clicks as soon as a hide starts and
 * receives them again only once a show has faded in.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnityEngine.UI {
    // Window that fades in and out through its CanvasGroup; UIWindowManager hides it on Escape
    public class UIWindow : MonoBehaviour {

        public enum EscapeKeyAction { NoAction, Hide, HideIfFocused, Toggle }

        public EscapeKeyAction escapeKeyAction = EscapeKeyAction.Hide;
        public float fadeSpeed = 0.2f;

        private static List<UIWindow> windows = new List<UIWindow>();
        private static UIWindow focusedWindow;

        private CanvasGroup canvasGroup;
        private bool isOpen;

        public bool IsOpen {
            get { return isOpen; }
        }

        // The window shown last
        public bool IsFocused {
            get { return focusedWindow == this; }
        }

        public static List<UIWindow> GetWindows() {
            return new List<UIWindow>(windows);
        }

        protected virtual void Awake() {
            canvasGroup = GetComponent<CanvasGroup>();
            isOpen = canvasGroup.alpha > 0f;
            windows.Add(this);
        }

        protected virtual void OnDestroy() {
            windows.Remove(this);
        }

        public virtual void Show() {
            isOpen = true;
            focusedWindow = this;
            LeanTween.alphaCanvas(canvasGroup, 1f, fadeSpeed).setOnComplete(() => {
                canvasGroup.blocksRaycasts = true;
            }).setIgnoreTimeScale(true);
        }

        public virtual void Hide() {
            // Focus is kept, so IsFocused stays true after hiding until another window is shown.
            isOpen = false;
            // Drops a running fade-in with its callback, so blocksRaycasts is not switched back on
            // afterwards.
            LeanTween.cancel(gameObject);
            canvasGroup.blocksRaycasts = false;
            LeanTween.alphaCanvas(canvasGroup, 0f, fadeSpeed).setIgnoreTimeScale(true);
        }
    }
}
