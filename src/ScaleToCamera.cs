/*
 * Fits an object to a camera's view at a set depth. DoScale projects the viewport's bottom-left
 * and top-right corners to world points distanceFromCamera in front of the camera. It can move the
 * object to a fractional point between them and set a uniform scale equal to the visible width or
 * height, adjusted by a percentage and a padding. originalScale records that fitted scale, and
 * once the object has been scaled, orientation changes rerun the measurement in a coroutine while
 * keeping any extra scaling applied on top of the fitted value.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Causes the object to scale in proportion to camera
/// </summary>
public class ScaleToCamera : MonoBehaviour
{
    /// <summary>
    /// Stays zero until DoScale scales the object; while it is zero, ChangeOrientation ignores
    /// orientation changes.
    /// </summary>
    public Vector3 originalScale { get; private set; }

    public Camera myCamera;

    public float distanceFromCamera;

    public bool scaleOnStart;

    public bool moveToCenter;

    public bool scaleObject;

    public bool scaleByHeight;

    public float percentScaleAdded;

    public float normalPadding;

    public bool differentPaddingOrientation;

    public float portraitPadding;

    public float landScapePadding;

    /// <summary>
    /// Fraction across the view: 0 is the left edge, 1 the right, and 0.5 centres.
    /// </summary>
    [Range(0f, 1f)]
    public float positionX = 0.5f;

    [Range(0f, 1f)]
    public float positionY = 0.5f;

    public bool scaleOnOrientation = true;

    private Vector3 topRightPoint;

    private Vector3 bottomLeftPoint;

    private float currentScale;

    private ScreenOrientation originalOrientation;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        originalScale = Vector3.zero;
        // Subscribed in Awake and removed in OnDestroy, so the handler stays attached for the
        // object's whole life, even while it is disabled.
        OrientationListener.OnOrientationChanged += ChangeOrientation;
    }

    void OnDestroy()
    {
        OrientationListener.OnOrientationChanged -= ChangeOrientation;
    }

    // Start is called just before any of the Update methods is called the first time.
    void Start()
    {
        if (scaleOnStart)
        {
            DoScale();
        }
    }

    public void DoScale()
    {
        Vector3 viewPort = new Vector3(0f, 0f, distanceFromCamera);
        bottomLeftPoint = myCamera.ViewportToWorldPoint(viewPort);
        // Screen aspect decides the padding: wider than tall counts as landscape, square or taller
        // as portrait.
        originalOrientation = (Screen.width > Screen.height) ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;

        viewPort.Set(1f, 1f, distanceFromCamera);
        topRightPoint = myCamera.ViewportToWorldPoint(viewPort);

        if (moveToCenter)
        {
            // The corner point's z is used, which places the object at the measured depth.
            transform.position = new Vector3(Mathf.Lerp(bottomLeftPoint.x, topRightPoint.x, positionX), Mathf.Lerp(bottomLeftPoint.y, topRightPoint.y, positionY), bottomLeftPoint.z);
        }

        float scaleSize = 0f;
        if (scaleObject)
        {
            if (scaleByHeight)
            {
                scaleSize = Mathf.Abs(bottomLeftPoint.y - topRightPoint.y);
            }
            else
            {
                scaleSize = Mathf.Abs(bottomLeftPoint.x - topRightPoint.x);
            }

            if (differentPaddingOrientation)
            {
                if (originalOrientation == ScreenOrientation.LandscapeLeft)
                {
                    // Example: a visible width of 10 with percentScaleAdded 0.2 and padding 0.1
                    // gives 10 + 2 - 1 = 11.
                    scaleSize = scaleSize + (scaleSize * percentScaleAdded) - (scaleSize * landScapePadding);
                }
                else
                {
                    scaleSize = scaleSize + (scaleSize * percentScaleAdded) - (scaleSize * portraitPadding);
                }
            }
            else
            {
                scaleSize = scaleSize + (scaleSize * percentScaleAdded) - (scaleSize * normalPadding);
            }

            originalScale = new Vector3(scaleSize, scaleSize, scaleSize);
            transform.localScale = originalScale;
        }
    }

    private void ChangeOrientation(ScreenOrientation newOrientation)
    {
        // Skipped until a first fit has happened (with scaleObject off, originalScale stays zero,
        // so moveToCenter isn't redone either), when the option is off, or when the object is
        // inactive, where a coroutine can't start.
        if (originalScale == Vector3.zero || !scaleOnOrientation || !gameObject.activeSelf)
        {
            return;
        }

        StartCoroutine(checkScale(newOrientation));
    }

    private IEnumerator checkScale(ScreenOrientation newOrientation)
    {
        // Measuring waits until after the next physics step instead of running inside the
        // orientation event.
        yield return new WaitForFixedUpdate();

        Vector3 viewPort = new Vector3(0f, 0f, distanceFromCamera);
        bottomLeftPoint = myCamera.ViewportToWorldPoint(viewPort);

        viewPort.Set(1f, 1f, distanceFromCamera);
        topRightPoint = myCamera.ViewportToWorldPoint(viewPort);

        if (moveToCenter)
        {
            transform.position = new Vector3(Mathf.Lerp(bottomLeftPoint.x, topRightPoint.x, positionX), Mathf.Lerp(bottomLeftPoint.y, topRightPoint.y, positionY), bottomLeftPoint.z);
        }

        if (scaleObject)
        {
            if (scaleByHeight)
            {
                currentScale = Mathf.Abs(bottomLeftPoint.y - topRightPoint.y);
            }
            else
            {
                currentScale = Mathf.Abs(bottomLeftPoint.x - topRightPoint.x);
            }

            if (differentPaddingOrientation)
            {
                // Uses the orientation passed in by the listener rather than the screen aspect; the
                // listener reports Landscape (LandscapeLeft) for any wider-than-tall screen, as
                // DoScale infers.
                if (newOrientation == ScreenOrientation.LandscapeLeft)
                {
                    currentScale = currentScale + (currentScale * percentScaleAdded) - (currentScale * landScapePadding);
                }
                else
                {
                    currentScale = currentScale + (currentScale * percentScaleAdded) - (currentScale * portraitPadding);
                }
            }
            else
            {
                currentScale = currentScale + (currentScale * percentScaleAdded) - (currentScale * normalPadding);
            }

            // Keeps extra scaling: if the object now has scale 22 over a fitted 11, the ratio 2 is
            // applied to the new fit, so a new fit of 12 gives 24.
            float relativeScale = this.transform.localScale.x / originalScale.x;

            originalScale = new Vector3(currentScale, currentScale, currentScale);
            this.transform.localScale = new Vector3(currentScale * relativeScale, currentScale * relativeScale, currentScale * relativeScale);
        }
    }
}
