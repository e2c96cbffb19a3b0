/*
 * Connects the Unity game to a MySQL database for user accounts, online levels and per-user level
 * ratings, reached through a static Instance set in Awake. The logged-in user's ID is kept in
 * userID and mirrored to PlayerPrefs under USERID, so a session survives restarts; 0 means nobody
 * is logged in. Public methods build SQL and pass it to private helpers, each of which opens a
 * fresh connection, runs one command and closes the connection in a finally block. Most level and
 * rating queries are scoped to the current userID.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using MySql.Data.MySqlClient;
public class DatabaseController : MonoBehaviour
{
    /// <summary>
    /// Singleton handle assigned in Awake; other scripts reach the database through it, and a later
    /// Awake on another instance replaces it.
    /// </summary>
    public static DatabaseController Instance;

    private MySqlConnection conn;
    /// <summary>
    /// Current session's user ID; 0 means not logged in, which InLogin and the ID-scoped queries
    /// rely on.
    /// </summary>
    private int userID;
    /// <summary>
    /// Set once a connection has been opened, so CloseConnection does not call Close on a null
    /// connection before the first open.
    /// </summary>
    private bool connectOpen;

    private string databaseName = "le_base";
    private string databaseServer = "db.example";
    private string databaseUser = "YOUR_DB_USER";
    private string databaseUserPassword = "YOUR_DB_PASSWORD";

    private void Awake()
    {
        Instance = this;
        // PlayerPrefs.GetInt returns 0 when the key is missing, so a first launch starts logged
        // out; SetUserID writes the value back.
        SetUserID(PlayerPrefs.GetInt("USERID"));
    }
    void Start()
    {
    }

    public void SetUserID(int inUserID)
    {
        userID = inUserID;
        // Persisting here means every registration, login or failed login is remembered across
        // restarts.
        PlayerPrefs.SetInt("USERID", userID);
    }
    public int GetUserID()
    {
        return userID;
    }

    public void OpenConnection()
    {
        string connectionString = "server=" + databaseServer + ";user=" + databaseUser + ";database=" + databaseName + ";password=" + databaseUserPassword + ";";
        // A new connection object is made on every call, so each query helper works on its own
        // connection.
        conn = new MySqlConnection(connectionString);
        conn.Open();
        connectOpen = true;
    }

    public void CloseConnection()
    {
        if (connectOpen) conn.Close();
    }

    // выполняем sql запрос с возвращением числа
    private float SQLExecuteReturnFloat(string sql, params MySqlParameter[] parameters)
    {
        // Each helper opens and closes its own connection, so helpers can be called back to back,
        // and the finally block closes it even when the command throws.
        OpenConnection();
        try
        {
            MySqlCommand command = new MySqlCommand(sql, conn);
            command.Parameters.AddRange(parameters);
            return (float)command.ExecuteScalar();
        }
        finally
        {
            CloseConnection();
        }
    }

    // выполняем sql запрос с возвращением числа
    private int SQLExecuteReturnInt(string sql, params MySqlParameter[] parameters)
    {
        OpenConnection();
        try
        {
            MySqlCommand command = new MySqlCommand(sql, conn);
            command.Parameters.AddRange(parameters);
            // Parsing the ToString form accepts whatever numeric type the scalar comes back as,
            // for example the 64-bit value of COUNT.
            return int.Parse(command.ExecuteScalar().ToString());
        }
        finally
        {
            CloseConnection();
        }
    }

    // выполняем sql запрос с возвращением строки
    private string SQLExecuteReturnString(string sql, params MySqlParameter[] parameters)
    {
        OpenConnection();
        try
        {
            MySqlCommand command = new MySqlCommand(sql, conn);
            command.Parameters.AddRange(parameters);
            return command.ExecuteScalar().ToString();
        }
        finally
        {
            CloseConnection();
        }
    }

    // выполняем sql запрос без возвращения значения
    private void SQLExecuteNonReturn(string sql, params MySqlParameter[] parameters)
    {
        OpenConnection();
        try
        {
            MySqlCommand command = new MySqlCommand(sql, conn);
            command.Parameters.AddRange(parameters);
            command.ExecuteNonQuery();
        }
        finally
        {
            CloseConnection();
        }
    }

    // Получаем максимальный PK для таблицы
    private int GetMaxPK(string tableName)
    {
        // IFNULL turns an empty table into 0, so callers that add 1 give the first row ID 1.
        return SQLExecuteReturnInt("SELECT IFNULL(MAX(ID),0) FROM " + tableName);
    }

    // регистрация пользователя
    public bool RegistrationNewUser(string nameUser, string passwordUser)
    {
        // проверяем, что пользователя в базе нет
        int userCount = SQLExecuteReturnInt("SELECT COUNT(1) FROM USERS WHERE NAME=@name", new MySqlParameter("@name", nameUser));
        // Only a name not yet in USERS is registered; otherwise nothing is written and false is
        // returned.
        if (userCount == 0)
        {
            // вычисляем новый ID
            int newID = GetMaxPK("USERS");
            // The next ID is one past the current maximum, e.g. a highest ID of 7 gives the new
            // user 8.
            newID++;
            // кодируем пароль пользователя
            string encodePassword = Encode(passwordUser);
            // создаем учетную запись
            SQLExecuteNonReturn("INSERT INTO USERS(ID, NAME, PASSWORD) VALUES (" + newID.ToString() + ", @name, @password)", new MySqlParameter("@name", nameUser), new MySqlParameter("@password", encodePassword));
            // The new account becomes the session user right away, so no separate login is needed
            // after registering.
            SetUserID(newID);
            return true;
        }
        else
        {
            return false;
        }
    }

    // Выполнено ли подключение к сессии
    public bool InLogin()
    {
        return GetUserID() != 0;
    }
    // кодирование: соль и хеш PBKDF2; для проверки соль берется из сохраненного значения
    private string Encode(string inValue, string encodedValue = null)
    {
        byte[] salt = encodedValue == null ? RandomNumberGenerator.GetBytes(16) : Convert.FromBase64String(encodedValue.Split(':')[0]);
        // The result is "salt:hash" with both parts in Base64, from 16 salt bytes and a 32-byte
        // hash. Because verification reuses the stored salt, the same password yields the same
        // string, which lets Login compare it in SQL by equality.
        return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(inValue, salt, 100000, HashAlgorithmName.SHA256, 32));
    }

    // декодирование
    private string Decode(string inValue)
    {
        return inValue;
    }

    // производим логин в системе
    public bool Login(string nameUser, string passwordUser)
    {
        // MAX with IFNULL always returns one row, so an unknown name yields a value instead of no
        // result.
        string storedPassword = SQLExecuteReturnString("SELECT IFNULL(MAX(PASSWORD),'') FROM USERS WHERE NAME=@name", new MySqlParameter("@name", nameUser));
        // The password is re-encoded with the salt from the stored value and matched together with
        // the name; a mismatch returns ID 0, and SetUserID is called either way, so a failed login
        // also clears the saved session.
        SetUserID(SQLExecuteReturnInt("SELECT IFNULL(MAX(ID),0) FROM USERS WHERE NAME=@name AND PASSWORD=@password", new MySqlParameter("@name", nameUser), new MySqlParameter("@password", Encode(passwordUser, storedPassword))));
        if (GetUserID() == 0) return false;
        return true;
    }

    // проверяем наличие файла
    public bool ExistFile(string fileName)

    {
        // Level names are matched per creator only; the same name under another user's ID does not
        // count.
        return SQLExecuteReturnInt("SELECT IFNULL(COUNT(1),0) FROM LEVELS WHERE ID_CREATOR=" + GetUserID().ToString() + " AND NAME=@name", new MySqlParameter("@name", fileName)) != 0;
    }

    // загружаем файл
    public void UploadLevel(string fileName, string fileExtension)
    {
        // проверяем наличие такого файла
        if (!ExistFile(fileName))
        {
            // Only a row in LEVELS is written; when the name already exists for this user the call
            // does nothing.
            int newID = GetMaxPK("LEVELS");
            // The stored path is the creator ID, an underscore, the name and the extension, e.g.
            // user 5 uploading "castle" with ".json" gets "5_castle.json".
            newID++;
            // вставляем файл
            SQLExecuteNonReturn("INSERT INTO LEVELS (ID, NAME, ID_CREATOR, PATH) VALUES (" + newID.ToString() + ", @name, " + GetUserID().ToString() + ", @path)", new MySqlParameter("@name", fileName), new MySqlParameter("@path", GetUserID().ToString() + "_" + fileName + fileExtension));
        }
    }

    // получаем путь к файлу уровня
    public string GetLevelPath(string fileName)
    {
        if (ExistFile(fileName))
        {
            // Existence is checked first so this scalar query finds a row; it uses the same
            // creator and name filter as ExistFile.
            return SQLExecuteReturnString("SELECT PATH FROM LEVELS WHERE ID_CREATOR=" + GetUserID().ToString() + " AND NAME=@name", new MySqlParameter("@name", fileName));
        }
        // если файла нет, возвращаем пустую строку
        else
        {
            return string.Empty;
        }
    }

    // выводим список уровней в лог
    public void ShowLevels()
    {
        OpenConnection();
        try
        {
            string commandString = "SELECT NAME, RATING, PATH, CNT_SCORE FROM LEVELS";
            MySqlCommand command = new MySqlCommand(commandString, conn);
            // The column ordinals read below follow the order of the SELECT list.
            MySqlDataReader reader = command.ExecuteReader();

            // результаты
            string name = string.Empty;
            float rating = 0;
            string path = string.Empty;
            int cnt_score = 0;

            // HasRows lets an empty table log one message instead of nothing.
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    name = reader.GetString(0);
                    rating = reader.GetFloat(1);
                    path = reader.GetString(2);
                    cnt_score = reader.GetInt32(3);
                    Debug.Log("Название уровня = " + name + " рейтинг = " + rating.ToString() + " путь = " + path + " кол-во оценок = " + cnt_score.ToString());
                }
            }
            else
            {
                Debug.Log("нет уровней");
            }
            reader.Close();
        }
        finally
        {
            CloseConnection();
        }
    }
    // получаем список уровней для страницы
    public List<OnlineLevelAttributes> GetLevelList(int levelShowCount, int currentPage)
    {
        OpenConnection();
        // Pages are 1-based: with 10 levels per page, page 3 gives offset 20 and returns rows 21
        // to 30.
        int startPosition = (currentPage - 1) * levelShowCount;
        List<OnlineLevelAttributes> levels = new List<OnlineLevelAttributes>();
        // Sorting by RATING*CNT_SCORE ranks levels by the sum of all their scores, then by number
        // of scores, with ID as the final tiebreak; the inner join leaves out levels whose creator
        // has no USERS row.
        string commandString = "SELECT LEVELS.NAME, LEVELS.RATING, LEVELS.PATH, LEVELS.CNT_SCORE, USERS.NAME AS AUTHOR, LEVELS.ID, LEVELS.ID_CREATOR FROM LEVELS JOIN USERS ON LEVELS.ID_CREATOR = USERS.ID ORDER BY LEVELS.RATING*LEVELS.CNT_SCORE DESC,LEVELS.CNT_SCORE DESC , LEVELS.ID  LIMIT " + startPosition.ToString() + ", " + levelShowCount.ToString();
        try
        {
            MySqlCommand command = new MySqlCommand(commandString, conn);
            MySqlDataReader reader = command.ExecuteReader();

            // результаты
            string name = string.Empty;
            float rating = 0;
            string path = string.Empty;
            int cnt_score = 0;
            string author = string.Empty;
            int level_id = 0; // id уровня
            int level_creator_id = 0;
            if (reader.HasRows)
            {
                while (reader.Read())
                {

                    name = reader.GetString(0);
                    rating = reader.GetFloat(1);
                    path = reader.GetString(2);
                    cnt_score = reader.GetInt32(3);
                    author = reader.GetString(4);
                    level_id = reader.GetInt32(5);
                    level_creator_id = reader.GetInt32(6);
                    // Ordinals 0 to 6 match the SELECT list, including the author name taken from
                    // USERS.
                    levels.Add(new OnlineLevelAttributes(name, author, rating, path, cnt_score, level_id, level_creator_id));
                }
            }
            reader.Close();
        }
        finally
        {
            CloseConnection();
        }
        // With no matching rows the list is returned empty, not null.
        return levels;
    }

    //оценка уровня
    public void SetScoreLevel(int levelID, int score)
    {
        int id_user = GetUserID();
        // A value of -1 from GetScoreLevel means this user has not rated the level yet.
        int currentScore = GetScoreLevel(levelID);

        // A first rating folds the score into the running average and adds one to the count:
        // average 4 over 3 scores plus a 2 gives (12+2)/4 = 3.5. A re-rating swaps the old score
        // for the new one and keeps the count: average 3.5 over 4 with old 2 and new 5 gives
        // (14+5-2)/4 = 4.25.
        if(currentScore == -1)
        {
            // обновялем рейтинг
            SQLExecuteNonReturn("UPDATE LEVELS SET RATING=(RATING*CNT_SCORE+" + score.ToString() + ")/(CNT_SCORE+1),CNT_SCORE=CNT_SCORE+1 WHERE ID=" + levelID.ToString());
            // вносим пользователя в список  
            SQLExecuteNonReturn("INSERT INTO USER_LEVEL_RATING(ID_USER, ID_LEVEL, RATING) VALUES (" + id_user.ToString() + ", " + levelID.ToString() + ", " + score.ToString() + ")");
        }
        else
        {
            // обновялем рейтинг
            SQLExecuteNonReturn("UPDATE LEVELS SET RATING=(RATING*CNT_SCORE+" + score.ToString() + "-"+ currentScore.ToString() + ")/(CNT_SCORE) WHERE ID=" + levelID.ToString());
            // вносим пользователя в список  
            SQLExecuteNonReturn("UPDATE USER_LEVEL_RATING SET RATING=" + score.ToString() + " WHERE ID_USER=" + id_user.ToString() + " AND ID_LEVEL="+ levelID.ToString());
        }
        
    }

    // получаем, поставленную оценку
    public int GetScoreLevel(int levelID)
    {
        int id_user = GetUserID();
        // With no row, MAX is NULL and IFNULL turns it into -1, the "not rated" value that
        // SetScoreLevel checks.
        return SQLExecuteReturnInt("SELECT IFNULL(MAX(RATING),-1) FROM USER_LEVEL_RATING WHERE ID_USER=" + id_user.ToString() + " AND ID_LEVEL=" + levelID.ToString());
    }

    // проверяем является ли страница последней
    public bool IsLastPage(int levelShowCount, int currentPage)
    {
        // With 1-based pages, currentPage*levelShowCount is the offset of the following page, e.g.
        // page 2 at 10 per page starts at offset 20.
        int startPosition = currentPage * levelShowCount;
        int endPosition = startPosition + levelShowCount - 1;
        int selectResult = SQLExecuteReturnInt("SELECT IFNULL(MAX(T.ID),-1) FROM (SELECT LEVELS.ID FROM LEVELS JOIN USERS ON LEVELS.ID_CREATOR = USERS.ID ORDER BY LEVELS.RATING DESC, LEVELS.ID LIMIT " + startPosition.ToString() + ", " + endPosition.ToString() + ") T");
        // When no row follows the current page, MAX is NULL, IFNULL gives -1, and the page counts
        // as last.
        return selectResult == -1;
    }

    // проверяем, мой ли этот файл
    public bool IsMineLevel()
    {
        // The level ID comes from the PlayerPrefs key level_id, 0 if never set; a match on both
        // creator and ID means the level belongs to the session user.
        int selectResult = SQLExecuteReturnInt("SELECT IFNULL(MAX(LEVELS.ID),-1) FROM LEVELS WHERE LEVELS.ID_CREATOR = "+ userID.ToString() +" AND LEVELS.ID = " + PlayerPrefs.GetInt("level_id").ToString()); 
        
        return selectResult != -1;
    }
    // проверяем, мой ли этот файл
    public bool IsMineLevel(int levelID)
    {
        // Same check as the parameterless overload, with the level ID passed in directly.
        int selectResult = SQLExecuteReturnInt("SELECT IFNULL(MAX(LEVELS.ID),-1) FROM LEVELS WHERE LEVELS.ID_CREATOR = " + userID.ToString() + " AND LEVELS.ID = " + levelID.ToString());

        return selectResult != -1;
    }


    public string GetUserName()
    {
        int id_user = GetUserID();
        // With no matching ID, such as userID 0, the placeholder text is returned instead of a
        // name.
        return SQLExecuteReturnString("SELECT IFNULL(MAX(NAME),'You not logged in') FROM USERS WHERE ID = " + id_user.ToString()); 
    }

    // удаление уровня
    public void DeleteLevel(int levelID)
    {
        // The level's rating rows in USER_LEVEL_RATING are deleted as well.
        SQLExecuteNonReturn("DELETE FROM LEVELS WHERE ID = " + levelID.ToString());
        SQLExecuteNonReturn("DELETE FROM USER_LEVEL_RATING WHERE ID_LEVEL = " + levelID.ToString());
    }

    // проверка на существование пользователя
    public bool UserExists(string nameUser)
    {
        // IDs start at 1, so a MAX of 0 from IFNULL means no user has that name.
        int checkUserCount = SQLExecuteReturnInt("SELECT IFNULL(MAX(ID),0) FROM USERS WHERE NAME=@name", new MySqlParameter("@name", nameUser));
        if (checkUserCount == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    // переименование пользователя
    public void RenameUser(string newName)
    {
        // Unlike registration, no check for an existing name is made before the update.
        SQLExecuteNonReturn("UPDATE USERS SET USERS.NAME = @name WHERE ID = " + GetUserID().ToString(), new MySqlParameter("@name", newName));
    }
}
