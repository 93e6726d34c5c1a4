/*
 * Moves a camera along its own forward axis from vertical finger drags, slowing the drag near the
 * minY and maxY limits and, after release, coasting on inertia or springing back into range. The
 * BradeVan handlers, subscribed in Awake and removed in OnDestroy, call TouchMoveCamera while a
 * finger is down, and Update takes over while touching is false. Both add each step to totalY, the
 * travelled distance the limits are checked against.
 */
using UnityEngine;

public class MoveCameraBehaviour_old : MonoBehaviour
{
    public Transform cameraTransform;
    public float sensibility = 25f;
    public float sensibilityBorders = 1.25f;
    public float springBackSpeed = 1f;
    public float minY = -100f;
    public float maxY = 100f;
    public float inertiaDamp = 100f;

    private Vector2 lastPosition = Vector2.zero;
    /// <summary>
    /// Starts at 0, so minY and maxY are offsets from wherever the camera begins; only this
    /// component's steps change it.
    /// </summary>
    protected float totalY;
    protected bool touching;
    private float deltaY;
    private float inertia;
    private float displacement;
    
    private void Awake()
    {
        BradeVan.Instance.FingerMove += HandleFingerMove;
        BradeVan.Instance.FingerDown += HandleFingerDown;
        BradeVan.Instance.FingerUp   += HandleFingerUp;
    }

    private void OnDestroy()
    {
        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerMove -= HandleFingerMove;
            BradeVan.Instance.FingerDown -= HandleFingerDown;
            BradeVan.Instance.FingerUp -= HandleFingerUp;
        }
    }

    void TouchMoveCamera(float deltaY)
    {
        float displacement = 0;
        if (totalY + deltaY * sensibility >= maxY)
        {
            displacement = Mathf.Lerp(0, deltaY * sensibilityBorders, 1 / Mathf.Abs(totalY + deltaY * sensibilityBorders - maxY));
            // Translate without a space argument moves in the camera's local space, so each step
            // runs along its own forward axis.
            cameraTransform.Translate( new Vector3(0, 0, displacement));
        }
        else if (totalY + deltaY * sensibility <= minY)
        {
            displacement = Mathf.Lerp(0, deltaY * sensibilityBorders, 1 / Mathf.Abs(totalY - deltaY * sensibilityBorders - minY));
            cameraTransform.Translate(new Vector3(0, 0, displacement));
        }
        else
        {
            displacement = deltaY * sensibility;
            cameraTransform.Translate(new Vector3(0, 0,displacement));
        }

        totalY += displacement;
        if (displacement != 0)
        {
            inertia = displacement;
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
            // A 100 px vertical drag on a 1000 px screen passes 0.1, which sensibility 25 turns
            // into 2.5 units.
            TouchMoveCamera(deltaY / Screen.height);
        }
        lastPosition = obj.fingerEvent.Position;
    }

    void Update()
    {
        if(!touching)
        {
            if (totalY > maxY)
            {
                displacement = Mathf.Lerp(-sensibility, 0, 1 / Mathf.Abs(totalY + sensibility - maxY)) * Time.deltaTime * springBackSpeed;
                inertia = 0;
            }
            else if (totalY < minY)
            {
                displacement = Mathf.Lerp(sensibility, 0, 1 / Mathf.Abs(totalY - sensibility - minY)) * Time.deltaTime * springBackSpeed;
                inertia = 0;
            }
            else
            {
                // With inertiaDamp 100, any frame of 0.01 s or longer makes the Lerp factor 1, so
                // inertia is zeroed at once.
                inertia = Mathf.Lerp(inertia, 0, Time.deltaTime * inertiaDamp);
                displacement = inertia * sensibility * Time.deltaTime;
            }

            cameraTransform.Translate(new Vector3(0, 0, displacement));
            totalY += displacement;
          
        }
    }
}
