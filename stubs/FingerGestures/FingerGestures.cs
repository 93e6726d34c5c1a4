// Stand-in for FingerGestures: finger events (down, move, stationary, up) and the tap gesture, read every
// frame from Unity's Input (the touches, or the left mouse button when there is no touch), which a test or
// the start feeds through Input.SimulateTouches / SimulateMouse. What a finger points at (Selection, Hit)
// comes from the active ScreenRaycaster: a physics raycast through its cameras, IgnoreLayerMask left out.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    internal class Finger
    {
        public int id;
        public Vector2 startPosition;
        public Vector2 position;
        public float startTime;
        public GameObject startSelection;
    }

    static readonly Dictionary<int, Finger> s_Fingers = new Dictionary<int, Finger>();
    static int s_LastFrame;
    static bool s_Listening;
    static Action<FingerEvent> s_OnFingerEvent;
    static Action<Gesture> s_OnGestureEvent;

    public static event Action<FingerEvent> OnFingerEvent
    {
        add { Listen(); s_OnFingerEvent += value; }
        remove { s_OnFingerEvent -= value; }
    }

    public static event Action<Gesture> OnGestureEvent
    {
        add { Listen(); s_OnGestureEvent += value; }
        remove { s_OnGestureEvent -= value; }
    }

    /// <summary>Starts reading the fingers every frame (once someone listens).</summary>
    internal static void Listen()
    {
        if (s_Listening) return;
        s_Listening = true;
        HeadlessHost.AddUpdater(Poll);
    }

    /// <summary>Compares this frame's fingers with the last frame's and raises what changed.</summary>
    static void Poll()
    {
        if (Time.frameCount < s_LastFrame) s_Fingers.Clear();
        s_LastFrame = Time.frameCount;

        var current = new Dictionary<int, KeyValuePair<Vector2, bool>>();
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                current[t.fingerId] = new KeyValuePair<Vector2, bool>(t.position, t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
            }
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            current[0] = new KeyValuePair<Vector2, bool>(Input.mousePosition, Input.GetMouseButton(0));
        }

        foreach (var kv in current)
        {
            Finger f;
            Vector2 pos = kv.Value.Key;
            if (!s_Fingers.TryGetValue(kv.Key, out f))
            {
                f = new Finger { id = kv.Key, startPosition = pos, position = pos, startTime = Time.time };
                s_Fingers[kv.Key] = f;
                f.startSelection = Raise(new FingerDownEvent(), "OnFingerDown", pos);
                foreach (var r in GestureRecognizer.s_Active.ToArray()) r.FingerDown(f);
            }
            else if (kv.Value.Value)
            {
                bool moved = pos != f.position;
                f.position = pos;
                Raise(new FingerMotionEvent(), moved ? "OnFingerMove" : "OnFingerStationary", pos);
            }
            if (!kv.Value.Value)
            {
                f.position = pos;
                s_Fingers.Remove(kv.Key);
                Raise(new FingerUpEvent(), "OnFingerUp", pos);
                foreach (var r in GestureRecognizer.s_Active.ToArray()) r.FingerUp(f);
            }
        }
        foreach (var id in new List<int>(s_Fingers.Keys))
        {
            if (current.ContainsKey(id)) continue;
            Finger f = s_Fingers[id];
            s_Fingers.Remove(id);
            Raise(new FingerUpEvent(), "OnFingerUp", f.position);
            foreach (var r in GestureRecognizer.s_Active.ToArray()) r.FingerUp(f);
        }
    }

    static GameObject Raise(FingerEvent e, string name, Vector2 position)
    {
        e.Name = name;
        e.Position = position;
        RaycastHit hit;
        if (ScreenRaycaster.Pick(position, out hit))
        {
            e.Hit = hit;
            e.Selection = hit.collider.gameObject;
        }
        if (s_OnFingerEvent != null) s_OnFingerEvent(e);
        return e.Selection;
    }

    internal static void FireGesture(Gesture gesture)
    {
        if (s_OnGestureEvent != null) s_OnGestureEvent(gesture);
    }
}

public abstract class FingerEvent
{
    /// <summary>The event's name: "OnFingerDown", "OnFingerMove", "OnFingerStationary", "OnFingerUp", "OnFingerHover".</summary>
    public string Name { get; internal set; }
    public Vector2 Position { get; internal set; }
    /// <summary>The object under the finger, null if none.</summary>
    public GameObject Selection { get; internal set; }
    public RaycastHit Hit { get; internal set; }
}

public class FingerDownEvent : FingerEvent { }

public class FingerUpEvent : FingerEvent { }

public class FingerMotionEvent : FingerEvent { }

/// <summary>A finger (mouse cursor) entering or leaving an object; there is no cursor here, so none is raised.</summary>
public class FingerHoverEvent : FingerEvent { }

public abstract class Gesture
{
    public Vector2 StartPosition { get; internal set; }
    public Vector2 Position { get; internal set; }
    /// <summary>The object under the gesture's position when it was recognised.</summary>
    public GameObject Selection { get; internal set; }
    /// <summary>The object under the finger when the gesture began.</summary>
    public GameObject StartSelection { get; internal set; }
}

public class TapGesture : Gesture { }

public class DragGesture : Gesture { }

public class SwipeGesture : Gesture { }

public class PinchGesture : Gesture { }

public class PointCloudGesture : Gesture { }

public abstract class GestureRecognizer : MonoBehaviour
{
    internal static readonly List<GestureRecognizer> s_Active = new List<GestureRecognizer>();

    protected virtual void OnEnable()
    {
        FingerGestures.Listen();
        if (!s_Active.Contains(this)) s_Active.Add(this);
    }

    protected virtual void OnDisable()
    {
        s_Active.Remove(this);
    }

    internal abstract void FingerDown(FingerGestures.Finger finger);

    internal abstract void FingerUp(FingerGestures.Finger finger);
}

/// <summary>Recognises a tap: one finger down and up again without moving more than MoveTolerance pixels.</summary>
public class TapRecognizer : GestureRecognizer
{
    public float MoveTolerance = 20f;
    /// <summary>Longest press that still counts as a tap, in seconds (0: no limit).</summary>
    public float MaxDuration = 0f;

    public event Action<TapGesture> OnGesture;

    [NonSerialized] FingerGestures.Finger m_Finger;

    internal override void FingerDown(FingerGestures.Finger finger)
    {
        m_Finger = m_Finger == null ? finger : null;
    }

    internal override void FingerUp(FingerGestures.Finger finger)
    {
        if (m_Finger != finger)
        {
            m_Finger = null;
            return;
        }
        m_Finger = null;
        if ((finger.position - finger.startPosition).magnitude > MoveTolerance) return;
        if (MaxDuration > 0f && Time.time - finger.startTime > MaxDuration) return;
        var gesture = new TapGesture { StartPosition = finger.startPosition, Position = finger.position, StartSelection = finger.startSelection };
        RaycastHit hit;
        if (ScreenRaycaster.Pick(finger.position, out hit)) gesture.Selection = hit.collider.gameObject;
        if (OnGesture != null) OnGesture(gesture);
        FingerGestures.FireGesture(gesture);
    }
}

/// <summary>Finds what is under a screen point by raycasting through its cameras (Camera.main when none are set).</summary>
public class ScreenRaycaster : MonoBehaviour
{
    public Camera[] Cameras;
    public LayerMask IgnoreLayerMask;

    void Start()
    {
        if (Cameras == null || Cameras.Length == 0) Cameras = new Camera[] { Camera.main };
    }

    public bool Raycast(Vector2 screenPos, out RaycastHit hit)
    {
        Camera[] cameras = Cameras == null || Cameras.Length == 0 ? new Camera[] { Camera.main } : Cameras;
        foreach (Camera cam in cameras)
        {
            if (cam == null || !cam.isActiveAndEnabled) continue;
            if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, float.PositiveInfinity, ~IgnoreLayerMask.value)) return true;
        }
        hit = new RaycastHit();
        return false;
    }

    /// <summary>Raycasts through the first active ScreenRaycaster.</summary>
    internal static bool Pick(Vector2 screenPos, out RaycastHit hit)
    {
        foreach (var r in FindObjectsOfType<ScreenRaycaster>())
        {
            if (r.isActiveAndEnabled) return r.Raycast(screenPos, out hit);
        }
        hit = new RaycastHit();
        return false;
    }
}
