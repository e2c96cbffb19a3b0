// Stand-in for the mobile ad service plugin (not the plugin): keeps its settings, readies and "shows" ads, displays nothing
// but a line for each banner shown or removed and each interstitial shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { BANNER }

public class GoogleMobileAdBanner
{
    public int id;

    public void Show()
    {
        Debug.Log("Ad banner " + id + " shown");
    }
}

public static class GoogleMobileAd
{
    private static List<string> testDevices = new List<string>();
    private static Dictionary<int, GoogleMobileAdBanner> banners = new Dictionary<int, GoogleMobileAdBanner>();

    public static event Action OnInterstitialOpened;

    public static bool IsInited { get; private set; }
    public static bool IsInterstitialReady { get; private set; }
    private static string[] interstitialUnitIDs;
    private static string[] bannerUnitIDs;

    public static void Init()
    {
        IsInited = true;
    }

    public static void AddTestDevice(string deviceID)
    {
        testDevices.Add(deviceID);
    }

    public static void SetInterstisialsUnitID(string androidUnitID, string iosUnitID, string wp8UnitID)
    {
        interstitialUnitIDs = new string[] { androidUnitID, iosUnitID, wp8UnitID };
    }

    public static void SetBannersUnitID(string androidUnitID, string iosUnitID, string wp8UnitID)
    {
        bannerUnitIDs = new string[] { androidUnitID, iosUnitID, wp8UnitID };
    }

    public static void LoadInterstitialAd()
    {
        // Ready at once here, with no request sent, unlike the plugin, which reports readiness
        // only after an ad has loaded.
        IsInterstitialReady = true;
    }

    public static void ShowInterstitialAd()
    {
        IsInterstitialReady = false;
        Debug.Log("Ad interstitial shown");
        if (OnInterstitialOpened != null)
        {
            OnInterstitialOpened();
        }
    }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        GoogleMobileAdBanner banner = new GoogleMobileAdBanner();
        while (banners.ContainsKey(banner.id))
        {
            banner.id++;
        }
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
        if (banners.Remove(id))
        {
            Debug.Log("Ad banner " + id + " removed");
        }
    }
}
