// Opens the app's page in the store so the player can review it.
using UnityEngine;

public static class ReviewUtility
{
    const string StorePageUrl = "https://play.google.com/store/apps/details?id=";

    public static void ShowReviewPage(string appId)
    {
        Application.OpenURL(StorePageUrl + appId);
    }
}
