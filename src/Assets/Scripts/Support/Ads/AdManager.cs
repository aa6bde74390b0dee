/*
 * Sets up ads when its object starts. It copies the persisted ads-removed flag into AdSwitcher,
 * builds the config URL, initializes AdSwitcher with that URL and requests the banner. Each time
 * the app returns from the background, it shows the top interstitial if resume interstitials are
 * enabled.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public static readonly string SecondOrAfterTimeBoot = "SecondOrAfterTimeBoot";
    private static readonly string ReviewModeConfigUrl = "https://storage.example/ios-apply/1line/" + OneLine.Version.BundleVersion;
    public static readonly StringReactiveProperty ConfigNameReactiveProperty = new StringReactiveProperty();

    void Start()
    {
        ItemPersistanceInfo persistanceInfo = ItemPersistanceInfo.Instance;
        // This must run before ShowAndLoadBanner, which returns early once this flag is true.
        AdSwitcher.HasRemoveAdsItem = persistanceInfo.IsAdsRemoved;

        StartCoroutine(FetchReviewMode());

        // 広告コンフィグURL
        string configUrl = ConfigUrlBuilder.Build();
        // 広告ロード
        AdSwitcher.Initialize(configUrl);

        AdSwitcher.ShowAndLoadBanner();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        StartCoroutine(FetchReviewMode());

        if (!AdSwitcher.EnableResumeInterstitial)
        {
            return;
        }

        if (!pauseStatus)
        {
            AdSwitcher.ShowInterstitialTop();
        }
    }

    private static IEnumerator FetchReviewMode()
    {
        yield return null;
    }
}
