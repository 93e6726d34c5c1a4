/*
 * Funnels FingerGestures finger and gesture callbacks into this class's own C# events, so other
 * code subscribes here instead of to the library. Awake hooks HandleOnFingerEvent and
 * HandleOnGestureEvent, and OnDestroy unhooks them. These two methods dispatch by event name or
 * exact gesture type to one handler per kind. Every handler first checks enableTouches, and the
 * tap, drag, pinch, swipe and custom handlers also drop gestures whose selected object sits on the
 * UI or Messages layer. The public UIOn* methods raise UI events and set avoidTouchesInScene,
 * usually clearing it 0.3 seconds later, which changes how taps and drags are handled. The
 * remaining methods edit the shared ScreenRaycaster's ignore mask and camera list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class BradeVan : Singleton<BradeVan>
{
    /// <summary>
    /// While true, taps are dropped unless NotifyNullTap is set, and drags are forwarded without
    /// the layer check. Finger, pinch, swipe and custom events ignore it. Each UIOn* method sets
    /// it, and EnableTouchesInScene clears it.
    /// </summary>
    private bool  avoidTouchesInScene                       = false;

//--------------------------------------------------------------------------
#region Inspector Fields
    [Header("Warning: be careful when enabling multitouch. it's a source of bugs!")]
    [SerializeField]
    private bool          enableMultiTouch   = false;

#endregion

//--------------------------------------------------------------------------
#region Private Fields

    private static ScreenRaycaster raycaster;

    /// <summary>
    /// Master gate read at the top of every handler; when false, nothing is forwarded. Change it
    /// through EnableTouches so isEnableTouches and ToggleTouchesEnabled listeners stay in step.
    /// </summary>
    private bool  enableTouches       = true;

    /// <summary>
    /// When true, a tap with no selected object, or one arriving while avoidTouchesInScene is set,
    /// is still raised as Tap; when false, such taps are dropped.
    /// </summary>
    [HideInInspector]
    public bool NotifyNullTap = false;
    /// <summary>
    /// Public mirror of enableTouches, written by EnableTouches. The handlers never read it, so
    /// setting it directly does not gate input.
    /// </summary>
    public bool isEnableTouches = true;
#endregion
//--------------------------------------------------------------------------
#region Main Methods

    //--------------------------------------------------------------------------
    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // The field is static, so it is shared by every instance. The layer and camera methods
        // below assume a ScreenRaycaster sits on this same GameObject.
        raycaster = gameObject.GetComponent<ScreenRaycaster>();

        // Unity's global multi-touch switch is set from the inspector field once at startup; later
        // changes to enableMultiTouch have no effect.
        Input.multiTouchEnabled = enableMultiTouch;
        // These subscriptions drive every handler below. They are paired with the removals in
        // OnDestroy so that a destroyed instance is not called back.
        FingerGestures.OnFingerEvent += HandleOnFingerEvent;
        FingerGestures.OnGestureEvent += HandleOnGestureEvent;

    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy ()
    {
        base.OnDestroy();

        FingerGestures.OnFingerEvent -= HandleOnFingerEvent;
        FingerGestures.OnGestureEvent -= HandleOnGestureEvent;
    }
    //--------------------------------------------------------------------------
    private void HandleOnFingerEvent (FingerEvent eventData)
    {
        // Dispatches on the event's name string and casts each listed name to its matching event
        // class; names not listed are ignored.
        switch (eventData.Name)
        {
            case "OnFingerDown":
                OnFingerDown((FingerDownEvent)eventData);
                return;

            case "OnFingerHover":
                OnFingerHover((FingerHoverEvent)eventData);
                return;

            case "OnFingerStationary":
                OnFingerStationary((FingerMotionEvent)eventData);
                return;

            case "OnFingerMove":
                OnFingerMove((FingerMotionEvent)eventData);
                return;

            case "OnFingerUp":
                OnFingerUp((FingerUpEvent)eventData);
                return;
        }
    }
    //--------------------------------------------------------------------------
    private void HandleOnGestureEvent (Gesture gesture)
    {
        // Compares exact runtime types, so a subclass of one of these gestures matches none of the
        // branches and is ignored, as is any other gesture type.
        if(gesture.GetType() == typeof(DragGesture))
        {
            OnDrag((DragGesture)gesture);
        }
        else
            if(gesture.GetType() == typeof(TapGesture))
        {
            OnTap((TapGesture)gesture);
        }
        else
            if (gesture.GetType() == typeof(SwipeGesture))
        {
            OnSwipe((SwipeGesture)gesture);
        }
        else
            if (gesture.GetType() == typeof(PinchGesture))
        {
            OnPinch((PinchGesture)gesture);
        }
        else
            if (gesture.GetType() == typeof(PointCloudGesture))
        {
            OnCustomGesture((PointCloudGesture)gesture);
        }
    }
    //--------------------------------------------------------------------------
    private void OnFingerDown (FingerDownEvent fingerEvent)
    {
        if (!enableTouches)
            return;
        
        // Both branches raise FingerDown with the same arguments, so listeners are notified
        // whatever is selected and whether or not avoidTouchesInScene is set; only enableTouches
        // filters here. The other finger handlers follow the same pattern.
        if(fingerEvent.Selection == null || avoidTouchesInScene)
        {
            if (FingerDown != null)
                FingerDown(new InputFingerEventArgs(fingerEvent));

            return;
        }

        if (FingerDown != null)
            FingerDown(new InputFingerEventArgs(fingerEvent));
    }
    //--------------------------------------------------------------------------  
    private void OnFingerHover (FingerHoverEvent fingerEvent)
    {
        if (!enableTouches)
            return;

        if(fingerEvent.Selection == null || avoidTouchesInScene)
        {
            if (FingerHover != null)
                FingerHover(new InputFingerEventArgs(fingerEvent));

            return;
        }

        if (FingerHover != null)
            FingerHover(new InputFingerEventArgs(fingerEvent));
    }
    //--------------------------------------------------------------------------
    private void OnFingerStationary(FingerMotionEvent fingerEvent)
    {
        if (!enableTouches)
            return;

        if (fingerEvent.Selection == null || avoidTouchesInScene)
        {
            if (FingerStationary != null)
                FingerStationary(new InputFingerEventArgs(fingerEvent));

            return;
        }

        if (FingerStationary != null)
            FingerStationary(new InputFingerEventArgs(fingerEvent));
    }
    //--------------------------------------------------------------------------
    private void OnFingerMove(FingerMotionEvent fingerEvent)
    {
        if (!enableTouches)
            return;

        if (fingerEvent.Selection == null || avoidTouchesInScene)
        {
            if (FingerMove != null)
                FingerMove(new InputFingerEventArgs(fingerEvent));

            return;
        }

        if (FingerMove != null)
            FingerMove(new InputFingerEventArgs(fingerEvent));
    }
    //--------------------------------------------------------------------------
    private void OnFingerUp(FingerUpEvent fingerEvent)
    {
        if (!enableTouches)
            return;

        if (fingerEvent.Selection == null || avoidTouchesInScene)
        {
            if (FingerUp != null)
                FingerUp(new InputFingerEventArgs(fingerEvent));

            return;
        }

        if (FingerUp != null)
            FingerUp(new InputFingerEventArgs(fingerEvent));
    }
    //-------------------------------------------------------------------------- 
    private void OnTap (TapGesture gesture)
    {
        if (!enableTouches)
            return;

        // With nothing selected, or while the UI window is open, the tap reaches listeners only if
        // NotifyNullTap is set.
        if (gesture.Selection == null || avoidTouchesInScene)
        {
            if (NotifyNullTap)
            {
                if (Tap != null)
                    Tap(new InputEventArgs(gesture));
            }

            return;
        }

        // NameToLayer returns -1 for an undefined layer name, and no object's layer can equal -1,
        // so a missing UI or Messages layer simply turns off that half of the filter.
        if (gesture.Selection.layer == LayerMask.NameToLayer("UI") || gesture.Selection.layer == LayerMask.NameToLayer("Messages"))
            return;

        if (Tap != null)
            Tap(new InputEventArgs(gesture));
    }
    //--------------------------------------------------------------------------
    private void OnDrag (DragGesture gesture)
    {
        if (!enableTouches)
            return;
     
        // Unlike taps, drags with no selection or during the UI window are always forwarded, and
        // they skip the layer filter below.
        if (gesture.Selection == null || avoidTouchesInScene)
        {
            if (Drag != null)
                Drag(new InputEventArgs(gesture));

            return;
        }

        if (gesture.Selection.layer == LayerMask.NameToLayer("UI") || gesture.Selection.layer == LayerMask.NameToLayer("Messages"))
            return;

        if (Drag != null)
            Drag(new InputEventArgs(gesture));
    }
    //--------------------------------------------------------------------------
    private void OnPinch (PinchGesture gesture)
    {
        if (!enableTouches)
            return;

        // Pinches, swipes and custom gestures need a selected object and never consult
        // avoidTouchesInScene.
        if (gesture.Selection == null)
            return;

        if (gesture.Selection.layer == LayerMask.NameToLayer("UI") || gesture.Selection.layer == LayerMask.NameToLayer("Messages"))
            return;

        if (Pinch != null)
            Pinch(new InputEventArgs(gesture));
    }
    //--------------------------------------------------------------------------
    private void OnSwipe (SwipeGesture gesture)
    {
        if (!enableTouches)
            return;

        if (gesture.Selection == null)
            return;

        if (gesture.Selection.layer == LayerMask.NameToLayer("UI") || gesture.Selection.layer == LayerMask.NameToLayer("Messages"))
            return;

        if (Swipe != null)
            Swipe(new InputEventArgs(gesture));
    }
    //--------------------------------------------------------------------------
    private void OnCustomGesture (PointCloudGesture gesture)
    {
        if (!enableTouches)
            return;

        if (gesture.Selection == null)
            return;
        
        if (gesture.Selection.layer == LayerMask.NameToLayer("UI") || gesture.Selection.layer == LayerMask.NameToLayer("Messages"))
            return;

        if (CustomGesture != null)
            CustomGesture(new InputEventArgs(gesture));
    }

    /// <summary>
    /// This method is only ever invoked by name through Invoke, so nothing calls it directly.
    /// Renaming it breaks the string calls in the UIOn* methods.
    /// </summary>
    private void EnableTouchesInScene()
    {
        avoidTouchesInScene = false;
    }
    //--------------------------------------------------------------------------
    public void UIOnClick(UIInputEventArgs args)
    {
        // The flag is set before UIClick is raised, so listeners, and any scene tap handled during
        // the next 0.3 seconds, already see the UI window open.
        avoidTouchesInScene = true;

        if (UIClick != null)
            UIClick(args);

        // Each call schedules its own reset, and earlier resets are not cancelled. For example, a
        // click at 0.0 s and a press at 0.2 s clear the flag at 0.3 s, only 0.1 s after the press.
        Invoke("EnableTouchesInScene", 0.3f);
    }
    //--------------------------------------------------------------------------
    public void UIOnDoubleClick(UIInputEventArgs args)
    {
        avoidTouchesInScene = true;

        if (UIDoubleClick != null)
            UIDoubleClick(args);

        Invoke("EnableTouchesInScene", 0.3f);
    }
    //--------------------------------------------------------------------------
    public void UIOnPress(UIInputEventArgs args)
    {
        avoidTouchesInScene = true;

        if (UIPress != null)
            UIPress(args);

        Invoke("EnableTouchesInScene", 0.3f);
    }
    //--------------------------------------------------------------------------
    public void UIOnPressEnded(UIInputEventArgs args)
    {
        avoidTouchesInScene = true;

        if (UIPressEnded != null)
            UIPressEnded(args);

        Invoke("EnableTouchesInScene", 0.3f);
    }
    //--------------------------------------------------------------------------
    public void UIOnDrag(UIInputEventArgs args)
    {
        // No reset is scheduled here. The flag stays set until EnableTouchesInScene runs from some
        // other UI callback's Invoke.
        avoidTouchesInScene = true;

        if (UIDrag != null)
            UIDrag(args);
    }
    //--------------------------------------------------------------------------
    public void UIOnDragEnd(UIInputEventArgs args)
    {
        avoidTouchesInScene = true;

        if (UIDragEnd != null)
            UIDragEnd(args);

        Invoke("EnableTouchesInScene", 0.3f);
    }
    //--------------------------------------------------------------------------
    public void UIOnDrop(UIInputEventArgs args)
    {
        avoidTouchesInScene = true;

        if (UIDrop != null)
            UIDrop(args);

        Invoke("EnableTouchesInScene", 0.3f);
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Adds the new layer to ignore for raycast.
    /// </summary>
    /// <param name="layer">Layer.</param>
    public void AddNewLayerToIgnore(int layer)
    {
        // Sets the layer's bit. For layer 5, 1 << 5 = 32 is ORed into the mask; adding a layer
        // that is already ignored changes nothing.
        raycaster.IgnoreLayerMask.value |= 1 << layer;
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// Removes the layer to ignore for raycast.
    /// </summary>
    /// <param name="layer">Layer.</param>
    public void RemoveLayerToIgnore(int layer)
    {
        // Clears the same bit with AND NOT; removing a layer that is not ignored leaves the mask
        // as it was.
        raycaster.IgnoreLayerMask.value &= ~(1 << layer);
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// Adds the new camera for raycast.
    /// </summary>
    /// <param name="newCamera">New camera.</param>
    public void AddNewCameraForRaycast(Camera newCamera)
    {
        bool inList = false;
        
        // Linear scan. If the camera is already listed, the method ends without touching the
        // array, so no null cleanup happens in that case.
        for (int i = 0; i<raycaster.Cameras.Length; ++i)
        {
            if (raycaster.Cameras[i] == newCamera)
            {
                inList = true;
                break;
            }
        }

        if (!inList)
        {
            List<Camera> mcameras = new List<Camera>(raycaster.Cameras);

            // Destroyed cameras compare equal to null under Unity's overloaded ==, so this also
            // drops cameras destroyed since they were added.
            mcameras.RemoveAll(item => item == null);

            mcameras.Add(newCamera);

            // Writes back a new array. For example, cameras A, null, B plus new camera C give A,
            // B, C.
            raycaster.Cameras = mcameras.ToArray();
        }
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// Removes the camera for raycast.
    /// </summary>
    /// <param name="camera">Camera.</param>
    public void RemoveCameraForRaycast(Camera camera)
    {
        List<Camera> mcameras = new List<Camera>(raycaster.Cameras);

        if (mcameras.Contains(camera))
        {
            // List.Remove drops only the first match, so a camera listed twice keeps one entry.
            // The array is replaced only when the camera was found.
            mcameras.Remove(camera);
            
            raycaster.Cameras = mcameras.ToArray();
        }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Clean the null cameras of the raycast list
    /// </summary>
    public void CleanNullCameras()
    {
        List<Camera> mCameras = new List<Camera>(raycaster.Cameras);

        // Unlike the add path, this always rebuilds and reassigns the array, even when nothing was
        // removed.
        mCameras.RemoveAll(item => item == null);

        raycaster.Cameras = mCameras.ToArray();
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Removes the camera for raycast.
    /// </summary>
    /// <param name="tag">Tag of the camera's game object.</param>
    public void RemoveCameraForRaycast(string tag)
    {
        // An active GameObject with this tag is expected to exist. The null check below only
        // covers a tagged object that has no Camera component.
        Camera camera = GameObject.FindGameObjectWithTag(tag).GetComponent<Camera>();

        if (camera != null)
            RemoveCameraForRaycast(camera);
    }
    //--------------------------------------------------------------------------
    public void EnableTouches (bool enable)
    {
        // Both fields are set together, and the event is raised on every call, even when the value
        // does not change.
        enableTouches = enable;
        isEnableTouches = enable;

        TouchesEnabledEventArgs args = new TouchesEnabledEventArgs(enable);

        if (ToggleTouchesEnabled != null)
            ToggleTouchesEnabled(args);
    }

#endregion
//--------------------------------------------------------------------------
#region Events
    public event Action<InputEventArgs> Tap;
    public event Action<InputEventArgs> Drag;
    public event Action<InputEventArgs> Pinch;
    public event Action<InputEventArgs> Swipe;
    public event Action<InputEventArgs> CustomGesture;

    /// <summary>
    /// Raised only from the public UIOn* methods, which outside code calls; the gesture path never
    /// raises them.
    /// </summary>
    public event Action<UIInputEventArgs> UIClick;
    public event Action<UIInputEventArgs> UIPress;
    public event Action<UIInputEventArgs> UIDoubleClick;
    public event Action<UIInputEventArgs> UIPressEnded;
    public event Action<UIInputEventArgs> UIDrag;
    public event Action<UIInputEventArgs> UIDragEnd;
    public event Action<UIInputEventArgs> UIDrop;

    /// <summary>
    /// Raised for each matching finger event while enableTouches is true, with no selection or
    /// layer filtering.
    /// </summary>
    public event Action<InputFingerEventArgs> FingerDown;
    public event Action<InputFingerEventArgs> FingerHover;
    public event Action<InputFingerEventArgs> FingerStationary;
    public event Action<InputFingerEventArgs> FingerMove;
    public event Action<InputFingerEventArgs> FingerUp;

    public event Action<TouchesEnabledEventArgs> ToggleTouchesEnabled;
#endregion
//--------------------------------------------------------------------------
}
