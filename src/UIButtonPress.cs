/// <summary>
/// Based on: http://forum.unity3d.com/threads/push-button-in-ugui-and-hold-behavior.285697/
/// </summary>
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


/// <summary>
/// Turns pointer events into tap, long-press and release UnityEvents.
/// </summary>
public class UIButtonPress : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
    private bool pressed = false;
    private bool dragging = false;
    private bool longPressTriggered = false;

    private float timePressStarted;
    public float longPressTime = 0.2f;
    

    public UnityEvent onTap;
    public UnityEvent onPressed;
    public UnityEvent onReleased;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Taps that end a drag are suppressed. dragging is cleared again in OnEndDrag.
        if(!dragging)
            onTap.Invoke();
    }

    void Update()
    {
        if (pressed)
        {

            if (!longPressTriggered)
            {
                // onPressed fires once per press, in the first frame after the hold exceeds
                // longPressTime. For example, a press at 1.0 s with the default 0.2 s fires just
                // after 1.2 s.
                if (Time.time - timePressStarted > longPressTime)
                {
                    longPressTriggered = true;
                    onPressed.Invoke();
                }
            }
           
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        timePressStarted = Time.time;
        pressed = true;
        // Resetting this lets each new press fire onPressed again.
        longPressTriggered = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // onReleased fires on every pointer up, so a short tap raises both onReleased and onTap.
        onReleased.Invoke();
        pressed = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
    }
}
