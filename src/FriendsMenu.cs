/*
 * Friends panel that downloads a text list over FTP, picks the file by system language, parses one
 * entry per line and creates a tab for each. The list is fetched again on every Show until at
 * least one entry has loaded; a failed or empty download makes no tabs. When offline, Show still
 * runs the base fade and only adds a notification.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Net;
using System.Text;
using System.IO;
using UnityEngine.EventSystems;
using I2.Loc;
using System.Collections.Generic;

public class FriendsMenu : BaseMenu
{
    public Transform contentRoot;
    public GameObject friendTabPrefab;
    public EventSystem eventSystem;

    private bool isInited = false;
    private string userNameToFTP = "<FTP_USER>";
    private string passwordToFTP = "<FTP_PASSWORD>";
    private string urlFTP = "ftp://friends.example/";

    private class FriendData
    {
        public int contentType;
        public string friendName;
        public string description;
        public string url;

        public FriendData(int contentType, string friendName, string descr, string url)
        {
            this.contentType = contentType;
            this.friendName = friendName;
            this.description = descr;
            this.url = url;
        }
    }

    private List<FriendData> friendDataList = new List<FriendData>();

    private int referenceDPI = 100;
    private float referencePixelDrag = 8f;

    protected override void Start()
    {
        base.Start();
        // Scales the scroll drag threshold with screen density: at 300 dpi it is 300 / 100 * 8 =
        // 24 pixels, and a dpi of 0 gives 0.
        eventSystem.pixelDragThreshold = Mathf.RoundToInt(Screen.dpi / referenceDPI * referencePixelDrag);
    }

    public override void Show()
    {
        base.Show();
        
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string notif = LocalizationManager.GetTranslation("CHECK_CONNECTION");
            LevelManager.Instance.notification.ShowMessage(notif, false);
            return;
        }
        if (!isInited)
        {
            InitTabs();
        }
    }

    private void InitTabs()
    {
        string friends = getFriendsListString();

        using (var reader = new StringReader(friends))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Each line holds four fields separated by '|': the content type as an integer,
                // then name, description and url. Empty fields are dropped before indexing.
                string[] arr = line.Split("|".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                friendDataList.Add(new FriendData(int.Parse(arr[0]), arr[1], arr[2], arr[3]));
            }
        }

        for (int i = 0; i < friendDataList.Count; i++)
        {
            GameObject g = Instantiate(friendTabPrefab, contentRoot);
            FriendTab ft = g.GetComponent<FriendTab>();
            ft.Init(friendDataList[i].contentType, friendDataList[i].friendName, friendDataList[i].description, friendDataList[i].url);
        }

        if (friendDataList.Count > 0)
            isInited = true;
    }

    private string getFriendsListString()
    {

        using (WebClient request = new WebClient())
        {
            request.Credentials = new NetworkCredential(userNameToFTP, passwordToFTP);
            string fileName = "Friends_eng.txt";

            // Russian, Belarusian and Ukrainian systems get the Russian list; every other language
            // gets the English one.
            if(Application.systemLanguage == SystemLanguage.Russian ||
               Application.systemLanguage == SystemLanguage.Belarusian ||
               Application.systemLanguage == SystemLanguage.Ukrainian)
            {
                fileName = "Friends_rus.txt";
            }

            try
            {
                Uri uri = new Uri(urlFTP);
                byte[] fileData = request.DownloadData(uri + fileName);
                return Encoding.UTF8.GetString(fileData);
            }
            catch (WebException)
            {
                // A failed download returns an empty string, which parses to no entries and leaves
                // the menu uninitialized.
                return string.Empty;
            }
        }

    }
}
