// Stand-in for Unity's UnityEngine.EventSystems, headless: the pointer handler interfaces, PointerEventData,
// ExecuteEvents (calls the handlers of a GameObject or of the first parent that has one), and EventSystem
// with RaycastAll over the UI graphics (screen rectangles of raycast targets under the pointer, topmost
// first), then over the colliders seen by the cameras that have a PhysicsRaycaster. No device feeds it: a
// test or the start hands events to ExecuteEvents.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// PointerEventData carries a screen position, which RaycastAll turns into RaycastResults. A
    /// caller then passes the hit GameObjects, with an EventFunction from ExecuteEvents, to Execute
    /// or ExecuteHierarchy; the EventFunction checks the event data type and calls the handler. The
    /// current EventSystem is the first one enabled that is still alive, and its selection is a
    /// plain field that BaseEventData reads and writes.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public abstract class BaseRaycaster : UIBehaviour { }

    /// <summary>Lets the event system reach the colliders its camera sees (the world objects' pointer handlers).</summary>
    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        public LayerMask eventMask = -1;

        public Camera eventCamera { get { return GetComponent<Camera>(); } }

        /// <summary>The colliders under the pointer, nearest first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = eventCamera;
            if (cam == null || !cam.enabled) return;
            var ray = cam.ScreenPointToRay(eventData.position);
            foreach (var hit in Physics.RaycastAll(ray, cam.farClipPlane, cam.cullingMask & eventMask).OrderBy(h => h.distance))
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.collider.gameObject, module = this, distance = hit.distance, worldPosition = hit.point, worldNormal = hit.normal,
                    screenPosition = eventData.position, index = resultAppendList.Count
                });
            }
        }
    }



    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        bool m_Used;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value); }
        }

        public bool used { get { return m_Used; } }
        public void Use() { m_Used = true; }
        public void Reset() { m_Used = false; }
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        /// <summary>
        /// Unity also requires module to be set; here a GameObject alone makes a result valid, so a
        /// UI hit on a canvas with no raycaster, whose module is null, still counts.
        /// </summary>
        public bool isValid { get { return m_GameObject != null; } }
        public void Clear() { this = default(RaycastResult); }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed = 0, Released = 1, PressedAndReleased = 2, NotChanged = 3 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        /// <summary>
        /// Nothing here sets lastPress, because pointerPress is a plain property, so it stays null;
        /// in Unity, assigning a new pointerPress moves the old one into lastPress.
        /// </summary>
        public GameObject lastPress { get; private set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        /// <summary>
        /// Unity returns the camera of the raycaster that made the hit; this gives Camera.main
        /// whenever the raycast has any module.
        /// </summary>
        public Camera enterEventCamera { get { return pointerCurrentRaycast.module == null ? null : Camera.main; } }
        public Camera pressEventCamera { get { return pointerPressRaycast.module == null ? null : Camera.main; } }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            var t = data as T;
            if (t == null) throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            return t;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d)); } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d)); } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d)); } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d)); } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d)); } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d)); } }
        public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d)); } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d)); } }

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                var b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                list.Add((T)(object)c);
            }
            return list;
        }

        /// <summary>Calls the handler on every enabled component of target that implements T; true if any did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Host.Report(e); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var handler = GetEventHandler<T>(root);
            if (handler == null) return null;
            Execute(handler, eventData, callbackFunction);
            return handler;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        [NonSerialized] GameObject m_Selected;
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                if (value == null) return;
                s_Systems.Remove(value);
                s_Systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        protected void OnEnable()
        {
            if (!s_Systems.Contains(this)) s_Systems.Add(this);
        }

        protected void OnDisable()
        {
            s_Systems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_Selected = selected; }

        /// <summary>No device pointer is ever over anything headless.</summary>

        /// <summary>
        /// The UI graphics (raycastTarget, enabled, under a Canvas, not blocked by a CanvasGroup) whose screen
        /// rectangle holds eventData.position, topmost first: higher canvas sortingOrder, then later in the hierarchy.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<KeyValuePair<Graphic, int>>();
            int order = 0;
            // Graphics are gathered straight from every live object, so unlike Unity a canvas
            // needs no GraphicRaycaster for its graphics to be hit.
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var g in go.GetComponents<Graphic>())
                {
                    order++;
                    if (!g.enabled || !g.raycastTarget || !BlocksRaycasts(g.transform)) continue;
                    var canvas = g.canvas;
                    var rt = g.rectTransform;
                    if (canvas == null || rt == null) continue;
                    // Only the axis-aligned screen bounds of the four corners are tested, so a
                    // rotated graphic also catches points in its bounding box, and masks or alpha
                    // filters are ignored, unlike Unity.
                    if (ScreenRect(rt, canvas).Contains(eventData.position)) hits.Add(new KeyValuePair<Graphic, int>(g, order));
                }
            }
            // Deeper transforms beat later siblings: a depth-3 child of the first panel comes
            // ahead of a later depth-2 panel drawn over it, where Unity puts the last drawn on
            // top.
            foreach (var h in hits.OrderByDescending(h => h.Key.canvas.rootCanvas.sortingOrder).ThenByDescending(h => Depth(h.Key.transform)).ThenByDescending(h => h.Value))
            {
                var canvas = h.Key.canvas;
                raycastResults.Add(new RaycastResult
                {
                    gameObject = h.Key.gameObject, module = canvas.GetComponent<BaseRaycaster>(), screenPosition = eventData.position,
                    worldPosition = h.Key.transform.position, sortingOrder = canvas.sortingOrder, depth = Depth(h.Key.transform), index = raycastResults.Count
                });
            }
            // then the world under the UI, through the physics raycasters of the cameras, the deepest camera first
            foreach (var r in Object.FindObjectsOfType<PhysicsRaycaster>().Where(r => r.isActiveAndEnabled).OrderByDescending(r => r.eventCamera == null ? 0f : r.eventCamera.depth))
                r.Raycast(eventData, raycastResults);
        }

        static int Depth(Transform t)
        {
            int d = 0;
            for (; t != null; t = t.parent) d++;
            return d;
        }

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        static Rect ScreenRect(RectTransform rt, Canvas canvas)
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var root = canvas.rootCanvas;
            var cam = root.renderMode == RenderMode.ScreenSpaceOverlay ? null : root.worldCamera;
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (var c in corners)
            {
                var p = cam == null ? c : cam.WorldToScreenPoint(c);
                xMin = Math.Min(xMin, p.x); yMin = Math.Min(yMin, p.y);
                xMax = Math.Max(xMax, p.x); yMax = Math.Max(yMax, p.y);
            }
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }
    }
}
