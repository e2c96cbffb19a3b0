/*
 * Exercises registration, login, upload, download, ratings and paging through the Menu scene's
 * Online object, against the MySQL database and the FTP folder. Each scenario starts from empty
 * tables and a fresh Menu scene with one local level file and one registered, logged-in user. It
 * then compares the printed results of calls and clicks, line by line, with exact strings or
 * patterns. Query reads single values straight from the database where the printed output cannot
 * show them, and scenarios that upload delete the FTP file afterwards.
 */
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using Xunit;

// Online jobs through the Menu scene's object Online (WorkFTP, DatabaseController, FTPController).
public class OnlineTests
{
    public const string FtpRoot = "/var/tmp/levels-ftp/";
    /// <summary>
    /// Uploaded files are named by the level id, an underscore and the local file name.
    /// </summary>
    const string Uploaded = FtpRoot + "1_online_level.txt";

    internal static void EmptyTables()
    {
        // Clears users, levels and ratings, so each scenario sees only what it writes itself.
        Query("DELETE FROM USERS; DELETE FROM LEVELS; DELETE FROM USER_LEVEL_RATING");
    }

    static string Query(string sql)
    {
        using (MySqlConnection connection = new MySqlConnection("server=db.example;user=YOUR_DB_USER;database=le_base;password=YOUR_DB_PASSWORD"))
        {
            connection.Open();
            // ExecuteScalar gives the first column of the first row, turned into text; a COUNT
            // comes back as "0" or "2". For the DELETE statements the result is ignored.
            return string.Join(",", new MySqlCommand(sql, connection).ExecuteScalar());
        }
    }

    // Empty tables, a fresh Menu scene with the local level file "online_level", alice registered, then the lines.
    static string Menu(params string[] lines)
    {
        EmptyTables();
        Driver.Start();
        // One object at (2, 1), category 1 prefab 0, so the file is a small level with content.
        Driver.SaveLevel("online_level", (2, 1, 1, 0, 0));
        // Registering prints True as the first output line and leaves the user logged in.
        return Driver.Run(new[] { "frames 1", "call Online RegistrationNewUser alice secret" }.Concat(lines).ToArray());
    }

    static string Local
    {
        get
        {
            return Path.Combine(Driver.Data, "online_level.txt");
        }
    }

    [Fact]
    public void RegisterLoginUserNameRenameAndUserExists()
    {
        string output = Menu("call Online GetUserName", "call Online RenameUser alicia", "call Online UserExists alicia",
            "call Online UserExists alice", "call Online Login alicia secret", "call Online GetUserID");
        // Seven calls print six lines because RenameUser prints nothing. After it, the new name
        // exists and the old one does not, login under the new name succeeds, and the user id is
        // 1.
        Assert.Equal("True\nalice\nTrue\nFalse\nTrue\n1\n", output);
    }

    [Fact]
    public void UploadWritesTheDatabaseRowAndTheFtpFile()
    {
        string output = Menu("type FileName online_level", "click Upload", "call Online GetLevelList 10 1");
        // The row carries the file name, the author, rating 0, an FTP path of id and name, and a
        // rating count of 0.
        Assert.Contains("name=online_level author=alice rating=0 path=1_online_level.txt cnt_score=0 level_id=1 level_creator_id=1", output);
        // The FTP copy has the same bytes as the local file.
        Assert.Equal(File.ReadAllBytes(Local), File.ReadAllBytes(Uploaded));
        File.Delete(Uploaded);
    }

    [Fact]
    public void LoadDownloadsALevelByNameIntoTheDataFolder()
    {
        Menu("type FileName online_level", "click Upload", "click Load");
        // Load saves the download under its server name, id prefix included, beside the local
        // file.
        Assert.Equal(File.ReadAllBytes(Local), File.ReadAllBytes(Path.Combine(Driver.Data, "1_online_level.txt")));
        File.Delete(Uploaded);
    }

    [Fact]
    public void ShowLocalAndServerLevelsPrintTheirNames()
    {
        string output = Menu("click ShowServer", "call Online UploadLevel online_level .txt", "click ShowServer", "click ShowLocal");
        // UploadLevel prints nothing. The four lines are the registration, the server list before
        // and after the upload, and the local list.
        Assert.Equal("True\nнет уровней\nНазвание уровня = online_level рейтинг = 0 путь = 1_online_level.txt кол-во оценок = 0\nLevel Name = online_level\n", output);
    }

    [Fact]
    public void RateOwnLevelCheckPagesLastPageAndDelete()
    {
        string output = Menu("call Online UploadLevel first .txt", "call Online UploadLevel second .txt", "call Online IsMineLevel 1",
            "call Online RegistrationNewUser bob secret", "call Online IsMineLevel 1", "call Online SetScoreLevel 2 5", "call Online GetScoreLevel 2",
            "call Online GetLevelList 1 1", "call Online IsLastPage 1 1", "call Online GetLevelList 1 2", "call Online IsLastPage 1 2",
            "call Online DeleteLevel 2", "call Online GetScoreLevel 2", "call Online GetLevelList 10 1");
        // Under the second user, IsMineLevel turns False, and a 5 on level 2 gives it one rating.
        // Pages of one level show second, then first, and only page 2 is last. After DeleteLevel,
        // level 2's score reads -1 and only first is left.
        Assert.Matches(@"^True\nTrue\nTrue\nFalse\n5\nname=second author=alice rating=5 .* cnt_score=1 .*\n1 items\nFalse\n"
            + @"name=first .*\n1 items\nTrue\n-1\nname=first .*\n1 items\n$", output);
    }

    [Fact]
    public void OnlineLevelsMenuPagesSharedLevelsWithNameAuthorAndRating()
    {
        string output = Menu(Enumerable.Range(1, 8).Select(i => "call Online UploadLevel level" + i + " .txt").Concat(new[] {
            "call Online RegistrationNewUser bob secret", "call Online SetScoreLevel 8 4", "click OnlineLevelsButton", "frames 12",
            "dump OnlineLevelName", "dump OnlineLevelAuthor", "dump OnlineLevelRating", "dump OnlinePrevLevels", "click OnlineNextLevels",
            "dump OnlineLevelName", "dump OnlinePageLabel", "dump OnlineNextLevels", "click OnlinePrevLevels", "dump OnlinePageLabel" }).ToArray());
        // Level 8, the only rated one, leads page 1 ahead of levels 1 to 6. Level 7 moves to page
        // 2, and the labels read 2, then 1.
        Assert.Equal("level8,level1,level2,level3,level4,level5,level6,level7,2,1", MenuTests.Texts(output, "OnlineLevelName") + "," + MenuTests.Texts(output, "OnlinePageLabel"));
        Assert.Equal("alice,alice,alice,alice,alice,alice,alice", MenuTests.Texts(output, "OnlineLevelAuthor"));
        // Rating 4 for level 8, then 0 for an unrated level.
        Assert.StartsWith("4,0,", MenuTests.Texts(output, "OnlineLevelRating"));
        // Dumps of hidden page buttons print nothing: there is no previous button on the first
        // page and no next button on the last.
        Assert.DoesNotContain("OnlinePrevLevels ", output);
        Assert.DoesNotContain("OnlineNextLevels ", output);
    }

    [Fact]
    public void RegisteringAnExistingUserAndLoggingInWithAWrongPasswordAreRefused()
    {
        string output = Menu("call Online RegistrationNewUser alice other", "call Online GetUserID", "call Online Login alice other",
            "call Online InLogin", "call Online GetUserName", "call Online RegistrationNewUser bob secret");
        // A refused registration prints False and keeps the logged-in user's id 1. A wrong
        // password prints False and also ends the session, so InLogin is False and GetUserName
        // reports no login.
        Assert.Equal("True\nFalse\n1\nFalse\nFalse\nYou not logged in\nTrue\n", output);
        // Passwords are stored salted and hashed: not as typed, and the same password differs between users.
        Assert.Equal("0", Query("SELECT COUNT(1) FROM USERS WHERE PASSWORD LIKE '%secret%'"));
        Assert.Equal("2", Query("SELECT COUNT(DISTINCT PASSWORD) FROM USERS"));
    }

    [Fact]
    public void RatingsAreAveragedAndAChangedRatingReplacesTheOldOne()
    {
        string output = Menu("call Online UploadLevel online_level .txt", "call Online RegistrationNewUser bob secret", "call Online SetScoreLevel 1 4",
            "call Online RegistrationNewUser carol secret", "call Online SetScoreLevel 1 2", "call Online GetLevelList 10 1",
            "call Online SetScoreLevel 1 5", "call Online GetLevelList 10 1", "call Online GetScoreLevel 1");
        // Ratings of 4 and 2 average 3, with two ratings counted.
        Assert.Contains("rating=3 path=1_online_level.txt cnt_score=2", output);
        // When the second rater changes 2 to 5, the count stays 2 and the average becomes (4 + 5)
        // / 2 = 4.5.
        Assert.Contains("rating=4.5 path=1_online_level.txt cnt_score=2", output);
        // GetScoreLevel gives the logged-in user's own rating, 5, not the average.
        Assert.EndsWith("1 items\n5\n", output);
    }

    [Fact]
    public void UploadingAgainKeepsOneRowAndAnUnknownLevelHasNoPath()
    {
        string output = Menu("type FileName online_level", "click Upload", "click Upload", "call Online GetLevelList 10 1", "call Online GetLevelPath unknown");
        // A second upload of the same file leaves one row, and an unknown name's path prints as an
        // empty line.
        Assert.EndsWith("1 items\n\n", output);
        File.Delete(Uploaded);
    }
}
