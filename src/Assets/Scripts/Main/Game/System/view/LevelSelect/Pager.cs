/*
 * Shows a two-dot page indicator. SetPage records the index, turns on the dot for page 0 or 1 and
 * turns the other off, and with withAnimate gives the active dot a short punch-scale bounce. Other
 * indices are stored but leave the dots unchanged.
 */
using DG.Tweening;
using UnityEngine;

public class Pager: MonoBehaviour {
    [SerializeField]
    private GameObject[] pageSurfaceOn;
    private static readonly Vector3 PunchScale = new Vector3(1.05f, 1.05f);
    private int pageIndex;

    public int PageIndex {
        get {
            return pageIndex;
        }
    }

    private void Start() {
        SetPage(0);
    }

    public void SetPage(int page, bool withAnimate = false) {
        pageIndex = page;
        if(page == 0) {
            var page1 = pageSurfaceOn[0];
            page1.SetActive(true);
            pageSurfaceOn[1].SetActive(false);
            // Punches the scale by 5 percent over 0.2 seconds with 4 vibrations and full
            // elasticity.
            if(withAnimate) {
                (page1.transform as RectTransform).DOPunchScale(PunchScale, 0.2f, 4, 1f);
            }
        }
        else if(page == 1) {
            pageSurfaceOn[0].SetActive(false);
            var page2 = pageSurfaceOn[1];
            page2.SetActive(true);
            if(withAnimate) {
                (page2.transform as RectTransform).DOPunchScale(PunchScale, 0.2f, 4, 1f);
            }
        }
    }
}
