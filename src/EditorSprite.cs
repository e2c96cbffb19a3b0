/*
 * Holds a Sprite field set in the Unity inspector; Start does nothing.
 */
using UnityEngine;
public class EditorSprite : MonoBehaviour
{
    public Sprite editorSprite;
    void Start()
    {

    }
}
