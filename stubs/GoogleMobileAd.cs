// Stand-in for the mobile ad service plugin (not the plugin): keeps its settings, readies and "shows" ads, displays nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { BANNER, SMART_BANNER, MEDIUM_RECTANGLE, FULL_BANNER, LEADERBOARD }

public class GoogleMobileAdBanner
{
    public int id;
    public TextAnchor anchor;
    public GADBannerSize size;
    public bool IsShown { get; private set; }

    public GoogleMobileAdBanner(int id, TextAnchor anchor, GADBannerSize size)
    {
        this.id = id;
        this.anchor = anchor;
        this.size = size;
    }

    public void Show()
    {
        IsShown = true;
    }
}

public static class GoogleMobileAd
{
    private static List<string> testDevices = new List<string>();
    private static Dictionary<int, GoogleMobileAdBanner> banners = new Dictionary<int, GoogleMobileAdBanner>();
    private static int nextBannerID;

    public static event Action OnInterstitialOpened;

    public static bool IsInited { get; private set; }
    public static bool IsInterstitialReady { get; private set; }
    public static List<string> TestDevices { get { return testDevices; } }
    public static string[] InterstitialUnitIDs { get; private set; }
    public static string[] BannerUnitIDs { get; private set; }

    public static void Init()
    {
        IsInited = true;
    }

    public static void AddTestDevice(string deviceID)
    {
        if (!testDevices.Contains(deviceID))
        {
            testDevices.Add(deviceID);
        }
    }

    public static void SetInterstisialsUnitID(string androidUnitID, string iosUnitID, string wp8UnitID)
    {
        InterstitialUnitIDs = new string[] { androidUnitID, iosUnitID, wp8UnitID };
    }

    public static void SetBannersUnitID(string androidUnitID, string iosUnitID, string wp8UnitID)
    {
        BannerUnitIDs = new string[] { androidUnitID, iosUnitID, wp8UnitID };
    }

    public static void LoadInterstitialAd()
    {
        IsInterstitialReady = true;
    }

    public static void ShowInterstitialAd()
    {
        IsInterstitialReady = false;
        if (OnInterstitialOpened != null)
        {
            OnInterstitialOpened();
        }
    }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        GoogleMobileAdBanner banner = new GoogleMobileAdBanner(nextBannerID++, anchor, size);
        banners[banner.id] = banner;
        return banner;
    }

    public static GoogleMobileAdBanner GetBanner(int id)
    {
        GoogleMobileAdBanner banner;
        return banners.TryGetValue(id, out banner) ? banner : null;
    }

    public static void DestroyBanner(int id)
    {
        banners.Remove(id);
    }
}
