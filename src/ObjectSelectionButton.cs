/*
 * Palette button data: a prefab and its ObjectIDs, both hidden from the inspector so code must
 * assign them, plus SetIcon, which only swaps the displayed sprite.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ObjectSelectionButton : MonoBehaviour
{
    public Image iconImage;
    [HideInInspector]
    public GameObject objectPrefab;
    [HideInInspector]
    public ObjectIDs objectIDs;

    void Start()
    {

    }
    //Sets prefab icon to button UI
    public void SetIcon(Sprite icon)
    {
        iconImage.sprite = icon;
    }
}
