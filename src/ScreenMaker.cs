using UnityEngine;

public class ScreenMaker : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Right mouse button saves a screenshot at normal resolution (factor 1).
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            // Name suffix is from 100 to 99999; a repeated number reuses the file name.
            int num = Random.Range(100, 100000);
            ScreenCapture.CaptureScreenshot(@"E:\Screenshots\EGM\screen" + num.ToString() + ".png", 1);
            Debug.Log("OK");
        }
    }
}
