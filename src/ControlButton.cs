/*
 * Sets a public flag on click; nothing here clears it.
 */
using UnityEngine;

public class ControlButton : MonoBehaviour
{
    [HideInInspector]
    public bool pressed;

    void Start()
    {
    }

    public void OnClick()
    {
        pressed = true;
    }
}
