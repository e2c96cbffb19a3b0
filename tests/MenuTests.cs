/*
 * Drives the Menu scene: local level pages, the friends list from the FTP server, deleting through
 * the confirm dialog, the loading screen, Escape on windows and the right-click screenshot.
 * SaveLevels writes numbered level files with rising write times, so their order on screen is
 * known in advance. Texts pulls the quoted texts of one object name out of a dump, so a whole page
 * can be compared as one comma-joined string. Most clicks are followed by a dozen frames, which
 * give a menu time to fade before the next line.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Menu jobs through the example's Menu scene, then the rules they rest on.
public class MenuTests
{
    // The texts of the dumped objects named name, in order.
    internal static string Texts(string output, string name)
    {
        // Every matching line must hold a quoted text, or the index after the first quote fails.
        // For two lines ending text="level10" and text="level9" the result is "level10,level9".
        // The trailing space keeps names that only begin with name from matching.
        return string.Join(",", output.Split('\n').Where(line => line.StartsWith(name + " ")).Select(line => line.Split('"')[1]));
    }

    // Level files level1..levelN, level N the newest, level i with ground at cell (i, 2).
    static void SaveLevels(int count)
    {
        for (int i = 1; i <= count; i++)
        {
            // Each file has one ground block at cell (i, 2), category 0 prefab 0, so an opened
            // level shows which file it came from.
            Driver.SaveLevel("level" + i, (i, 2, 0, 0, 0));
            // Rising write times make level N the newest, and the menu orders by that time.
            File.SetLastWriteTime(Path.Combine(Driver.Data, "level" + i + ".txt"), new DateTime(2024, 1, i));
        }
    }

    [Fact]
    public void LocalLevelsListedInPagesNewestFirst()
    {
        Driver.Start();
        SaveLevels(10);
        string first = Driver.Run("frames 1", "click LocalLevelsButton", "frames 12", "dump LevelTab(Clone)", "dump PrevLevels");
        // Seven tabs fit on a page, so ten files show level10 to level4 first.
        Assert.Equal("level10,level9,level8,level7,level6,level5,level4", Texts(first, "LevelTab(Clone)"));
        // The first page has no PrevLevels button.
        Assert.DoesNotContain("PrevLevels ", first);
        string second = Driver.Run("click NextLevels", "dump LevelTab(Clone)", "dump PageLabel", "dump NextLevels", "click PrevLevels", "dump PageLabel");
        // The second page holds the remaining three, its label reads 2, and it has no NextLevels
        // button. Going back relabels the page 1.
        Assert.Equal("level3,level2,level1", Texts(second, "LevelTab(Clone)"));
        Assert.Equal("2,1", Texts(second, "PageLabel"));
        Assert.DoesNotContain("NextLevels ", second);
        // Tab index 1 on page two is level2, whose ground at (2, 2) shows in the editor.
        string opened = Driver.Run("click NextLevels", "click LevelTab(Clone) 1", "frames 5", "dump LevelEditor", "dump Ground(Clone)");
        Assert.Contains("LevelEditor ", opened);
        Assert.Equal("Ground(Clone) tag=Untagged pos=(2,2,0)", opened.Split('\n').Single(line => line.StartsWith("Ground(Clone) ")));
    }

    [Fact]
    public void PagingStopsAtExactMultipleAndFirstPage()
    {
        Driver.Start();
        SaveLevels(14);
        // The calls run the page-button handlers directly, since hidden buttons cannot be clicked.
        // Going back from page 1 and forward from page 2 both leave the label unchanged.
        string output = Driver.Run("frames 1", "click LocalLevelsButton", "frames 12", "call LocalLevelsMenu PrevLevelsButton", "dump PageLabel",
            "click NextLevels", "call LocalLevelsMenu NextLevelsButton", "dump PageLabel", "dump NextLevels", "dump LevelTab(Clone)");
        Assert.Equal("1,2", Texts(output, "PageLabel"));
        Assert.DoesNotContain("NextLevels ", output);
        // Fourteen files fill exactly two pages, so page 2 holds level7 to level1 and no third
        // page exists.
        Assert.Equal("level7,level6,level5,level4,level3,level2,level1", Texts(output, "LevelTab(Clone)"));
    }

    [Fact]
    public void FriendsListFromFtpServerAndOfflineNotice()
    {
        Driver.Start();
        // In offline mode the friends menu shows the connection notice and builds no tabs.
        string offline = Driver.Run("frames 1", "offline", "click FriendsButton", "frames 12", "dump Notification", "dump FriendName");
        Assert.Contains("text=\"Check your internet connection\" alpha=1", offline);
        Assert.DoesNotContain("FriendName ", offline);
        string online = Driver.Run("online", "click FriendsBackButton", "frames 12", "dump MainMenu", "dump FriendsMenu", "click FriendsButton",
            "dump FriendName", "dump FriendDescription");
        Assert.Contains("MainMenu tag=Untagged pos=(0,0,0) alpha=1", online);
        Assert.Contains("FriendsMenu tag=Untagged pos=(0,0,0) alpha=0", online);
        // Back online, reopening the menu downloads the list and shows the three friends.
        Assert.Equal("Ann,Boris,Chloe", Texts(online, "FriendName"));
        Assert.Contains("text=\"Builds ice castles\"", online);
        // Hidden while it still fades in, the menu stays out of reach.
        Assert.Contains("FriendsBackButton can't be reached now", Driver.Run("call FriendsMenu Hide", "frames 12", "click FriendsBackButton"));
    }

    [Fact]
    public void FailedFriendsDownloadShowsNoTabsAndRetries()
    {
        Driver.Start();
        Application.systemLanguage = SystemLanguage.Russian; // the server holds no Friends_rus.txt
        // No frame passes after the click. The empty output shows that neither the click nor the
        // dump printed anything.
        string failed = Driver.Run("frames 1", "click FriendsButton", "dump FriendName");
        Application.systemLanguage = SystemLanguage.English;
        // Closing the menu and reopening it in English downloads the list again.
        string retried = Driver.Run("frames 12", "click FriendsBackButton", "frames 12", "click FriendsButton", "dump FriendName");
        Assert.Equal("", failed);
        Assert.Equal("Ann,Boris,Chloe", Texts(retried, "FriendName"));
    }

    [Fact]
    public void DeleteALevelFromItsTabThroughTheConfirmDialog()
    {
        Driver.Start();
        SaveLevels(8);
        // DeleteLevel 0 is the first tab, level8. Cancelling closes the dialog and leaves the file
        // in place.
        string cancelled = Driver.Run("frames 1", "click LocalLevelsButton", "frames 12", "click DeleteLevel 0", "frames 12",
            "dump ConfirmLabel", "click ConfirmCancel", "frames 12", "dump ConfirmMenu");
        Assert.Contains("text=\"level8 - delete?\"", cancelled);
        Assert.Contains("ConfirmMenu tag=Untagged pos=(0,0,0) alpha=0", cancelled);
        Assert.True(File.Exists(Path.Combine(Driver.Data, "level8.txt")));
        // DeleteLevel 1 is level7. Confirming removes its file and refills the page, pulling
        // level1 up so all seven remaining levels fit on one page.
        string deleted = Driver.Run("click DeleteLevel 1", "frames 12", "dump ConfirmLabel", "click ConfirmOK", "frames 12",
            "dump ConfirmMenu", "dump LevelTab(Clone)", "dump PageLabel", "dump NextLevels");
        Assert.Contains("text=\"level7 - delete?\"", deleted);
        Assert.Contains("ConfirmMenu tag=Untagged pos=(0,0,0) alpha=0", deleted);
        Assert.False(File.Exists(Path.Combine(Driver.Data, "level7.txt")));
        Assert.Equal("level8,level6,level5,level4,level3,level2,level1", Texts(deleted, "LevelTab(Clone)"));
        Assert.Equal("1", Texts(deleted, "PageLabel"));
        Assert.DoesNotContain("NextLevels ", deleted);
    }

    [Fact]
    public void LoadingScreenProgress()
    {
        Driver.Start();
        string output = Driver.Run("frames 1", "click EditorButton", "dump LoadingMenu", "frames 2", "dump LoadingSlider",
            "frames 1", "dump LoadingSlider", "frames 1", "dump LevelEditor");
        Assert.Contains("LoadingMenu tag=Untagged pos=(0,0,0) alpha=1", output);
        Assert.Contains("slider=0.33", output);
        Assert.Contains("slider=0.67", output);
        Assert.Contains("LevelEditor ", output);
    }

    [Fact]
    public void EscapeHidesOrTogglesWindows()
    {
        Driver.Start();
        GameObject dialog = new GameObject("Dialog");
        dialog.AddComponent<CanvasGroup>().alpha = 1;
        // A second window beside the scene's Window, set only to hide on Escape.
        dialog.AddComponent<UIWindow>().escapeKeyAction = UIWindow.EscapeKeyAction.Hide;
        string hidden = Driver.Run("frames 1", "key Escape", "frames 12", "dump Window", "dump Dialog");
        Assert.Contains("Window tag=Untagged pos=(0,0,0) alpha=0", hidden);
        Assert.Contains("Dialog tag=Untagged pos=(0,0,0) alpha=0", hidden);
        // Escape again shows Window, which toggles, while Dialog stays hidden.
        string toggled = Driver.Run("key Escape", "frames 12", "dump Window", "dump Dialog");
        Assert.Contains("Window tag=Untagged pos=(0,0,0) alpha=1", toggled);
        Assert.Contains("Dialog tag=Untagged pos=(0,0,0) alpha=0", toggled);
    }

    [Fact]
    public void ScreenshotOnRightClick()
    {
        Driver.Start();
        string previous = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Driver.Data); // the Windows path is one file name here
        try
        {
            // The last number is mouse button 1, the right button.
            Assert.Contains("OK", Driver.Run("frames 1", "mouse 10 10 1"));
            string shot = Path.GetFileName(Assert.Single(Directory.GetFiles(Driver.Data, "*.png")));
            // The whole path, backslashes included, is the file's name, with three to five digits
            // before the extension.
            Assert.Matches(@"^E:\\Screenshots\\EGM\\screen\d{3,5}\.png$", shot);
        }
        finally
        {
            // The current directory is restored even when an assertion fails, so later scenarios
            // resolve paths as before.
            Directory.SetCurrentDirectory(previous);
        }
    }
}
