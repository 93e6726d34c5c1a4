/*
 * Keeps a ScrollRect's content within per-axis bounds. After each value change of the scroll rect
 * and each drag event, CheckClamp moves the content's local position back to minValues or
 * maxValues on each axis whose clamp flag is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectClamp : MonoBehaviour, IDragHandler
{
    /// <summary>
    /// Each flag enables clamping for one axis; minValues and maxValues give that axis's bounds in
    /// the content's local space.
    /// </summary>
    public bool clampX;
    public Vector2 minValues;
    public Vector2 maxValues;
    public bool clampY;

    private ScrollRect scrollRect;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener(ValueChanged);
    }

    void ValueChanged(Vector2 arg0)
    {
        CheckClamp();
    }

    public void OnDrag(PointerEventData eventData)
    {
        CheckClamp();
    }

    void CheckClamp()
    {
        if (clampX)
        {
            if (scrollRect.content.transform.localPosition.x < minValues.x)
            {
                scrollRect.content.transform.localPosition = new Vector3(minValues.x, scrollRect.content.transform.localPosition.y, scrollRect.content.transform.localPosition.z);
            }
            if (scrollRect.content.transform.localPosition.x > maxValues.x)
            {
                scrollRect.content.transform.localPosition = new Vector3(maxValues.x, scrollRect.content.transform.localPosition.y, scrollRect.content.transform.localPosition.z);
            }
        }
        if (clampY)
        {
            // Example: with clampY on, minValues.y -100 and maxValues.y 0, content at y 35 is
            // moved to 0 and content at y -150 to -100.
            if (scrollRect.content.transform.localPosition.y < minValues.y)
            {
                scrollRect.content.transform.localPosition = new Vector3(scrollRect.content.transform.localPosition.x, minValues.y, scrollRect.content.transform.localPosition.z);
            }
            if (scrollRect.content.transform.localPosition.y > maxValues.y)
            {
                scrollRect.content.transform.localPosition = new Vector3(scrollRect.content.transform.localPosition.x, maxValues.y, scrollRect.content.transform.localPosition.z);
            }
        }
    }
}
