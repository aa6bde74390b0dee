// Stand-in for the ad-switcher SDK (banners, interstitials and rewarded videos; not rebuilt: banners show at once, a full-screen ad closes on the next frame).
using System;
using SdkStandIn;
using UnityEngine;

public class AdConfig
{
}

public enum BannerAdSize
{
    Size_320x50,
    Size_300x250
}

public enum BannerAdAlign
{
    TopCenter,
    BottomCenter
}

public struct BannerAdMargin
{
    public static readonly BannerAdMargin Zero = new BannerAdMargin();
    public float Top;
}

public class AdSwitcherConfigLoader
{
    public static readonly AdSwitcherConfigLoader Instance = new AdSwitcherConfigLoader();

    public void StartLoad(string configUrl)
    {
        SdkCalls.Print("[Ad] config load " + configUrl);
    }
}

public class AdSwitcherInterstitial
{
    // Stand-in only: how the next shown ad ends (the one after it ends as Watched again).
    public enum Outcome
    {
        Watched,
        Failed,
        Skipped
    }

    // Stand-in only: a test sets this before a Show to make that ad fail (result false) or be skipped (isSkip true).
    public static Outcome NextOutcome = Outcome.Watched;

    readonly string name;
    readonly AdConfig config = new AdConfig();
    Action<AdConfig, bool, bool> closedHandler;

    static AdSwitcherInterstitial()
    {
        EngineLoop.OnReset += () => NextOutcome = Outcome.Watched;
    }

    public AdSwitcherInterstitial(AdSwitcherConfigLoader loader, string name, bool isDebugMode)
    {
        this.name = name;
    }

    public void SetAdClosedHandler(Action<AdConfig, bool, bool> handler)
    {
        closedHandler = handler;
    }

    public void Show()
    {
        var outcome = NextOutcome;
        NextOutcome = Outcome.Watched;
        SdkCalls.Print("[Ad] interstitial show " + name);
        SdkCalls.NextFrame(() =>
        {
            SdkCalls.Print("[Ad] interstitial close " + name + " " + outcome);
            if (closedHandler != null)
            {
                closedHandler(config, outcome != Outcome.Failed, outcome == Outcome.Skipped);
            }
        });
    }
}

public class AdSwitcherBannerView
{
    static readonly Vector2 ScreenSize = new Vector2(640f, 1136f);

    readonly string name;
    readonly BannerAdSize size;
    bool loaded;

    public AdSwitcherBannerView(AdSwitcherConfigLoader loader, string name, BannerAdSize size, BannerAdAlign align, BannerAdMargin margin, bool isDebugMode)
    {
        this.name = name;
        this.size = size;
    }

    public Vector2 GetScreenSize()
    {
        // Always 640 by 1136 in this stub, whatever the device screen is.
        return ScreenSize;
    }

    public Vector2 GetSize()
    {
        return size == BannerAdSize.Size_300x250 ? new Vector2(300f, 250f) : new Vector2(320f, 50f);
    }

    /// <summary>
    /// Empty in this stub, and the constructor ignores align and margin too, so the banner is never
    /// placed; the SDK positions it.
    /// </summary>
    public void SetPosition(BannerAdAlign align, BannerAdMargin margin)
    {
    }

    public bool IsLoaded()
    {
        return loaded;
    }

    public void Load(bool showAfterLoad)
    {
        loaded = true;
        SdkCalls.Print("[Ad] banner load " + name);
        if (showAfterLoad)
        {
            Show();
        }
    }

    public void Show()
    {
        SdkCalls.Print("[Ad] banner show " + name);
    }

    public void Hide()
    {
        SdkCalls.Print("[Ad] banner hide " + name);
    }
}
