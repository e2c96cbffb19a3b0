/*
 * Paged list of saved level files, newest first, drawn into a fixed set of tabs created once at
 * start. Show resets to page one. The previous and next buttons move a shared start index by the
 * tab count and re-read the directory each time. The last-page flag set during each refresh
 * decides whether the next button stays visible, and after a deletion the current page is re-read
 * in place.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class LocalLevelsMenu : BaseMenu {
    public BaseMenu mainMenu;
    public Transform levelTabsRoot;
    public GameObject levelTabPrefab;

    public GameObject prevButton;
    public GameObject nextButton;

    public Text pageLabel;

    /// <summary>
    /// Number of tabs per page; it is read only once, when Start creates the tabs.
    /// </summary>
    public int levelShowCount = 7;

    private class LevelData
    {
        public string name = string.Empty;
        public string path = string.Empty;

        public LevelData(string name, string path)
        {
            this.name = name;
            this.path = path;
        }
    }

    private List<LevelData> levelsData = new List<LevelData>();

    private List<LocalLevelTab> levelTabs;

    /// <summary>
    /// Index, in the sorted file list, of the file shown in the first tab.
    /// </summary>
    private int startID;
    private int currentPage = 1;
    private int levelLastID;

    private bool isLastPage = false;

    protected override void Start()
    {
        base.Start();

        CreateLevelTabs();

        if(!Directory.Exists(LevelEditor.levelsDirectory))
        {
            // Created here because listing a missing directory throws.
            Directory.CreateDirectory(LevelEditor.levelsDirectory);
        }
    }

    public override void Show()
    {
        base.Show();

        startID = 0;
        RefreshLevelData(startID, true);

        currentPage = 1;
        pageLabel.text = currentPage.ToString();

        if(isLastPage)
        {
            prevButton.SetActive(false);
            nextButton.SetActive(false);
        }
        else
        {
            prevButton.SetActive(false);
            nextButton.SetActive(true);
        }

    }

    private void CreateLevelTabs()
    {
        levelTabs = new List<LocalLevelTab>();

        for (int i = 0; i < levelShowCount; i++)
        {
            GameObject g = Instantiate(levelTabPrefab, levelTabsRoot);
            levelTabs.Add(g.GetComponent<LocalLevelTab>());
        }
    }

    private void RefreshLevelData(int startLevelID, bool nextDir)
    {
        DirectoryInfo dir = new DirectoryInfo(LevelEditor.levelsDirectory);
        // Sorted by last write time, newest first, so a newly saved level appears at the top of
        // page one.
        FileInfo[] info = dir.GetFiles().OrderByDescending(f => f.LastWriteTime).ToArray();

        int count = 0;
        // Fills every tab, and any index past the file count hides its tab. With 7 tabs and 16
        // files, start 14 shows files 14 and 15 and hides five tabs.
        for (int i = startLevelID; i < startLevelID + levelTabs.Count; i++)
        {
            if (i >= info.Length)
            {
                levelTabs[count].gameObject.SetActive(false);
            }
            else
            {
                levelTabs[count].gameObject.SetActive(true);
                levelTabs[count].SetLevelData(Path.GetFileNameWithoutExtension(info[i].Name), info[i].FullName);
            }

            count++;
        }

        // Uses the startID field, which matches the argument in every call here: 14 + 7 >= 16
        // marks that third page as the last.
        isLastPage = (startID + levelTabs.Count) >= info.Length;
    }

    public void PrevLevelsButton()
    {
        if (currentPage == 1)
            return;

        // Clamped at zero so the index never goes negative.
        startID -= levelTabs.Count;
        if (startID < 0)
            startID = 0;

        RefreshLevelData(startID, false);
        currentPage--;

        pageLabel.text = currentPage.ToString();

        if (!isLastPage)
        {
            nextButton.SetActive(true);
        }

        if (currentPage == 1)
        {
            prevButton.SetActive(false);
        }


    }

    private int getActiveTabsCount()
    {
        int count = 0;
        for (int i = 0; i < levelTabs.Count; i++)
        {
            if (levelTabs[i].gameObject.activeInHierarchy)
                count++;
        }

            return count;
    }

    public void NextLevelsButton()
    {
        if (isLastPage)
            return;

        // Guarded above by isLastPage, so the new start index stays below the file count seen at
        // the last refresh.
        startID += levelTabs.Count;

        RefreshLevelData(startID, true);
        currentPage++;

        pageLabel.text = currentPage.ToString();

        if (isLastPage)
        {
            nextButton.SetActive(false);
        }

        if (currentPage > 1)
        {
            prevButton.SetActive(true);
        }
    }

    public void BackButtonEvent()
    {
        Hide();
        mainMenu.Show();
    }

    //Эта функция обновляет таблицу, когда какую-то
    //запись удаляют.
    public void RefreshTableAfterRemoveItem()
    {
        RefreshLevelData(startID, true);
        if (isLastPage)
        {
            nextButton.SetActive(false);
        }

    }
}
