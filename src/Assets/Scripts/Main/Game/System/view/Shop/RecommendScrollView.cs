/*
 * Fills a scroll list with recommended-app cells and opens a cell's store link when tapped.
 * AddElement creates and configures one cell and hooks its click, and Clear removes all cells
 * under content.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecommendScrollView: MonoBehaviour {
#pragma warning disable 0649
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private GameObject recommendCellButtonPrefab;
    [SerializeField] private Transform content;
#pragma warning restore 0649

    private void Start() {
        // (0, 1) is the top-left corner, so the list starts scrolled to its top.
        scrollRect.normalizedPosition = new Vector2(0, 1);
    }

    public void AddElement(string id, string title, string subTitle, string icon, string url) {
        var recommendCellButtonGameObject = Instantiate(recommendCellButtonPrefab);
        var recommendCellButton = recommendCellButtonGameObject.GetComponent<RecommendCellButton>();
        recommendCellButtonGameObject.transform.SetParent(content, false);
        recommendCellButton.TrackingId = id;
        recommendCellButton.SetTitleText(title);
        recommendCellButton.SetSubTitleText(subTitle);
        recommendCellButton.SetIcon(icon);
        recommendCellButton.StoreUrl = url;
        recommendCellButton.OnClickEvent += OnButtonClickEvent;
    }

    private void OnButtonClickEvent(RecommendCellButton button) {
        // Cells without a store URL do nothing and are not logged.
        if(string.IsNullOrEmpty(button.StoreUrl)) {
            return;
        }
        Application.OpenURL(button.StoreUrl);
        // Logged with the cell's tracking id after the link opens.
        GAWrapper.LogRecommendAppButton(button.TrackingId, GAWrapper.RecommendDialogLabel.tap);
    }

    public void Clear() {
        content.DestroyChildren();
    }
}
