// Component helpers: show or hide the component's GameObject.
using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// Toggles the whole GameObject, so every sibling component is hidden too.
    /// </summary>
    public static void SetActive(this Component component, bool value)
    {
        component.gameObject.SetActive(value);
    }
}
