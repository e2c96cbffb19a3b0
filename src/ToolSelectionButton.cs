using UnityEngine;

/// <summary>
/// Only toggles its own highlight icon. Other buttons are not deselected here.
/// </summary>
public class ToolSelectionButton : MonoBehaviour {

    //Selection icon, hides/appears when clicked
    public GameObject selectionIcon;

	void Start () {
		
	}
	
    //icon should be visible
    public void Select()
    {
        selectionIcon.SetActive(true);
    }

    //icon should be hidden
    public void Deselect()
    {
        selectionIcon.SetActive(false);
    }
}
