/*
 * Stage-clear result dialog. It starts offset by one canvas height, slides to y 0 in Show and
 * shows a random congratulation line. Each click handler ignores input until the slide has
 * finished. Home and next end in Hide, which raises OnWillHide and destroys the dialog; shop and
 * share leave it open.
 */
using System;
using DG.Tweening;
using Main.Game;
using SocialConnector;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class ResultDialogController : MonoBehaviour {
    
    public enum Type
    {
        None,
        Ad,
        NoAd
    }
    
    [SerializeField] private Text congrat;
    [SerializeField] private Button[] buttons;
    
    private Vector3 particlePoint;
    private bool IsDestroyed;
    private bool showAnimationComplete;
    
    private static float Duration = 0.5f;

    public Type DialogType { get; set; }
    
    public event Action OnShowComplete;
    public event Action OnNext;
    public event Action OnWillHide;

    public RectTransform RectTransform { get { return transform as RectTransform; } }
    
    private void Awake()
    {
        // The dialog starts one canvas height away so that Show can move it to local y 0.
        RectTransform.AddY(CanvasHelper.Size.y);
        // Random.Range with integers excludes the upper bound, so the text id is between 800 and
        // 806.
        congrat.text = TextData.Text(UnityEngine.Random.Range(800, 807));
    }

    public void Interactable(bool value)
    {
        foreach (var button in buttons)
        {
            button.interactable = value;
        }
    }
    
    public void OnShareClick()
    {
        if (!showAnimationComplete)
        {
            return;
        }
        
        int areaDisplayNumber = SceneData.AreaNumber + 1;
        int stageDisplayNumber = SceneData.StageNumber + 1;

        // World 0 uses 1-based "LEVEL area-stage", so area 0 stage 2 gives "LEVEL 1-3"; other
        // worlds use the level name list indexed by area.
        var stageDisplayName = SceneData.Instance.WorldNumber == 0 ? string.Format("LEVEL {0}-{1}", areaDisplayNumber, stageDisplayNumber) : string.Format("{0}-{1}",LuminousWorldConstant.LuminousLevelNameList[SceneData.AreaNumber], stageDisplayNumber);
        SocialConnector.SocialConnector.Share(
            TextData.FormatByKey(TextData.result_dialog_share_text, stageDisplayName)
            );
    }
    

    public void OnHomeClick()
    {
        if (!showAnimationComplete)
        {
            return;
        }

        SceneData.ChangeGameState(SceneData.GameState.Home);
        Hide();
    }
    
    public void OnShopClick()
    {
        if (!showAnimationComplete)
        {
            return;
        }
        
        // Only the game state changes here; the dialog stays in place.
        SceneData.ChangeGameState(SceneData.GameState.Shop);
    }
    
    public void OnNextClick()
    {
        if (!showAnimationComplete)
        {
            return;
        }

        if (OnNext != null)
            OnNext();
        
        Hide();
    }
    
    /// <summary>
    /// After a 0.2 delay the dialog slides for 0.5. The flag becomes true only after the
    /// OnShowComplete handlers have run, and the title punch starts at 0.7, when the slide ends.
    /// </summary>
    public void Show()
    {
        showAnimationComplete = false;
        RectTransform.DOLocalMoveY(0, Duration).SetEase(Ease.OutExpo).SetDelay(0.2f).OnComplete(() =>
        {
            if(OnShowComplete != null)
                OnShowComplete();
            showAnimationComplete = true;
        });
        congrat.transform.DOPunchScale(Vector3.one, 0.2f, 1).SetDelay(0.7f);
    }

    private void Hide()
    {
        if (OnWillHide != null)
            OnWillHide();
        Destroy(gameObject);
    }
}
