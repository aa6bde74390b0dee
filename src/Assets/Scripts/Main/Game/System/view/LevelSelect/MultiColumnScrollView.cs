using System;
using System.Collections.Generic;
using Main.Game;
using UniRx;
using UnityEngine;

public class MultiColumnScrollView : MonoBehaviour {
    [SerializeField]
    private RectTransform[] nestedScrollRectsContents;

    [SerializeField]
    private GameObject cellPrefab;

    [SerializeField]
    private GameObject commingSoonCellPrefab;

    [SerializeField]
    private SnapScrollRect snapScrollRect;

    private readonly List<LevelSelectButtonController> buttonList = new List<LevelSelectButtonController>();

    public LevelSelectButtonController AddElement(int columun) {
        var nextPage = Instantiate(cellPrefab);
        var parentContentTran = nestedScrollRectsContents[columun];
        nextPage.transform.SetParent(parentContentTran, false);
        var controller = nextPage.GetComponent<LevelSelectButtonController>();
        buttonList.Add(controller);
        return controller;
    }

    public void AddEndElement(int columun) {
        var nextPage = Instantiate(commingSoonCellPrefab);
        var parentContentTran = nestedScrollRectsContents[columun];
        nextPage.transform.SetParent(parentContentTran, false);
    }

    public void UpdateButtons() {
        buttonList.ForEach(button => {
            button.UpdateButton();
        });
    }

    public IObservable<int> OnPageIndexChangeObservable() {
        return snapScrollRect.OnPageIndexChangeObservable();
    }

    public void SetPage(int index) {
        snapScrollRect.SetPage(index);
    }

    public int GetPage() {
        return snapScrollRect.CurrentPageIndex;
    }
}
