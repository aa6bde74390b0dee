/*
 * Tutorial popup whose title comes from the serialized tutorial type. Show fills the title and the
 * OK label, and OnOKClick raises OnAccept before destroying the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialogController : MonoBehaviour
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text okButtonText;
    [SerializeField] private TutorialType TutorialTyoe;
    
    public event Action OnAccept;

    public void Show()
    {
        // A tutorial type outside these three cases leaves the title text unchanged.
        switch (TutorialTyoe)
        {
            case TutorialType.Normal:
                titleText.text = TextData.Text(601);
                break;
            case TutorialType.OneWay:
                titleText.text = TextData.Text(602);
                break;
            case TutorialType.MultiLine:
                titleText.text = TextData.Text(603);
                break;
        }
        
        okButtonText.text = TextData.Text(600);
    }
    
    public void OnOKClick()
    {
        if(OnAccept != null)
            OnAccept();
        Destroy(gameObject);
    }
}
