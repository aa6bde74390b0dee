/*
 * Shows a scroll list of recommended apps that are downloaded as JSON. Each time the screen is
 * enabled, a fetch coroutine starts unless an earlier fetch has already parsed successfully. The
 * coroutine stops when there is no network or when the response is an error or not 200. Otherwise
 * it parses the body with JsonUtility and fills the scroll view with every app except the one
 * whose id is excludeAppId.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Main.Game;
using RecommendApp;
using UnityEngine.Networking;

public class RecommendRootController : MonoBehaviour
{
    private static readonly string JsonUrl = "https://recommend.example/recommend_apps/recommend-apps.json";
    private static readonly string excludeAppId = "1line";
    [SerializeField] private Text titleText;
    [SerializeField] private RecommendScrollView recommendScrollView;
    private bool isFetchJsonComplete;

    private void Awake()
    {
        titleText.text = TextData.Text(303);
    }

    private void OnEnable()
    {
        // One successful parse keeps the list, so enabling the screen again skips the download. A
        // failure leaves the flag false, and the next enable tries again.
        if(isFetchJsonComplete) return;
        FetchJsonData();
    }

    public void OnCloseButtnClick()
    {
        SceneData.ChangeGameState(SceneData.GameState.Home);
    }

    public void Show(bool showHide)
    {
        gameObject.SetActive(showHide);
    }
    
    public void UpdateScrollView(RecommendInfo recommendInfo)
    {
        // Cleared first so that repeated calls replace the entries instead of adding to them.
        recommendScrollView.Clear();

        var apps = recommendInfo.app_info;
        var elements = apps.Where(info => info.id != excludeAppId);

        foreach (var appInfo in elements)
        {
            recommendScrollView.AddElement(appInfo.id, appInfo.title, appInfo.sub_title_text, appInfo.icon_url_text, appInfo.store_url_text);
        }
    }

    private void FetchJsonData()
    {
        StartCoroutine(FetchJsonDataLoop());
    }
    
    private IEnumerator FetchJsonDataLoop()
    {
        // With no network the coroutine ends and leaves the completion flag false.
        if (Application.internetReachability == NetworkReachability.NotReachable) yield break;
        using var www = UnityWebRequest.Get(JsonUrl);
        yield return www.Send();
        string jsonString;

        if (!www.isError && www.responseCode == 200)
        {
            jsonString = www.downloadHandler.text;
        }
        else
        {
            yield break;
        }

        Exception exception = null;
        RecommendInfo recommendInfo = null;
        
        try
        {
            recommendInfo = JsonUtility.FromJson<RecommendInfo>(jsonString);
        }
        catch (Exception e)
        {
            exception = e;
        }

        // Only a parse that did not throw sets the flag and fills the list; a thrown exception is
        // caught and nothing else happens.
        if (exception == null)
        {
            isFetchJsonComplete = true;
            UpdateScrollView(recommendInfo);
        }
    }
}
