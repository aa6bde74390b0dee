// Text helpers: set the colour's alpha, empty the text.
using UnityEngine.UI;

public static class TextExtensions
{
    /// <summary>
    /// This overload is more specific than the Graphic one, so it is the one chosen for Text.
    /// </summary>
    public static void SetAlpha(this Text text, float alpha)
    {
        GraphicExtensions.SetAlpha(text, alpha);
    }

    public static void Clear(this Text text)
    {
        text.text = string.Empty;
    }
}
