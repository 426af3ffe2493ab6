/*
 * Each method rebuilds the whole anchoredPosition or sizeDelta vector, changing one component and
 * keeping the other.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static void SetAnchoredPosX(this RectTransform rt, float x)
    {
        rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
    }

    public static void SetAnchoredPosY(this RectTransform rt, float y)
    {
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, y);
    }

    public static void SetWidth(this RectTransform rt, float width)
    {
        rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
    }
}
