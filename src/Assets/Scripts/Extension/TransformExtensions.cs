// Transform helpers: remove the children, set or move the local position, hit-test the pointer.
using UnityEngine;

public static class TransformExtensions
{
    /// <summary> destroys every child object (at the end of the frame, as Destroy does) </summary>
    public static void DestroyChildren(this Transform transform)
    {
        // Counting down keeps each index valid. Destroy is deferred, so childCount still includes
        // these children until the frame ends.
        for (var i = transform.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(transform.GetChild(i).gameObject);
        }
    }

    /// <summary> whether the pointer (Input.mousePosition) is inside the rectangle </summary>
    public static bool IsContainsMousePoint(this RectTransform rectTransform)
    {
        // No camera is passed, which fits a Screen Space Overlay canvas.
        return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition);
    }

    /// <summary> sets the local x and y, keeping z </summary>
    public static void Position(this RectTransform rectTransform, float x, float y)
    {
        // localPosition returns a copy; changing that copy alone would not move the transform.
        var position = rectTransform.localPosition;
        position.x = x;
        position.y = y;
        rectTransform.localPosition = position;
    }

    /// <summary> sets the local x </summary>
    public static void X(this RectTransform rectTransform, float x)
    {
        var position = rectTransform.localPosition;
        position.x = x;
        rectTransform.localPosition = position;
    }

    /// <summary> moves the local position by y </summary>
    public static void AddY(this RectTransform rectTransform, float y)
    {
        var position = rectTransform.localPosition;
        position.y += y;
        rectTransform.localPosition = position;
    }
}
