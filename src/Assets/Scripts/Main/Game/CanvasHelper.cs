// The size of the game's root canvas (the RectTransform that holds SceneData).
using Main.Game;
using UnityEngine;

public static class CanvasHelper
{
    public static Vector2 Size
    {
        get { return ((RectTransform)SceneData.Instance.transform).sizeDelta; }
    }
}
