/*
 * Holds five ad placements as static fields, each built once in the static constructor from the
 * shared AdSwitcherConfigLoader instance, a placement name and the debug flag. Callers go through
 * the static methods, which check shared flags first. HasRemoveAdsItem makes the show, load and
 * hide methods return early, except HideBanner. EnableInterstitial gates only the top
 * interstitial. Initialize starts loading the config from the given URL and then positions the
 * rectangle.
 */
using System;
using UnityEngine;

public static class AdSwitcher
{
    public static readonly bool iOSReviewMode = false;
    const bool IsDebugMode = false;
    public static readonly AdSwitcherInterstitial VideoHint;
    static readonly AdSwitcherInterstitial InterstitialNext;
    static readonly AdSwitcherInterstitial InterstitialTop;
    static readonly AdSwitcherBannerView RectangleClear;
    static readonly AdSwitcherBannerView Banner;

    static AdSwitcher()
    {
        VideoHint = new AdSwitcherInterstitial(
            AdSwitcherConfigLoader.Instance,
            "video_hint",
            IsDebugMode);

        InterstitialNext = new AdSwitcherInterstitial(
            AdSwitcherConfigLoader.Instance,
            "interstitial_next",
            IsDebugMode);

        InterstitialTop = new AdSwitcherInterstitial(
            AdSwitcherConfigLoader.Instance,
            "interstitial_top",
            IsDebugMode);

        RectangleClear = new AdSwitcherBannerView(
            AdSwitcherConfigLoader.Instance,
            "rectangle_clear",
            BannerAdSize.Size_300x250,
            BannerAdAlign.TopCenter,
            BannerAdMargin.Zero,
            IsDebugMode);

        Banner = new AdSwitcherBannerView(
            AdSwitcherConfigLoader.Instance,
            "banner",
            BannerAdSize.Size_320x50,
            BannerAdAlign.BottomCenter,
            BannerAdMargin.Zero,
            IsDebugMode);
    }

    /// <summary>
    /// Defaults to true and is checked only by ShowInterstitialTop; ShowInterstitialNext ignores
    /// it.
    /// </summary>
    public static bool EnableInterstitial
    {
        get; set;
    } = true;

    public static bool EnableResumeInterstitial
    {
        get; set;
    }

    public static bool HasRemoveAdsItem
    {
        get; set;
    }

    public static void Initialize(string configUrl)
    {
        AdSwitcherConfigLoader.Instance.StartLoad(configUrl);

        InitRectangle();
    }

    static void InitRectangle()
    {
        var screenSize = RectangleClear.GetScreenSize();
        var size = RectangleClear.GetSize();
        // The top margin is 46% of the vertical space the rectangle leaves free. For a screen
        // height of 1920 and a rectangle height of 250 it is (1920 - 250) * 0.46 = 768.2, in
        // whatever units GetScreenSize and GetSize report.
        var pos = (screenSize.y - size.y) * 0.46f;
        RectangleClear.SetPosition(BannerAdAlign.TopCenter,
            new BannerAdMargin { Top = pos });
    }

    public static void ShowRectangle(int logLevelNumber, int logStageNumber)
    {
        if (HasRemoveAdsItem)
        {
            return;
        }

        if (!RectangleClear.IsLoaded())
        {
            return;
        }

        RectangleClear.Show();
    }

    public static void HideRectangle()
    {
        if (HasRemoveAdsItem)
        {
            return;
        }
        // An exception from Hide is reported through GAWrapper.LogException with its stack trace
        // instead of reaching the caller.
        try
        {
            RectangleClear.Hide();
        }
        catch(Exception e)
        {
            GAWrapper.LogException(e.StackTrace, false);
        }
    }

    public static void LoadRectangle()
    {
        if (HasRemoveAdsItem)
        {
            return;
        }

        RectangleClear.Load(false);
    }

    public static void ShowAndLoadBanner()
    {
        if (HasRemoveAdsItem)
        {
            return;
        }

        // The banner passes true to Load, while LoadRectangle passes false and relies on
        // ShowRectangle to display it once IsLoaded is true.
        Banner.Load(true);
    }

    public static void ShowInterstitialTop()
    {
        if (HasRemoveAdsItem)
        {
            return;
        }

        if (!EnableInterstitial)
            return;

        InterstitialTop.Show();
    }

    public static void ShowInterstitialNext(
        Action<AdConfig, bool, bool> onClose,
        int logLevelNumber,
        int logStageNumber)
    {
        if (HasRemoveAdsItem)
        {
            // The close callback still runs, with a null config and both flags false, so a caller
            // that continues its flow on close is not left waiting.
            if (onClose != null)
            {
                onClose(null, false, false);
            }

            return;
        }

        // A null onClose leaves whichever handler an earlier call set in place.
        if (onClose != null)
        {
            InterstitialNext.SetAdClosedHandler(onClose);
        }

        InterstitialNext.Show();
    }

    public static void HideBanner()
    {
        Banner.Hide();
    }
}
