/*
 * Drives the Game scene through Driver command lines and checks the text it prints back: dumps of
 * objects with their tag, position, text or alpha, and sound lines. Each scenario restarts the
 * program and writes a level of (x, y, category, prefab, theme) tuples on top of a 25-tile ground
 * row. The level is then opened in one of two ways: the level_name preference loads it, or, for
 * shared levels, it is uploaded as one user and opened from the online menu as another. Position
 * parses one coordinate out of a dump line, so assertions can use ranges where movement over
 * frames is not exact.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Game jobs: a level file (or one on the FTP server), the Game scene, then the host's commands.
public class GameTests
{
    const int Blocks = 0, Characters = 1, Items = 2;
    /// <summary>
    /// Prefab numbers count within a category, and Ice is a theme rather than a prefab: GlassBox
    /// shares index 1 with WoodenBox, and only the Ice theme passed to At tells the two apart.
    /// </summary>
    const int Ground = 0, WoodenBox = 1, Spikes = 2, Ice = 1, GlassBox = 1, Enemy = 1, Diamond = 0, Key = 1, Door = 2;
    /// <summary>
    /// Uses the same (x, y, category, prefab, theme) order that At builds, with the player at cell
    /// (2, 1), one row above the ground.
    /// </summary>
    static readonly (int, int, int, int, int) Player = (2, 1, Characters, 0, 0);

    /// <summary>
    /// Puts an object one row above the ground. Every scenario uses this height except ledges,
    /// which are written as full tuples.
    /// </summary>
    static (int, int, int, int, int) At(int x, int category, int prefab, int theme = 0)
    {
        return (x, 1, category, prefab, theme);
    }

    // Saves "level": the objects on a row of ground from x 0 to 24.
    static void Level(params (int, int, int, int, int)[] objects)
    {
        // The given objects come first and the 25 ground tiles after them.
        // PlayButtonLoadsAndBuildsTheLocalLevelFile counts exactly those 25 tiles.
        Driver.SaveLevel("level", objects.Concat(Enumerable.Range(0, 25).Select(x => (x, 0, Blocks, Ground, 0))).ToArray());
    }

    static string Play(params string[] lines)
    {
        // Sets the level_name preference to "level" so the Game scene builds the file that Level
        // wrote. The scene gets one frame before the given lines run, and the whole printed output
        // comes back.
        return Driver.Run(new[] { "frames 1", "pref level_name level", "scene Game", "frames 1" }.Concat(lines).ToArray());
    }

    // A coordinate (axis 0 x, 1 y) of the index-th active object of that name, from its dump line.
    static float Position(string name, int axis = 0, int index = 0)
    {
        // Each dumped object takes one line, so index picks among several objects of the same
        // name, as with the second enemy in the patrol scenario.
        string line = Driver.Run("dump " + name).Split('\n')[index];
        // For "Player(Clone) tag=Player pos=(2.6,1,0)" the text after "pos=(" is "2.6,1,0)": axis
        // 0 gives 2.6 and axis 1 gives 1. Axis 2 would keep the closing bracket and fail to parse.
        // The invariant culture keeps the dot as the decimal mark.
        return float.Parse(line.Split("pos=(")[1].Split(',')[axis], CultureInfo.InvariantCulture);
    }

    // A creator uploads "level" (id 1) from the Menu scene and its local file is gone; then another player logs in.
    static void Publish(params (int, int, int, int, int)[] objects)
    {
        // Empties the database tables before the users and the level are written. The scenarios
        // then expect the level as id 1 and its FTP file as 1_level.txt.
        OnlineTests.EmptyTables();
        Driver.Start();
        Level(objects);
        // Registering also logs the new user in. The upload therefore belongs to creator, and the
        // second registration leaves player logged in, a user who does not own the level.
        Driver.Run("frames 1", "call Online RegistrationNewUser creator password", "type FileName level", "click Upload",
            "call Online RegistrationNewUser player password");
        // With the local copy gone, the Game scene can only get the level by downloading it.
        File.Delete(Path.Combine(Driver.Data, "level.txt"));
    }

    // From the Menu scene: the online levels menu, the first shared level's tab, the Game scene, then the lines.
    static string PlayOnline(params string[] lines)
    {
        // The frames give the online menu time to fetch its list, and the tab's level time to
        // load, before the given lines run.
        return Driver.Run(new[] { "frames 1", "click OnlineLevelsButton", "frames 12", "click OnlineLevelTab(Clone)", "frames 5" }.Concat(lines).ToArray());
    }

    [Fact]
    public void PlayButtonLoadsAndBuildsTheLocalLevelFile()
    {
        Driver.Start();
        Level(Player, At(5, Items, Door));
        // Goes through PlayButton rather than switching scenes directly; six frames cover the
        // loading before the dump.
        string output = Driver.Run("frames 1", "pref level_name level", "click PlayButton", "frames 6", "dump");
        Assert.Contains("Player(Clone) tag=Player pos=(2,1,0)", output);
        // The door is built at y 1.5 though its cell is at y 1, so built positions need not equal
        // the saved cells.
        Assert.Contains("Door(Clone) tag=Finish pos=(5,1.5,0)", output);
        Assert.Equal(25, output.Split("Ground(Clone)").Length - 1);
    }

    [Fact]
    public void OnlyLevelDataIsReadFromALevelFileAndBoundsComeFromTheSprites()
    {
        Driver.Start();
        using (FileStream stream = new FileStream(Path.Combine(Driver.Data, "level.txt"), FileMode.Create))
            new BinaryFormatter().Serialize(stream, new List<string> { "Player" });
        // The file holds a serialized list, not level data. The loader reports the list's type
        // instead of building anything from it.
        Assert.Contains("Not a level type: System.Collections.Generic.List", Play());
        // An object with no sprite of its own, away from the origin: its bounds are its child's.
        GameObject sign = new GameObject("Sign");
        sign.transform.position = new Vector3(10, 5, 0);
        GameObject board = new GameObject("Board");
        board.transform.SetParent(sign.transform);
        board.transform.localPosition = Vector3.zero;
        board.AddComponent<SpriteRenderer>().sprite = new Sprite("Board", new Vector2(1, 2));
        Bounds bounds = LevelLoader.Instance.GetObjectBounds(sign);
        // The 1 by 2 board sits at its parent's origin, so the bounds have that size and are
        // centred at (10, 5), even though Sign itself has no renderer.
        Assert.Equal((1f, 2f, 10f, 5f), (bounds.size.x, bounds.size.y, bounds.center.x, bounds.center.y));
    }

    // Objects at x 6, 7, ... as category * 10 + prefab; keys, then the exit, then enemies, then diamonds decide.
    [Theory]
    [InlineData("Find all keys and reach the exit", "Keys:0/1", 21, 22, 11, 20)]
    [InlineData("Find all keys", "Keys:0/1", 21, 11, 20)]
    [InlineData("Reach the exit", "", 22, 11, 20)]
    [InlineData("Destroy all enemies", "Enemies:1/1", 11, 20)]
    [InlineData("Collect all diamonds", "Diamonds:0/1", 20)]
    public void MissionFromTheLevelContentShownInTexts(string mission, string target, params int[] objects)
    {
        Driver.Start();
        // Each code splits into category code / 10 and prefab code % 10. For 21, 22, 11, 20 this
        // places the key at x 6, the door at 7, the enemy at 8 and the diamond at 9, and the
        // player is appended last.
        Level(objects.Select((code, i) => At(6 + i, code / 10, code % 10)).Append(Player).ToArray());
        string output = Play("dump MissionText", "dump TargetText");
        Assert.Contains("text=\"" + mission + "\"\n", output);
        // With only a door to reach, the target text is empty. Keys and diamonds count up from 0
        // as they are collected, while enemies start at the full count.
        Assert.Contains("TargetText tag=Untagged pos=(0,0,0) text=\"" + target + "\"", output);
    }

    [Fact]
    public void KeyboardAndTouchControlThePlayer()
    {
        Driver.Start();
        Level(Player);
        // Holding D for 20 frames moves the player from x 2 to about 3.2.
        Play("key D 20");
        Assert.InRange(Position("Player(Clone)"), 3.1f, 3.3f);
        Driver.Start(mobile: true);
        Level(Player);
        // The joystick is held for 20 frames and released, then the jump button is pressed. The
        // ranges check that the player moved right and is off the ground.
        Play("pointer MoveJoystick down 250 150", "frames 20", "pointer MoveJoystick up 250 150", "click JumpButton", "frames 10");
        Assert.InRange(Position("Player(Clone)"), 2.5f, 4f);
        Assert.InRange(Position("Player(Clone)", 1), 1.5f, 3f);
    }

    [Fact]
    public void CameraFollowsThePlayerWithinTheLevel()
    {
        Driver.Start();
        Level(Player);
        // At the start the camera sits at x 8.39 although the player is at 2, with y 4.5 and z
        // -10.
        Assert.Contains("pos=(8.39,4.5,-10)", Play("dump MainCamera"));
        Driver.Run("key D 150");
        // After 150 frames of D the camera trails the player: its x lies between 9 and the
        // player's x, while its height stays at 4.5.
        Assert.InRange(Position("MainCamera"), 9f, Position("Player(Clone)"));
        Assert.Equal(4.5f, Position("MainCamera", 1));
    }

    [Fact]
    public void DiamondsAndKeysAreCollected()
    {
        Driver.Start();
        Level(Player, At(3, Items, Diamond), At(4, Items, Key), At(9, Items, Door));
        string output = Play("key D 30", "dump TargetText");
        Assert.Contains("Sound: coin", output);
        Assert.Contains("Sound: key", output);
        Assert.Contains("text=\"Keys:1/1\"", output);
    }

    [Fact]
    public void EnemiesPatrolSeeChaseAttackAndDie()
    {
        Driver.Start();
        // The enemy at 7 sees the player; the one at 60, over 50 units away on its own ledge, patrols.
        Level(Player, At(7, Characters, Enemy), At(60, Characters, Enemy), (59, 0, Blocks, Ground, 0), (60, 0, Blocks, Ground, 0), (61, 0, Blocks, Ground, 0));
        Play("frames 20");
        // Within 20 frames the near enemy walks from 7 toward the player, to about 5.8.
        Assert.InRange(Position("Enemy(Clone)"), 5.7f, 5.9f);
        // Index 1 is the second enemy line, the one placed at 60.
        Assert.InRange(Position("Enemy(Clone)", 0, 1), 59.3f, 59.5f);
        Driver.Run("frames 80");
        // After 80 more frames the far enemy is still between 58.5 and 60, by its ledge of ground
        // at 59 to 61.
        Assert.InRange(Position("Enemy(Clone)", 0, 1), 58.5f, 60f);
        // In 120 more frames the near enemy has killed the player.
        Assert.Contains("You lose!", Driver.Run("frames 120", "dump EndText"));
        Driver.Start();
        Level(Player, At(4, Characters, Enemy));
        // Two LeftControl attacks, 25 frames apart, kill the enemy at 4, dropping the count from
        // 1/1 to 0/1.
        Assert.Contains("Enemies:0/1", Play("key LeftControl", "frames 25", "key LeftControl", "dump TargetText"));
    }

    [Theory]
    [InlineData("D")]
    [InlineData("A")]
    public void SpikesAndFallsKillThePlayer(string key)
    {
        Driver.Start();
        Level(Player, At(4, Blocks, Spikes));
        // D walks into the spikes at x 4, and A runs off the ground's left end at x 0. Either way
        // the lose text appears.
        Assert.Contains("You lose!", Play("key " + key + " 70", "frames 60", "dump EndText"));
    }

    [Fact]
    public void BoxesBreakWhenHitOrShot()
    {
        Driver.Start();
        Level(Player, At(3, Blocks, WoodenBox), At(6, Blocks, GlassBox, Ice));
        // LeftControl hits the wooden box at 3, next to the player, and Z shoots the glass box at
        // 6. Each break leaves one explosion.
        string output = Play("key LeftControl", "frames 30", "key Z", "frames 30", "key D 10", "dump");
        Assert.Contains("Sound: woodCrack", output);
        Assert.Contains("Sound: glassCrack", output);
        Assert.Equal(2, output.Split("Explosion(Clone)").Length - 1);
        // Ten frames of D then reach x 2.6, the same distance as on empty ground in the pause
        // scenario, so the broken box no longer blocks the way.
        Assert.Contains("Player(Clone) tag=Player pos=(2.6,1,0)", output);
    }

    [Fact]
    public void TheExitDoorEndsTheLevel()
    {
        Driver.Start();
        Level(Player, At(5, Items, Door));
        // 40 frames of D bring the player from 2 to the door at 5, and 50 more frames let the end
        // text show.
        string output = Play("key D 40", "frames 50", "dump EndText");
        Assert.Contains("Sound: win", output);
        Assert.Contains("You win!", output);
    }

    [Fact]
    public void WinAndLoseScreens()
    {
        Driver.Start();
        Level(Player, At(3, Items, Diamond), At(4, Items, Diamond));
        string win = Play("key D 30", "frames 60", "dump");
        Assert.Contains("EndText tag=Untagged pos=(0,0,0) text=\"You win!\"", win);
        // The level has no door; both diamonds at 3 and 4 are picked up on the way, hence "2 / 2".
        Assert.Contains("text=\"2 / 2 diamonds collected\"", win);
        Assert.Contains("GameOverMenu tag=Untagged pos=(0,0,0) alpha=1", win);
        Assert.Contains("EndExitToEditor ", win);
        // A local level offers the editor exit and no rating tab.
        Assert.DoesNotContain("RateTab", win);
        // Restart rebuilds the same level. Holding A for 70 frames then falls off the left end.
        string lose = Driver.Run("click EndRestart", "frames 1", "key A 70", "frames 60", "dump");
        Assert.Contains("text=\"You lose!\"", lose);
        Assert.Contains("EndExitToEditor ", lose);
        // The lose screen has no diamond result line.
        Assert.DoesNotContain("ResultText", lose);
    }

    [Fact]
    public void PauseRestartAndExitToMenuOrEditor()
    {
        Driver.Start();
        Level(Player);
        string paused = Play("click PauseButton", "key D 10", "dump PauseMenu", "dump Player(Clone)");
        Assert.Contains("alpha=1", paused);
        // While paused, ten frames of D leave the player at its start.
        Assert.Contains("pos=(2,1,0)", paused);
        string player = Driver.Run("click PauseResume", "key D 10", "dump Player(Clone)", "click PauseButton", "frames 12", "click PauseRestart",
            "frames 1", "dump Player(Clone)", "key D 10", "dump Player(Clone)");
        // The regex needs the three positions in this order: moved after resume, back at the start
        // after restart, moved again.
        Assert.Matches(@"pos=\(2\.6,1,0\)[\s\S]*pos=\(2,1,0\)[\s\S]*pos=\(2\.6,1,0\)", player);
        // The twelve frames let the pause menu fade in before its buttons can be clicked.
        Assert.Contains("MainMenu ", Driver.Run("click PauseButton", "frames 12", "click PauseExitToMenu", "frames 1", "dump MainMenu"));
        // Play starts a fresh game from the menu, so the editor exit is tried from a new pause.
        Assert.Contains("LevelEditor ", Play("click PauseButton", "frames 12", "click PauseExitToEditor", "frames 1", "dump LevelEditor"));
    }

    [Fact]
    public void AGameLeftWhilePlayingIsNotPausedByALaterInterstitial()
    {
        Driver.Start();
        Level(Player, At(4, Items, Door));
        // The first game is left through the pause menu.
        Play("click PauseButton", "frames 12", "click PauseExitToMenu");
        UnityEngine.Random.InitState(1); // GameController's Random.Range(0, 2) gives 1: an interstitial is loaded
        // The second game reaches the door at 4 and ends. The assertions check that no
        // interstitial is left waiting and that the time scale is 1.
        Play("key D 30", "frames 70");
        Assert.False(GoogleMobileAd.IsInterstitialReady);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RatingAnOnlineLevelIsStoredAndRestored()
    {
        Publish(Player, At(3, Items, Door));
        // Seventy frames end the shared level, whose door is one cell from the player. Four stars
        // are given before leaving to the menu.
        PlayOnline("frames 70", "click Rate4", "click EndExitToMenu");
        // GetScoreLevel gives back 4, the SetScore button with 3 typed prints OK, and the next
        // read gives 3.
        Assert.Equal("4\nOK\n3\n", Driver.Run("frames 1", "call Online GetScoreLevel 1", "type Score 3", "click SetScore", "call Online GetScoreLevel 1"));
        PlayOnline("frames 60");
        // Replaying shows the stored 3: three stars filled and the fourth empty.
        Assert.Equal("StarFilled", GameObject.Find("Rate3").GetComponent<Image>().sprite.name);
        Assert.Equal("StarEmpty", GameObject.Find("Rate4").GetComponent<Image>().sprite.name);
        // The uploaded file stays in the FTP folder, so each online scenario deletes it at the
        // end.
        File.Delete(OnlineTests.FtpRoot + "1_level.txt");
    }

    [Fact]
    public void AnOnlineLevelLoadsFromTheFtpServer()
    {
        Publish(Player, At(5, Items, Door));
        string output = PlayOnline("dump");
        // The dump includes the downloaded file's name, which leads with the level id.
        Assert.Contains("1_level.txt\n", output);
        Assert.Contains("Door(Clone) tag=Finish pos=(5,1.5,0)", output);
        // Shared levels have no editor exit in the pause menu.
        Assert.DoesNotContain("PauseExitToEditor", output);
        File.Delete(OnlineTests.FtpRoot + "1_level.txt");
    }
}
