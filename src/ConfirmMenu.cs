/*
 * Delete-confirmation dialog for a saved level. It shows a localized question naming the level and
 * scales in and out alongside the base fade. On confirm it deletes that level's file and has the
 * levels list redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.IO;

public class ConfirmMenu : BaseMenu {
    public Text levelLabel;
    public LocalLevelsMenu localLevelsMenu;
    public string suffix = string.Empty;

    RectTransform rt;

    string levelName = string.Empty;

    protected override void Start()
    {
        base.Start();
        rt = GetComponent<RectTransform>();
    }
    public override void Show()
    {
        base.Show();
        ScaleAnimation(true);
    }

    public override void Hide()
    {
        base.Hide();
        // Runs after base.Hide, whose tween cancel on this object would otherwise stop this shrink
        // too.
        ScaleAnimation(false);
    }

    private void ScaleAnimation(bool show)
    {
        if(show)
        {
            rt.localScale = Vector3.zero;
            LeanTween.scale(rt, Vector3.one, fadeSpeed).setIgnoreTimeScale(true);
        }
        else
        {
            LeanTween.scale(rt, Vector3.zero, fadeSpeed).setIgnoreTimeScale(true);
        }
    }

    public void SetLevelName(string name)
    {
        string translatedSuffix = suffix;
        if (suffix != string.Empty)
        {
            // The stored suffix stays the term, so each call translates it afresh.
            translatedSuffix = LocalizationManager.GetTranslation(suffix);
        }
        // With the name Forest and an empty suffix, the label reads "Forest?".
        levelLabel.text = name + translatedSuffix + "?";
        levelName = name;
    }

    public void ConfirmButton()
    {
        // Uses the name from the last SetLevelName call.
        File.Delete(LevelEditor.levelsDirectory + levelName + ".txt");
        Hide();
        localLevelsMenu.RefreshTableAfterRemoveItem();
    }
}
