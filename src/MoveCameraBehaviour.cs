/*
 * Moves or rotates a camera along one world axis from vertical finger drags, resisting the drag
 * past set limits and, after release, coasting on inertia or springing back. BradeVan touch
 * handlers call StartTouching while a finger is down, and Update calls EndTouching each frame
 * while none is, so the touching flag decides which path moves the camera. Each motion keeps its
 * own tracked distance and inertia, in the T_ fields for translation and the R_ fields for
 * rotation, checked against its own min and max. Awake must run before the first touch to pick the
 * axes and make the translation limits absolute.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveCameraBehaviour : MonoBehaviour
{
    [Header("References")]
    public Transform cameraTransform;

    #region Variables

    #region Traslation Variables
    [Space(5)]
    [Header("Traslation Settings")]
    public bool isTranslation;
    public bool inverseTranslation;
    public AxisType AxisTranslation;

    /// <summary>
    /// A drag is measured as a fraction of screen height, so at 25 a full-height drag moves 25
    /// units, or 25 degrees for rotation.
    /// </summary>
    public float T_sensibility = 25f;
    public float T_sensibilityBorders = 1.25f;
    public float T_springBackSpeed = 1f;
    /// <summary>
    /// Given as an offset from the camera's start; Awake replaces it, and T_maxDistance, with
    /// absolute coordinates on T_Axis.
    /// </summary>
    public float T_MinDistance = -100f;
    public float T_maxDistance = 100f;
    /// <summary>
    /// Inertia fades by the Lerp factor Time.deltaTime times this value; at 100 any frame of 0.01 s
    /// or longer makes that factor 1, zeroing inertia at once.
    /// </summary>
    public float T_inertiaDamp = 100f;

    private Vector2 lastPosition = Vector2.zero;
    private bool touching;
    private Vector3 T_Axis;

    /// <summary>
    /// Camera coordinate on T_Axis as tracked here; moves made to the camera elsewhere are not seen
    /// unless UpdateDisplacement resyncs it.
    /// </summary>
    public float T_CurrentDistance;
    private float T_inertia;
    private float T_delta;
    private float T_displacement;
    #endregion

    #region Rotation Variables

    [Space(5)]
    [Header("Rotation Settings")]
    public bool isRotation;
    public bool inverseRotation;
    public AxisType AxisRotation;

    public float R_sensibility = 25f;
    public float R_sensibilityBorders = 1.25f;
    public float R_springBackSpeed = 1f;
    /// <summary>
    /// Rotation limits are not converted in Awake; they are measured from R_CurrentDistance, which
    /// starts at 0.
    /// </summary>
    public float R_minDistance = -100f;
    public float R_maxDistance = 100f;
    public float R_inertiaDamp = 100f;

    private Vector3 R_Axis;
    private float R_CurrentDistance;
    private float R_inertia;
    private float R_delta;
    private float R_displacement;


    public enum AxisType {
        X,
        Y,
        Z
    }
    #endregion
    #endregion

    private void Awake()
    {       
        float MinDistance = 0;
        float MaxDistance = 0;

        // With axis Z and the camera at z 10, limits -100 and 100 become -90 and 110, and
        // T_CurrentDistance starts at 10.
        switch (AxisTranslation)
        {
            case AxisType.X:
                T_Axis = Vector3.right;
                MinDistance = cameraTransform.position.x + T_MinDistance;
                MaxDistance = cameraTransform.position.x + T_maxDistance;
                T_CurrentDistance = cameraTransform.position.x;
                break;
            case AxisType.Y:
                T_Axis = Vector3.up;
                MinDistance = cameraTransform.position.y + T_MinDistance;
                MaxDistance = cameraTransform.position.y + T_maxDistance;
                T_CurrentDistance = cameraTransform.position.y;
                break;
            case AxisType.Z:
                T_Axis = Vector3.forward;
                MinDistance = cameraTransform.position.z + T_MinDistance;
                MaxDistance = cameraTransform.position.z + T_maxDistance;
                T_CurrentDistance = cameraTransform.position.z;
                break;
        }

        T_MinDistance = MinDistance;
        T_maxDistance = MaxDistance;

        switch (AxisRotation)
        {
            case AxisType.X:
                R_Axis = Vector3.right;
                break;
            case AxisType.Y:
                R_Axis = Vector3.up;
                break;
            case AxisType.Z:
                R_Axis = Vector3.forward;
                break;
        }
    }

    #region Virtual Methods

    private void OnEnable()
    {        
        SuscribeTouch();
    }
    
    private void OnDisable()
    {
        DesuscribeTouch();
    }

    
    private void OnDestroy()
    {
    }

    #endregion

    #region Touch Methods
    private void SuscribeTouch()
    {
        BradeVan.Instance.FingerMove += HandleFingerMove;
        BradeVan.Instance.FingerDown += HandleFingerDown;
        BradeVan.Instance.FingerUp   += HandleFingerUp;
    }
    private void DesuscribeTouch()
    {
        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerMove -= HandleFingerMove;
            BradeVan.Instance.FingerDown -= HandleFingerDown;
            BradeVan.Instance.FingerUp -= HandleFingerUp;
        }
    }

    void Update()
    {
        Debug.Log(T_CurrentDistance);
        // While a finger is down the handlers move the camera and Update leaves it alone.
        if (!touching)
        {
            if (isTranslation)
            {
                // World space, because T_Axis is a world axis; the drag path does the same.
                cameraTransform.Translate(EndTouching(T_Axis, T_delta, T_inertiaDamp, T_sensibility, T_sensibilityBorders, T_springBackSpeed, T_MinDistance, T_maxDistance, ref T_CurrentDistance, ref T_displacement, ref T_inertia), Space.World);
            }

            if (isRotation)
            {
                cameraTransform.Rotate(EndTouching(R_Axis, R_delta, R_inertiaDamp, R_sensibility, R_sensibilityBorders, R_springBackSpeed, R_minDistance, R_maxDistance, ref R_CurrentDistance, ref R_displacement, ref R_inertia), Space.World);
            }
        }
    }

    #region Touch Inputs

    void HandleFingerUp(InputFingerEventArgs obj)
    {
        if (this.enabled)
        {
            lastPosition = obj.fingerEvent.Position;
            touching = false;
        }
    }

    void HandleFingerDown(InputFingerEventArgs obj)
    {
        if(this.enabled)
        {
            // A zero lastPosition means no previous sample, so the first move of a gesture only
            // records its position and the gap since the last gesture is never read as a drag.
            lastPosition = Vector2.zero;
            touching = true;
        }
    }

    void HandleFingerMove(InputFingerEventArgs obj)
    {
        if (this.enabled)
        {
            if (lastPosition != Vector2.zero)
            {
                if (isTranslation)
                {
                    // Only vertical movement counts: previous y minus current y, so a 100 px drop
                    // gives +100, which over a 1000 px screen height becomes 0.1.
                    T_delta = lastPosition.y - obj.fingerEvent.Position.y;
                    T_delta = inverseTranslation ? T_delta * -1 : T_delta;
                    cameraTransform.Translate(StartTouching(T_Axis, T_delta / Screen.height, T_sensibility, T_sensibilityBorders, T_MinDistance, T_maxDistance, ref T_CurrentDistance, ref T_inertia), Space.World);
                }

                if (isRotation)
                {
                    R_delta = lastPosition.y - obj.fingerEvent.Position.y;
                    R_delta = inverseRotation ? R_delta * -1 : R_delta;
                    // This Rotate call uses Unity's default Space.Self, turning about the camera's
                    // local axis, while the Update path passes Space.World.
                    cameraTransform.Rotate(StartTouching(R_Axis, R_delta / Screen.height, R_sensibility, R_sensibilityBorders, R_minDistance, R_maxDistance, ref R_CurrentDistance, ref R_inertia));
                }
            }
            lastPosition = obj.fingerEvent.Position;
        }      
    }
    #endregion
    #endregion

    #region Rotation Methods
    public void SetRotationCurrentDistance(float currentDistance)
    {
        R_CurrentDistance = currentDistance;
    }
    #endregion

    #region My Methods
    /// <summary>
    /// Inside the limits the step is delta * sensibility. When it would reach a limit, the step
    /// becomes delta * sensibilityBorders times 1 over how far the distance would sit past that
    /// limit, with Mathf.Lerp clamping the factor to 1. With max 100, delta 0.1 and borders 1.25:
    /// at 99 the factor is 1/0.875, clamped to 1, giving 0.125; at 110 it is 1/10.125, giving about
    /// 0.012, so the drag grows heavier the further out it goes.
    /// </summary>
    private Vector3 StartTouching(Vector3 axis, float delta, float sensibility, float sensibilityBorders, float minDistance, float maxDistance, ref float currentDistance, ref float inertia)
    {
        float displacement = 0;
        Vector3 vec = Vector3.zero;

        if (currentDistance + delta * sensibility >= maxDistance)
        {
            displacement = Mathf.Lerp(0, delta * sensibilityBorders, 1 / Mathf.Abs(currentDistance + delta * sensibilityBorders - maxDistance));
        }
        else if (currentDistance + delta * sensibility <= minDistance)
        {
            displacement = Mathf.Lerp(0, delta * sensibilityBorders, 1 / Mathf.Abs(currentDistance - delta * sensibilityBorders  - minDistance));
        }
        else
        {
            displacement = delta * sensibility;
        }

        vec = new Vector3(displacement * axis.x, displacement * axis.y, displacement * axis.z);

        currentDistance = currentDistance + displacement;
        // A zero step keeps the previous inertia instead of erasing it.
        if (displacement != 0)
        {
            inertia = displacement;
        }

        return vec;
    }

    /// <summary>
    /// Past a limit it cancels inertia and pulls back, for sensibility well above 1 at about
    /// sensibility * springBackSpeed units per second; inside the range it fades inertia and moves
    /// by inertia * sensibility * Time.deltaTime. With distance 110, max 100 and sensibility 25 the
    /// Lerp factor is 1/35, so the pull is about -24.3 times deltaTime, near -0.4 at 60 fps.
    /// </summary>
    private Vector3 EndTouching(Vector3 axis, float delta, float inertiaDamp, float sensibility, float sensibilityBorders, float springBackSpeed, float minDistance, float maxDistance, ref float currentDistance, ref float displacement, ref float inertia)
    {
        Vector3 vec = Vector3.zero;

        if (currentDistance > maxDistance)
        {
            displacement = Mathf.Lerp(-sensibility, 0, 1 / Mathf.Abs(currentDistance + sensibility - maxDistance)) * Time.deltaTime * springBackSpeed;
            inertia = 0;
        }
        else if (currentDistance < minDistance)
        {
            displacement = Mathf.Lerp(sensibility, 0, 1 / Mathf.Abs(currentDistance - sensibility - minDistance)) * Time.deltaTime * springBackSpeed;
            inertia = 0;
        }
        else
        {
            inertia = Mathf.Lerp(inertia, 0, Time.deltaTime * inertiaDamp);
            displacement = inertia * sensibility * Time.deltaTime;
        }
        vec = new Vector3(displacement * axis.x, displacement * axis.y, displacement * axis.z);
        currentDistance = currentDistance + displacement;

        return vec;
    }


    #region Auxiliar Methods    
    /// <summary>
    /// Changes only the tracked value, not the camera; the limits then apply from it.
    /// </summary>
    public void UpdateDisplacement(float distance)
    {
        T_CurrentDistance = distance;
    }

    public void UpdateRotation(float rotation)
    {
        R_CurrentDistance = rotation;
    }    
    #endregion
    #endregion
}
