/*
 * Fills the in-game header for a basic or a luminous level; each setter returns the header so that
 * calls can be chained. Basic headers show 1-based level and stage numbers and accept a background
 * colour. Luminous headers show a level name, 'STAGE n' and a star when the stage is cleared. Each
 * setter skips whatever the other header type does not use. Pause button clicks are exposed as an
 * observable.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GameHeader : MonoBehaviour
{
    [SerializeField] private Type headerType;
    [SerializeField] private Text levelNameText;
    [SerializeField] private Text stageNameText;
    [SerializeField] private RawImage bgImage;
    [SerializeField] private Image star;
    [SerializeField] private Image starBase;
    [SerializeField] private Button puaseButton;
    [SerializeField] private RectTransform rect;

    public RectTransform Rect
    {
        get { return rect; }
    }

    public GameHeader Set(int level, int stage)
    {
        // A None header type leaves both texts as they are.
        switch (headerType)
        {
            case Type.Basic:
                // Indices are 0-based, so level 0, stage 4 shows '1' and '5'.
                levelNameText.text = (level + 1).ToString();
                stageNameText.text = (stage + 1).ToString();
                break;
            case Type.Luminous:
                levelNameText.text = LuminousWorldConstant.LuminousLevelNameList[level];
                stageNameText.text = string.Format("STAGE {0}", stage + 1);
                break;
        }

        return this;
    }

    public GameHeader SetBgColor(Color color)
    {
        if (headerType == Type.Luminous) return this;
        bgImage.color = color;
        
        return this;
    }

    public GameHeader SetClear(bool isCleared)
    {
        if (headerType == Type.Basic) return this;
        starBase.SetActive(!isCleared);
        star.SetActive(isCleared);
        
        return this;
    }

    public IObservable<Unit> OnPauseClickAsObservable()
    {
        return puaseButton.OnClickAsObservable();
    }

    public enum Type
    {
        None,
        Basic,
        Luminous,
    }
}
