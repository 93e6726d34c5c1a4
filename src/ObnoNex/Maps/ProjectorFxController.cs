/*
 * Keeps a projector origin in the map view lined up with a projector point seen through the droid
 * bay camera. It also keeps a set of panels at a z offset from a followed transform. Each frame,
 * once Initialize has run and a DroidBayFSM exists, the point goes to screen space with one camera
 * and back to world space with the other. During the initial fill, the panel offset ramps from
 * zero up to its inspector value over timeOfInitialFill seconds.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
    public class ProjectorFxController : MonoBehaviour
    {
        [Header("Prefab References")]
        public Transform projectorPanels;

        [Header("Scene References")]
        [SerializeField] Transform projectorOrigin;
        [SerializeField] Transform droidProjector;
        [SerializeField] Camera droidbayCamera;
        [SerializeField] Camera mapCamera;
        [Header("Transform followed by panels")]
        public Transform projectorFollowed;

        [Header("Prefab Config")]
        public float planesZetaOffset;

        [SerializeField] bool initialized;

        Vector3 screenPositionFromDroidBay;
        float projectorZetaOffset;

        float timeOfInitialFill;
        float currentFillTime;
        float initialPlanesZetaOffset;

        bool initialFill;


        void Awake()
        {
            // The inspector value is saved as the ramp target, because planesZetaOffset is
            // overwritten during the fill.
            initialPlanesZetaOffset = planesZetaOffset;
        }
        void Start()
        {
            if (ObnoNex.DroidBay.DroidBayFSM.IsInstanceValid)
            {
                // The current memory droid's projector point replaces the serialized one;
                // Initialize sets it again if called later.
                droidProjector = ObnoNex.DroidBay.DroidBayFSM.Instance.CurrentMemoryData.memoryDroid.projectorPoint.transform;
            }
        }
        void UpdateProjectorValues()
        {
            currentFillTime += Time.deltaTime;
            // Example: target 2 and fill time 0.5 s; after 0.25 s the offset is Lerp(0, 2, 0.5) =
            // 1. Lerp clamps t to 1, so overshooting the fill time holds the target.
            planesZetaOffset = Mathf.Lerp(0, initialPlanesZetaOffset, currentFillTime / timeOfInitialFill);
            // The depth is only refreshed while filling, so after the fill it keeps the last far
            // clip value read.
            projectorZetaOffset = mapCamera.farClipPlane;

            if (currentFillTime >= timeOfInitialFill)
                initialFill = false;
        }
        void Update()
        {
            if (initialized && ObnoNex.DroidBay.DroidBayFSM.IsInstanceValid)
            {
                if (initialFill)
                    UpdateProjectorValues();

                screenPositionFromDroidBay = droidbayCamera.WorldToScreenPoint(droidProjector.position);
                projectorOrigin.position = mapCamera.ScreenToWorldPoint(new Vector3(screenPositionFromDroidBay.x, screenPositionFromDroidBay.y, projectorZetaOffset));
                // Only z is driven; the panels' x and y stay as they are.
                projectorPanels.position = new Vector3(projectorPanels.position.x, projectorPanels.position.y, projectorFollowed.position.z + planesZetaOffset);
            }
        }
        public void Initialize(Camera _droidbayCamera, Camera _mapCamera, Transform _projectorFollowed, Transform _droidProjector, float _timeOfInitialFill)
        {
            droidProjector = _droidProjector;
            droidbayCamera = _droidbayCamera;
            mapCamera = _mapCamera;
            projectorFollowed = _projectorFollowed;
            timeOfInitialFill = _timeOfInitialFill;
            initialized = true;
            initialFill = true;
        }
    }
}
