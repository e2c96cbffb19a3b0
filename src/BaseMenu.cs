using UnityEngine;
 
public class BaseMenu : MonoBehaviour {
	protected CanvasGroup menuCG;
	public float fadeSpeed = 0.2f;
	
	/// <summary>
	/// menuCG is set only here, so the other methods need Start to have run.
	/// </summary>
	protected virtual void Start () {
		menuCG = GetComponent <CanvasGroup>();
	}
	
	public virtual void Show()
	{
        // Raycasts are enabled only when the fade completes, so a fading-in menu takes no clicks.
        // Fades ignore time scale and so run while paused.
        LeanTween.alphaCanvas(menuCG, 1f, fadeSpeed).setOnComplete(()=>
        {
            ShowActions();
        }).setIgnoreTimeScale(true);
	}
 
	public virtual void Hide()
	{
		// Input is cut before the fade starts; a show fade still running is cancelled, so it can't turn input back on.
		LeanTween.cancel(gameObject);
		menuCG.blocksRaycasts = false;
        LeanTween.alphaCanvas(menuCG, 0f, fadeSpeed).setIgnoreTimeScale(true);
    }
 
	public virtual void ShowImmediate()
	{
		menuCG.blocksRaycasts = true;
		menuCG.alpha = 1f;
	}
 
	public virtual void HideImmediate()
	{
		menuCG.blocksRaycasts = false;
		menuCG.alpha = 0f;
	}

    protected virtual void ShowActions()
    {
        menuCG.blocksRaycasts = true;
    }

}
