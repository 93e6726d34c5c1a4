/*
 * Turns mapTransform around its z axis from vertical finger drags reported by BradeVan, keeping a
 * running total in totalY. Drags are scaled by screen height and sensibility and damped near minY
 * and maxY, and the last step is kept as inertia. While no finger is down, Update either pulls the
 * total back towards the range or lets the inertia decay.
 */
using UnityEngine;

public class TurnMapBehaviour : MonoBehaviour
{
    public Transform mapTransform;

    public float sensibility = 0.1f;

    public float springBackSpeed = 1;
    public float minY = -100;
    public float maxY = 100;
    public float inertiaDamp = 100;

    protected float totalY;
    protected bool touching;

    /// <summary>
    /// Vector2.zero means no previous position; finger down resets it, so the first move after a
    /// press only records a position.
    /// </summary>
    Vector2 lastPosition = Vector2.zero;
    float deltaY;
    float inertia;
    float displacement;

    void OnEnable()
    {
        BradeVan.Instance.FingerMove += HandleFingerMove;
        BradeVan.Instance.FingerDown += HandleFingerDown;
        BradeVan.Instance.FingerUp += HandleFingerUp;
    }
    void OnDisable()
    {
        // BradeVan may be destroyed first during shutdown, so unsubscribing is skipped when its
        // instance is gone.
        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerMove -= HandleFingerMove;
            BradeVan.Instance.FingerDown -= HandleFingerDown;
            BradeVan.Instance.FingerUp -= HandleFingerUp;
        }
    }
    void TouchRotateMap(float deltaY)
    {
        float finalDisplacement = 0;
        if (totalY + (deltaY * sensibility) >= maxY)
        {
            // Past maxY the step shrinks with the overshoot. With totalY 99, maxY 100 and a step
            // of 3, the target is 102, t is 1/2 and the map turns 1.5. Overshoots under 1 give t
            // above 1, which Lerp clamps, so the full step applies.
            finalDisplacement = Mathf.Lerp(0, (deltaY * sensibility), 1 / Mathf.Abs((totalY + (deltaY * sensibility)) - maxY));
            mapTransform.Rotate(new Vector3(0, 0, finalDisplacement));
        }
        else if (totalY + (deltaY * sensibility) <= minY)
        {
            finalDisplacement = Mathf.Lerp(0, (deltaY * sensibility), 1 / Mathf.Abs((totalY - (deltaY * sensibility)) - minY));
            mapTransform.Rotate(new Vector3(0, 0, finalDisplacement));
        }
        else
        {
            finalDisplacement = deltaY * sensibility;
            mapTransform.Rotate(new Vector3(0, 0, finalDisplacement));
        }
        totalY += finalDisplacement;
        // A zero step keeps the previous inertia.
        if (finalDisplacement != 0)
        {
            inertia = finalDisplacement;
        }
    }
    void HandleFingerUp(InputFingerEventArgs obj)
    {
        lastPosition = obj.fingerEvent.Position;
        touching = false;
    }
    void HandleFingerDown(InputFingerEventArgs obj)
    {
        lastPosition = Vector2.zero;
        touching = true;
    }
    void HandleFingerMove(InputFingerEventArgs obj)
    {
        if (lastPosition != Vector2.zero)
        {
            deltaY = lastPosition.y - obj.fingerEvent.Position.y;
            // Dividing by Screen.height turns the drag into a fraction of screen height, e.g. 200
            // px on a 2000 px screen gives 0.1 before sensibility; dragging down gives a positive
            // value.
            TouchRotateMap(deltaY / Screen.height);
        }
        lastPosition = obj.fingerEvent.Position;
    }
    void Update()
    {
        if (!touching)
        {
            if (totalY > maxY)
            {
                // The spring-back step depends on how far the total is outside the range and is
                // scaled by deltaTime and springBackSpeed. Inertia is cleared so it cannot push
                // further out.
                displacement = Mathf.Lerp(-sensibility, 0, 1 / Mathf.Abs((totalY + sensibility) - maxY)) * Time.deltaTime * springBackSpeed;
                inertia = 0;
            }
            else if (totalY < minY)
            {
                displacement = Mathf.Lerp((sensibility), 0, 1 / Mathf.Abs((totalY - sensibility) - minY)) * Time.deltaTime * springBackSpeed;
                inertia = 0;
            }
            else
            {
                // Inside the range, inertia decays towards zero at a rate set by inertiaDamp; with
                // inertiaDamp 100 and a 0.01 s frame, t is 1 and inertia drops to zero in one
                // frame.
                inertia = Mathf.Lerp(inertia, 0, Time.deltaTime * inertiaDamp);
                displacement = (inertia * sensibility) * Time.deltaTime;
            }
            mapTransform.Rotate(new Vector3(0, 0, displacement));
            totalY += displacement;

        }
    }
}
