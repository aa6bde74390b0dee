/*
 * Builds and controls a snap-scrolling grid with one content column per page. AddElement places
 * level buttons into a given column and keeps them for bulk refreshes, and AddEndElement appends a
 * closing cell. Page queries and changes pass straight to the SnapScrollRect.
 */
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

    public LevelSelectButtonController AddElement(int column) {
        var cell = Instantiate(cellPrefab);
        // column indexes nestedScrollRectsContents directly, so it must be within the array set in
        // the inspector.
        var parentContentTran = nestedScrollRectsContents[column];
        // Passing false keeps the prefab's local layout instead of its world position.
        cell.transform.SetParent(parentContentTran, false);
        var controller = cell.GetComponent<LevelSelectButtonController>();
        buttonList.Add(controller);
        return controller;
    }

    public void AddEndElement(int column) {
        var cell = Instantiate(commingSoonCellPrefab);
        var parentContentTran = nestedScrollRectsContents[column];
        cell.transform.SetParent(parentContentTran, false);
    }

    /// <summary>
    /// Only cells from AddElement are refreshed; end cells are not tracked.
    /// </summary>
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
