// Stand-in for UnityEngine.UI.ScrollRect (Unity UI; plain working replacement: clamped dragging, no inertia or elasticity).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // normalizedPosition is kept as given (0..1 per axis, y = 1 at the top) and places the content when it is larger than the
    // view: content.anchoredPosition = (-x * hidden width, (1 - y) * hidden height), for content anchored at the view's top left.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;

        private Vector2 m_Normalized;
        private Vector2 m_PointerStart;
        private Vector2 m_NormalizedStart;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        public Vector2 normalizedPosition
        {
            get { return m_Normalized; }
            set
            {
                m_Normalized = value;
                PlaceContent();
            }
        }

        private Vector2 HiddenSize()
        {
            var view = transform as RectTransform;
            if (m_Content == null || view == null)
            {
                return Vector2.zero;
            }
            return m_Content.rect.size - view.rect.size;
        }

        private void PlaceContent()
        {
            var hidden = HiddenSize();
            if (m_Content == null)
            {
                return;
            }
            var pos = m_Content.localPosition;
            if (hidden.x > 0)
            {
                pos.x = -m_Normalized.x * hidden.x;
            }
            if (hidden.y > 0)
            {
                pos.y = (1 - m_Normalized.y) * hidden.y;
            }
            m_Content.localPosition = pos;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            m_PointerStart = eventData.position;
            m_NormalizedStart = m_Normalized;
            m_Dragging = true;
        }

        // The content follows the pointer within its bounds.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            // Pointer movement is taken in raw event coordinates here, whereas Unity first
            // converts the pointer into the view's local space, so canvas scaling has no effect on
            // dragging.
            var moved = eventData.position - m_PointerStart;
            var hidden = HiddenSize();
            var n = m_Normalized;
            if (m_Horizontal && hidden.x > 0)
            {
                n.x = Mathf.Clamp01(m_NormalizedStart.x - moved.x / hidden.x);
            }
            if (m_Vertical && hidden.y > 0)
            {
                n.y = Mathf.Clamp01(m_NormalizedStart.y - moved.y / hidden.y);
            }
            normalizedPosition = n;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Dragging = false;
            }
        }
    }
}
