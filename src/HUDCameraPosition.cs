/*
 * Each frame shows the editor camera's bottom-left view corner shifted by half a unit: a camera at
 * (10, 5) with a 16×10 view gives "X:2.50 Y:0.50".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HUDCameraPosition : MonoBehaviour {

    LevelEditorCamera editorCamera;

    private Text hudText;

    void Start()
    {
        editorCamera = FindObjectOfType<LevelEditorCamera>();
        // The Text component must be on the same GameObject.
        hudText = GetComponent<Text>();
    }

    void Update()
    {
        ShowCameraPosition();
    }

    private void ShowCameraPosition()
    {
        Vector3 newPos = editorCamera.transform.position + Vector3.one / 2;
        newPos.x -= editorCamera.getWidth()/2;
        newPos.y -= editorCamera.getHeight()/2;
        string x = newPos.x.ToString("N2");
        string y = newPos.y.ToString("N2");
        hudText.text = "X:" + x + " Y:" + y;
    }
}
