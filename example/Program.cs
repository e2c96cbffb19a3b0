/*
 * Parses the flags and prepares a fresh host with Setup, then runs each line read from standard
 * input as a command until input ends or a line reads "quit".
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The host: sets the device values, registers the scenes in build order, loads Menu, then reads commands.
public static class Program
{
    public static void Main(string[] args)
    {
        string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".platformer-levels");
        bool mobile = false;
        for (int i = 0; i < args.Length; i++)
        {
            // --data takes the next argument as the data folder and skips it; as the last argument
            // it is ignored and the default folder under the user profile stays.
            if (args[i] == "--mobile")
                mobile = true;
            else if (args[i] == "--data" && i + 1 < args.Length)
                dataDir = args[++i];
        }

        Setup(dataDir, mobile);

        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Any exception from a command is printed as its type name and message, and the loop
            // goes on to the next line.
            try
            {
                Commands.Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }

    public static void Setup(string dataDir, bool mobile)
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.systemLanguage = SystemLanguage.English;
        // Set before any scene is built, since BuildGame reads it.
        Scenes.mobile = mobile;

        SceneManager.AddScene("Menu", Scenes.BuildMenu);
        SceneManager.AddScene("LevelEditor", Scenes.BuildLevelEditor);
        SceneManager.AddScene("Game", Scenes.BuildGame);
        SceneManager.LoadScene("Menu");
    }
}
