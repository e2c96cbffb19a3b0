/*
 * Shows instantly, loads a scene asynchronously and moves a slider each frame until loading ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingMenu : BaseMenu {
    public Slider loadingSlider;

    protected override void Start()
    {
        base.Start();
    }

	public void ShowAndLoad(string sceneName)
    {
        ShowImmediate();

        StartCoroutine(LoadLevel(sceneName));
    }

    IEnumerator LoadLevel(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);

        while(!operation.isDone)
        {
            // Scene loading reports progress only up to 0.9 before activation, so dividing by 0.9
            // maps 0.45 to 0.5 and 0.9 to a full bar.
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            loadingSlider.value = progress;
            yield return null;
        }
    }

}
