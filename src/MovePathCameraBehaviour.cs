/*
 * Moves a camera along a CameraPathAnimator path, keeping T_CurrentDistance as the distance
 * travelled along the path and turning it into a path fraction with Seek. Vertical finger drags,
 * coasting or springing back after release, and scripted moves from StartAutoMove all change that
 * distance, and UpdateDisplacement clamps every change to the path length. Awake disables the
 * component, InitComponent must then find the animator and set the limits, and EnablePathBehaviour
 * and DisablePathBehaviour toggle enabled through a lock count, which attaches or drops the touch
 * handlers. Two static events report each accepted drag move and the end of an auto move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObnoNex;
using Core.Json;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;

public class MovePathCameraBehaviour : MonoBehaviour
{
    public static event Action<bool> OnAutoMovingEnded;
    public static event Action OnMovingStarting;

    [Header("References")]
    public CameraPathAnimator pathAnimator;

    #region Variables

    #region Translation Variables
    [Space(5)]
    [Header("Traslation Settings")]
    public bool isTranslation;
    public bool inverseTranslation;
    public AxisType AxisTranslation;

    public float T_sensibility = 25f;
    public float T_sensibilityBorders = 1.25f;
    public float T_springBackSpeed = 1f;
    public float T_MinDistance = -100f;
    public float T_maxDistance = 100f;
    public float T_inertiaDamp = 100f;

    private Vector2 lastPosition = Vector2.zero;
    /// <summary>
    /// Separate from enabled: every finger handler checks this flag before acting.
    /// </summary>
    public bool isEnable = false;
    public bool touching = false;
    private Vector3 T_Axis;

    public float T_CurrentDistance;
    private float T_inertia;
    private float T_delta;
    private float T_displacement;
    /// <summary>
    /// Any new touch clears this, which stops AutoMoving early and marks the move as interrupted.
    /// </summary>
    private bool isAutoMoving = false;
    private float diffTime;

    /// <summary>
    /// -1 means no previous frame, so the first Update only records currentTime.
    /// </summary>
    float lastTime = -1;
    #endregion

    #region PathMovements
    /// <summary>
    /// Set when a gesture starts on a MissionContainer; its move and stationary events are then
    /// ignored until finger up.
    /// </summary>
    bool disableByUI = false;
    bool wasFingerUp = false;
    #endregion

    public enum AxisType
    {
        X,
        Y,
        Z
    }

    /// <summary>
    /// Outstanding DisablePathBehaviour calls; the component is enabled again only when this
    /// returns to 0.
    /// </summary>
    int pathDisableLock = 0;
    #endregion

    #region Public Methods
    /// <summary>
    /// Animator time moved during the last Update divided by the current Time.deltaTime, e.g. 0.30
    /// to 0.31 over 0.02 s gives 0.5.
    /// </summary>
    public float DiffTime
    {
        get { return diffTime / Time.deltaTime; }
    }

    /// <summary>
    /// Must run before the component is enabled, since Update and the handlers use pathAnimator.
    /// The limit defaults to the whole path; a progression node named like the current path drawer
    /// with maxPathLength above 0 replaces it, the last match winning.
    /// </summary>
    public void InitComponent()
    {
        pathAnimator = FindObjectOfType<CameraPathAnimator>();

        var minDistance = 0f;
        var maxDistance = pathAnimator.cameraPath.pathLength;

        List<MapNodesSetting> nodes = DordaTo.Instance.configuration.progression.ProgressionData.mapNodesSettings;
        for (int i = 0; i < nodes.Count; ++i)
        {
            // A positive maxPathLength for the current map node limits the path.
            if (nodes[i].name == MapFSM.Instance.pathDrawer.name)
                if (nodes[i].maxPathLength > 0)
                { maxDistance = nodes[i].maxPathLength; }
        }

        switch (AxisTranslation)
        {
            case AxisType.X:
                T_Axis = Vector3.right;
                break;
            case AxisType.Y:
                T_Axis = Vector3.up;
                break;
            case AxisType.Z:
                T_Axis = Vector3.forward;
                break;
        }

        T_MinDistance = minDistance;
        T_maxDistance = maxDistance;

        pathAnimator.animationObject = MapFSM.Instance.cameraMap.transform;
        // Seek takes a path fraction, e.g. distance 50 on a 200-unit path is 0.25;
        // T_CurrentDistance is kept, not reset.
        pathAnimator.Seek(T_CurrentDistance / pathAnimator.cameraPath.pathLength);
    }

    /// <summary>
    /// Only raises the limit; a node distance below the current one is ignored.
    /// </summary>
    public void SetMaxDistance(int level)
    {
        var pos = DordaTo.Instance.configuration.progression.GetNodeDistance(DordaTo.Instance.memoryCard.user.GetCurrentMap(), level);

        if (pos >= T_maxDistance)
        {
            T_maxDistance = pos;
        }
    }
    #endregion

    #region Virtual Methods

    private void Awake()
    {
        this.enabled = false;
    }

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
        StopAllCoroutines();
    }

    #endregion

    #region Touch Methods
    private void SuscribeTouch()
    {
        BradeVan.Instance.FingerMove      += HandleFingerMove;
        BradeVan.Instance.FingerStationary+= HandleFingerStationary;
        BradeVan.Instance.FingerDown      += HandleFingerDown;
        BradeVan.Instance.FingerUp        += HandleFingerUp;
    }
    private void DesuscribeTouch()
    {
        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerMove -= HandleFingerMove;
            BradeVan.Instance.FingerStationary -= HandleFingerStationary;
            BradeVan.Instance.FingerDown -= HandleFingerDown;
            BradeVan.Instance.FingerUp -= HandleFingerUp;
        }
    }

    void Update()
    {
        if (!touching)
        {
            if (pathAnimator != null)
            {
                pathAnimator.Seek(T_CurrentDistance / pathAnimator.cameraPath.pathLength);
                // Seek runs before EndTouching, so the change made here shows on the next frame.
                EndTouching(T_Axis, T_delta, T_inertiaDamp, T_sensibility, T_sensibilityBorders, T_springBackSpeed, T_MinDistance, T_maxDistance, ref T_CurrentDistance, ref T_displacement, ref T_inertia);
            }
        }

        if (lastTime != -1f)
        {
            diffTime = (pathAnimator.currentTime - lastTime);
        }
        lastTime = pathAnimator.currentTime;
    }


    #region Touch Inputs

    void HandleFingerUp(InputFingerEventArgs obj)
    {
        if (isEnable)
        {
            lastPosition = obj.fingerEvent.Position;
            touching = false;
            disableByUI = false;
            wasFingerUp = true;
        }
    }

    void HandleFingerDown(InputFingerEventArgs obj)
    {
        if (isEnable)
        {
            wasFingerUp = false;
            // Transform.ToString includes the object name, so a touch on an object whose name
            // contains MissionContainer is ignored for the whole gesture.
            if (obj.fingerEvent.Hit.transform != null)
            {
                if (obj.fingerEvent.Hit.transform.ToString().Contains("MissionContainer"))
                {
                    disableByUI = true;
                    return; 
                }
            }
            isAutoMoving = false;
            lastPosition = Vector2.zero;
            touching = true;
        }
    }

    void HandleFingerStationary(InputFingerEventArgs obj)
    {
        if (!isEnable || disableByUI)
            return;

        FingerTouching(obj);

        // Holding still wipes inertia, so lifting the finger afterwards does not coast.
        T_inertia = 0;
    }

    void HandleFingerMove(InputFingerEventArgs obj)
    {
        if (disableByUI)
            return;

        // Drops the first move event that arrives after a finger up.
        if (wasFingerUp)
        {
            wasFingerUp = false;
            return;
        }

        FingerTouching(obj);

        if(isEnable && OnMovingStarting != null)
        {
            OnMovingStarting();
        }
    }

    void FingerTouching(InputFingerEventArgs obj)
    {
        if (isEnable)
        {
            isAutoMoving = false;
            if (lastPosition != Vector2.zero)
            {
                if (isTranslation)
                {
                    T_delta = lastPosition.y - obj.fingerEvent.Position.y;
                    T_delta = inverseTranslation ? T_delta * -1 : T_delta;
                    // Seeks to the distance before this step; the step itself shows at the next
                    // Seek.
                    pathAnimator.Seek(T_CurrentDistance / pathAnimator.cameraPath.pathLength);
                    StartTouching(T_Axis, T_delta / Screen.height, T_sensibility, T_sensibilityBorders, T_MinDistance, T_maxDistance, ref T_CurrentDistance, ref T_inertia);
                }
            }
            lastPosition = obj.fingerEvent.Position;
        }
    }
    #endregion
    #endregion


    #region Module enabler/disabler
    public void DisablePathBehaviour(System.Object Sender)
    {
        // Increase locks
        pathDisableLock++;

        // The count is at least 1 here, so every call disables; two disables need two enables.
        if (pathDisableLock > 0)
        {
            //Disabling
            this.enabled = false;
        }
    }

    public void EnablePathBehaviour(System.Object Sender)
    {
        // Decrease disabled locks
        pathDisableLock--;
        // Surplus enables are absorbed by resetting the count to 0.
        if (pathDisableLock <= 0)
        {
            //Cancel any disabling
            pathDisableLock = 0;
            this.enabled = true;
        }
    }
    #endregion

    #region Auxiliar Methods
    private Vector3 StartTouching (Vector3 axis, float delta, float sensibility, float sensibilityBorders, float minDistance, float maxDistance, ref float currentDistance, ref float inertia)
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
        // currentDistance is T_CurrentDistance passed by ref, so this clamps that same field to
        // between 0 and the path length; the stored inertia stays the unclamped step.
        UpdateDisplacement(currentDistance);
        if (displacement != 0)
        {
            inertia = displacement;
        }

        return vec;
    }

    private Vector3 EndTouching(Vector3 axis, float delta, float inertiaDamp, float sensibility, float sensibilityBorders, float springBackSpeed, float minDistance, float maxDistance, ref float currentDistance, ref float displacement, ref float inertia)
    {
        Vector3 vec = Vector3.zero;

        // Reached when the distance exceeds T_maxDistance, e.g. a node limit shorter than the
        // path, since UpdateDisplacement already stops it at the path's end.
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
        UpdateDisplacement(currentDistance);

        return vec;
    }
    
    public void UpdateDisplacement(float distance)
    {
        T_CurrentDistance = Mathf.Clamp(distance,0, pathAnimator.cameraPath.pathLength);
    }

    /// <summary>
    /// Eases linearly over movingTime seconds: from 20 to 80 over 1 s, the distance is 50 at 0.5 s.
    /// </summary>
    public void StartAutoMove(float destination, float movingTime = 1f)
    {
        initialDistance = T_CurrentDistance;
        currentTime = 0;
        StartCoroutine(AutoMoving(destination, movingTime));
    }

    float initialDistance;
    float currentTime;
    IEnumerator AutoMoving(float destination, float movingTime)
    {
        isAutoMoving = true;
        currentTime = 0;

        while(currentTime < movingTime && isAutoMoving)
        {
            UpdateDisplacement(Mathf.Lerp(initialDistance, destination, currentTime / movingTime));
            pathAnimator.Seek(T_CurrentDistance / pathAnimator.cameraPath.pathLength);

            currentTime += Time.deltaTime;
            yield return null;
        }

        // Snaps to destination only when not interrupted; the final Seek comes from the next
        // Update.
        if(isAutoMoving)
        {
            UpdateDisplacement(destination);
        }

        if(OnAutoMovingEnded != null)
        {
            // True means a touch cut the move short, false that it finished.
            OnAutoMovingEnded(!isAutoMoving);
        }
    }
    #endregion
}
