// One recommended app in the recommend list: its title, subtitle and store link; tells the list when it is tapped.
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RecommendCellButton: MonoBehaviour {
#pragma warning disable 0649
    [SerializeField] private Button button;
    [SerializeField] private Text titleText;
    [SerializeField] private Text subTitleText;
#pragma warning restore 0649

    public event Action<RecommendCellButton> OnClickEvent;

    /// <summary>
    /// Set from outside; this class only stores TrackingId and StoreUrl.
    /// </summary>
    public string TrackingId { get; set; }
    public string StoreUrl { get; set; }
    public string IconUrl { get; private set; }

    private void Awake() {
        // Passes itself so one handler shared by every cell can tell which cell was tapped.
        button.OnClickAsObservable().Subscribe(_ => {
            if(OnClickEvent != null) {
                OnClickEvent(this);
            }
        });
    }

    public void SetTitleText(string title) {
        titleText.text = title;
    }

    public void SetSubTitleText(string subTitle) {
        subTitleText.text = subTitle;
    }

    // The icon is only kept as its URL: no image is downloaded here.
    public void SetIcon(string url) {
        IconUrl = url;
    }
}
