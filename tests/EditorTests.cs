/*
 * Runs the level editor end to end: each test starts a fresh world, usually through Editor, sends
 * command lines through Driver and asserts on the text that dump commands print and on the level
 * files saved in the data folder. Cell turns grid cells into the screen points that touch and
 * mouse commands take, and Count tallies dumped lines by prefix.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Editor jobs through the example's LevelEditor scene, then the rules they rest on.
public class EditorTests
{
    // A fresh world with the editor opened from the menu, then the given command lines.
    static string Editor(params string[] lines)
    {
        // The first run's output is dropped; one frame lets the menu start before its button is
        // clicked and five more pass before the given lines.
        Driver.Start();
        Driver.Run("frames 1", "click EditorButton", "frames 5");
        return Driver.Run(lines);
    }

    // Screen point of grid cell (x, y) while the editor camera is at its start.
    static string Cell(int x, int y)
    {
        // Takes (640, 360) as the screen centre over world (8.389, 4.5) and 72 pixels per cell:
        // Cell(5, 3) gives 640 + (5 - 8.389) * 72 = 395.99, rounded to 396, and 360 + (3 - 4.5) *
        // 72 = 252.
        return (int)Math.Round(640 + (x - 8.389) * 72) + " " + (int)Math.Round(360 + (y - 4.5) * 72);
    }

    static int Count(string output, string start)
    {
        // A trailing space in the prefix keeps longer names from matching.
        return output.Split('\n').Count(line => line.StartsWith(start));
    }

    [Fact]
    public void BrowseCategoriesAndThemesAndPickObject()
    {
        string blocks = Editor("dump CategoryButtonLabel", "click CategoryButton(Clone) 0", "dump ThemeButtonLabel", "dump ObjectButton(Clone)");
        Assert.Contains("text=\"Items\"", blocks);
        Assert.Contains("text=\"Ice\"", blocks);
        Assert.Equal(3, Count(blocks, "ObjectButton(Clone) "));
        // Theme 1 lists two objects; picking one closes the object list, fills CurrentObject and
        // lets a touch draw a glass box.
        string ice = Driver.Run("click ThemeButton(Clone) 1", "dump ObjectButton(Clone)", "click ObjectButton(Clone) 1",
            "dump ObjectScrollView(Clone)", "dump CurrentObject", "touch " + Cell(5, 3), "dump GlassBox(Clone)");
        Assert.Equal(2, Count(ice, "ObjectButton(Clone) "));
        Assert.Equal(0, Count(ice, "ObjectScrollView(Clone) "));
        Assert.Contains("CurrentObject ", ice);
        Assert.Contains("GlassBox(Clone) tag=Untagged pos=(5,3,0)", ice);
    }

    [Fact]
    public void DrawOnGridCellsByTouch()
    {
        string output = Editor("click CategoryButton(Clone) 0", "click ObjectButton(Clone) 0", "touch " + Cell(5, 3), "touch " + Cell(5, 3),
            "dump Ground(Clone)", "click CategoryButton(Clone) 2", "click ObjectButton(Clone) 2", "touch " + Cell(5, 2),
            "dump NotificationText", "dump Door(Clone)", "click CategoryButton(Clone) 1", "click ObjectButton(Clone) 0",
            "touch " + Cell(7, 3), "dump Player(Clone)");
        // A second touch on (5,3) adds no second ground, and the door is refused at (5,2).
        Assert.Equal(1, Count(output, "Ground(Clone) tag=Untagged pos=(5,3,0)"));
        Assert.Contains("text=\"Can't place the object here\"", output);
        Assert.Equal(0, Count(output, "Door(Clone) "));
        // Single proves the preloaded player at (2,1) moved to (7,3) rather than being copied.
        Assert.Equal("Player(Clone) tag=Player pos=(7,3,0)", output.Split('\n').Single(line => line.StartsWith("Player(Clone) ")));
    }

    [Fact]
    public void OneOnlyTagsMoveInsteadOfDuplicating()
    {
        // The door is touched at (5,2), then (5,3); the player is picked but not placed, so it
        // stays at (2,1).
        string drawn = Editor("click CategoryButton(Clone) 2", "click ObjectButton(Clone) 2", "touch " + Cell(5, 2),
            "touch " + Cell(5, 3), "click CategoryButton(Clone) 1", "click ObjectButton(Clone) 0", "dump Player(Clone)",
            "click SaveButton", "frames 12", "type LevelNameInput doors", "click SaveConfirm");
        Assert.Equal(1, Count(drawn, "Player(Clone) tag=Player pos=(2,1,0)"));
        // One door at (5,3.5) in the reloaded level shows it moved to its second cell instead of
        // duplicating.
        string reopened = Driver.Run("scene LevelEditor", "frames 1", "dump Door(Clone)", "dump Player(Clone)");
        Assert.Equal("Door(Clone) tag=Finish pos=(5,3.5,0)", reopened.Split('\n').Single(line => line.StartsWith("Door(Clone) ")));
        Assert.Equal(1, Count(reopened, "Player(Clone) tag=Player pos=(2,1,0)"));
    }

    [Fact]
    public void TopDownCellsKeepTheirOtherObjectsWhenOneMovesOrIsErased()
    {
        Editor();
        // Switched once the scene is open, so the draws, moves and erase below follow top-down
        // rules.
        LevelEditor.Instance.gameType = LevelEditor.GameType.TopDown;
        // Ground joins the player's cell (2,1), then the player is picked again and moved; ground and a box share (7,3), and one is erased.
        Driver.Run("click CategoryButton(Clone) 0", "click ObjectButton(Clone) 0", "touch " + Cell(2, 1), "touch " + Cell(7, 3),
            "click CategoryButton(Clone) 0", "click ObjectButton(Clone) 1", "touch " + Cell(7, 3), "click CategoryButton(Clone) 1", "click ObjectButton(Clone) 0", "touch " + Cell(5, 3),
            "click EraseTool", "frames 1", "mouse " + Cell(7, 3) + " 0", "click SaveButton", "frames 12", "type LevelNameInput top", "click SaveConfirm");
        string reopened = Driver.Run("scene LevelEditor", "frames 1", "dump");
        Assert.Contains("Ground(Clone) tag=Untagged pos=(2,1,0)", reopened);
        Assert.Contains("Player(Clone) tag=Player pos=(5,3,0)", reopened);
        // Exactly one of the two objects sharing (7,3) survives one erase; either passes.
        Assert.Equal(1, Count(reopened, "Ground(Clone) tag=Untagged pos=(7,3,0)") + Count(reopened, "WoodenBox(Clone) tag=Untagged pos=(7,3,0)"));
    }

    [Fact]
    public void EraseByClickAndByTouch()
    {
        string output = Editor("click EraseTool", "mouse " + Cell(5, 0) + " 0", "frames 1", "touch " + Cell(6, 0), "dump Ground(Clone)", "click DrawTool",
            "click CategoryButton(Clone) 0", "click ObjectButton(Clone) 1", "touch " + Cell(5, 0), "dump WoodenBox(Clone)");
        // The fresh level has 12 ground tiles, so erasing (5,0) and (6,0) leaves 10.
        Assert.Equal(10, Count(output, "Ground(Clone) "));
        Assert.DoesNotContain("Ground(Clone) tag=Untagged pos=(5,0,0)", output);
        Assert.DoesNotContain("Ground(Clone) tag=Untagged pos=(6,0,0)", output);
        Assert.Contains("WoodenBox(Clone) tag=Untagged pos=(5,0,0)", output);
    }

    [Fact]
    public void SwitchToolsHighlightsAndShowsJoystick()
    {
        // Only the selected tool's highlight is dumped; the joystick is absent under the view tool
        // and back under erase.
        string view = Editor("click ViewTool", "dump");
        Assert.Contains("ViewToolSelected ", view);
        Assert.DoesNotContain("DrawToolSelected ", view);
        Assert.DoesNotContain("Joystick ", view);
        string erase = Driver.Run("click EraseTool", "dump");
        Assert.Contains("EraseToolSelected ", erase);
        Assert.DoesNotContain("ViewToolSelected ", erase);
        Assert.Contains("Joystick ", erase);
    }

    [Fact]
    public void PanAndZoomCameraShownInHud()
    {
        // The view-tool touch with deltas -1, -2 moves the HUD to X 1 Y 2, opposite the deltas;
        // after the pinch it reads 0, 0 again.
        string output = Editor("dump HUDText", "click ViewTool", "touch 640 360 -1 -2", "dump HUDText", "pinch 540 360 740 360 -100", "dump HUDText");
        Assert.Equal("X:0.00 Y:0.00,X:1.00 Y:2.00,X:0.00 Y:0.00", MenuTests.Texts(output, "HUDText"));
    }

    [Fact]
    public void NewLevelStartsPreloadedAndSavedLevelReopens()
    {
        string fresh = Editor("dump Player(Clone)", "dump Ground(Clone)");
        Assert.Contains("Player(Clone) tag=Player pos=(2,1,0)", fresh);
        Assert.Equal(12, Count(fresh, "Ground(Clone) "));
        // Tuples are (x, y, category, prefab, theme): per the dump below, (1, 0, 0) makes the
        // player, (0, 0, 1) ice ground and (2, 1, 0) the key.
        Driver.SaveLevel("castle", (3, 2, 1, 0, 0), (3, 1, 0, 0, 1), (4, 2, 2, 1, 0));
        // With level_name set, reloading the scene opens that file instead of the preloaded level,
        // so no ground lies at (0,0).
        string saved = Driver.Run("pref level_name castle", "scene LevelEditor", "frames 1", "dump");
        Assert.Contains("Player(Clone) tag=Player pos=(3,2,0)", saved);
        Assert.Contains("IceGround(Clone) tag=Untagged pos=(3,1,0)", saved);
        Assert.Contains("Key(Clone) tag=Key pos=(4,2,0)", saved);
        Assert.DoesNotContain("Ground(Clone) tag=Untagged pos=(0,0,0)", saved);
    }

    [Fact]
    public void SaveWithNameDropsInvalidCharacters()
    {
        // The slash is dropped, so the file is mylevel.txt.
        string output = Editor("click SaveButton", "frames 12", "type LevelNameInput my/level", "click SaveConfirm", "dump NotificationText");
        Assert.Contains("text=\"Level saved\"", output);
        string file = Path.Combine(Driver.Data, "mylevel.txt");
        // Save then rewrites the deleted file under the remembered name at once, leaving the save
        // panel at alpha 0.
        File.Delete(file);
        Assert.Contains("alpha=0", Driver.Run("click SaveButton", "frames 12", "dump SavePanel"));
        Assert.True(File.Exists(file));
    }

    [Fact]
    public void SaveRefusesEmptyAndExistingNamesAndMissingPlayer()
    {
        Driver.Start();
        Driver.SaveLevel("taken");
        // A lone slash leaves an empty name and taken already exists; with the player erased, Save
        // itself refuses.
        string output = Driver.Run("frames 1", "click EditorButton", "frames 5", "click SaveButton", "frames 12", "type LevelNameInput /",
            "click SaveConfirm", "dump NotificationText", "type LevelNameInput taken", "click SaveConfirm", "dump NotificationText",
            "click SaveCancel", "click EraseTool", "mouse " + Cell(2, 1) + " 0", "click SaveButton", "dump NotificationText");
        Assert.Contains("text=\"Enter a level name\"", output);
        Assert.Contains("text=\"A level with this name already exists\"", output);
        Assert.Contains("text=\"Can't save the level. Player not found\"", output);
        // Only the file written beforehand exists, so no refused save wrote one.
        Assert.Equal(new[] { "taken.txt" }, Directory.GetFiles(Driver.Data).Select(Path.GetFileName));
    }

    [Fact]
    public void PlayFromEditor()
    {
        // Play asks for a name, saves run.txt, opens the game with a GameController and player,
        // and keeps run in level_name.
        string output = Editor("pref local_game 0", "click PlayButton", "frames 12", "type LevelNameInput run", "click SaveConfirm", "frames 1", "dump GameController", "dump Player(Clone)");
        Assert.Contains("GameController ", output);
        Assert.Contains("Player(Clone) tag=Player", output);
        Assert.Equal("run", PlayerPrefs.GetString("level_name"));
        Assert.True(File.Exists(Path.Combine(Driver.Data, "run.txt")));
    }

    [Fact]
    public void ExitCancelsOrSavesAndLeaves()
    {
        string output = Editor("click ExitButton", "frames 12", "dump ExitPanel", "click ExitCancel", "frames 12", "dump ExitPanel",
            "click ExitButton", "frames 12", "click ExitConfirm", "frames 12", "type LevelNameInput home", "click SaveConfirm", "frames 1", "dump MainMenu");
        Assert.Contains("ExitPanel tag=Untagged pos=(0,0,0) alpha=1", output);
        Assert.Contains("ExitPanel tag=Untagged pos=(0,0,0) alpha=0", output);
        Assert.Contains("MainMenu tag=Untagged pos=(0,0,0) alpha=1", output);
        Assert.True(File.Exists(Path.Combine(Driver.Data, "home.txt")));
        // Leaving this way, unlike playing, clears level_name.
        Assert.Equal("", PlayerPrefs.GetString("level_name"));
    }

    [Fact]
    public void BannerShownInEditorAndRemovedOnLeaving()
    {
        Driver.Start();
        // The ad service outlives the world: drop a banner an earlier test left.
        GoogleMobileAd.DestroyBanner(0);
        string[] start = { "scene LevelEditor", "frames 1" };
        // Forty offline reloads with no_ads at 0 show no banner.
        string offline = Driver.Run(new[] { "pref no_ads 0", "offline" }.Concat(Enumerable.Repeat(start, 40).SelectMany(lines => lines)).ToArray());
        Assert.DoesNotContain("Ad banner", offline);
        string online = Driver.Run("online");
        // Reloads continue until banner 0 shows, giving up after 100 more.
        for (int i = 0; i < 100 && !online.Contains("Ad banner 0 shown"); i++)
            online += Driver.Run(start);
        Assert.Contains("Ad banner 0 shown", online);
        // Leaving through Play removes it.
        Assert.Contains("Ad banner 0 removed", Driver.Run("pref level_name ad", "click PlayButton", "frames 1"));
    }
}
