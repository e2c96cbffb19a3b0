/*
 * Paged browser for online levels. Start builds a fixed pool of levelShowCount tabs once, and Show
 * resets to page 1. Each page change asks DatabaseController for that page and refills the pool,
 * hiding tabs beyond the returned count. The prev and next buttons show only when a page exists in
 * that direction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OnlineLevelsMenu : BaseMenu {
    public BaseMenu mainMenu;
    public Transform levelTabsRoot;
    public GameObject levelTabPrefab;

    public GameObject prevButton;
    public GameObject nextButton;

    public Text pageLabel;

    public int levelShowCount = 7;

    private List<OnlineLevelTab> levelTabs;

    private int currentPage = 1;

    protected override void Start()
    {
        base.Start();

        levelTabs = new List<OnlineLevelTab>();
        for (int i = 0; i < levelShowCount; i++)
        {
            GameObject g = Instantiate(levelTabPrefab, levelTabsRoot);
            levelTabs.Add(g.GetComponent<OnlineLevelTab>());
        }
    }

    public override void Show()
    {
        base.Show();

        currentPage = 1;
        RefreshLevelData();
    }

    /// <summary>
    /// Needs Start to have run first, since the tab pool is built there.
    /// </summary>
    private void RefreshLevelData()
    {
        List<OnlineLevelAttributes> levels = DatabaseController.Instance.GetLevelList(levelShowCount, currentPage);
        for (int i = 0; i < levelTabs.Count; i++)
        {
            // With 7 tabs and a page of 3 levels, the last four tabs are hidden.
            levelTabs[i].gameObject.SetActive(i < levels.Count);
            if (i < levels.Count)
            {
                levelTabs[i].SetLevelData(levels[i]);
            }
        }

        pageLabel.text = currentPage.ToString();
        prevButton.SetActive(currentPage > 1);
        nextButton.SetActive(!DatabaseController.Instance.IsLastPage(levelShowCount, currentPage));
    }

    public void PrevLevelsButton()
    {
        if (currentPage == 1)
            return;

        currentPage--;
        RefreshLevelData();
    }

    public void NextLevelsButton()
    {
        currentPage++;
        RefreshLevelData();
    }

    public void BackButtonEvent()
    {
        Hide();
        mainMenu.Show();
    }
}
