/*
 * Keeps a UI RectTransform inside the screen every LateUpdate, using the bottom-left and top-right
 * corners to find how far it sticks out. Each corner outside the allowed area is clamped in screen
 * space, turned back into a world point, and the offset between the real and clamped corner is
 * taken. Per axis the larger offset is subtracted from the position, pulling the rect back inside.
 * Vertical bounds are fractions of screen height, so part of the screen can be kept clear.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.UI
{
    public class InScreenKeeper : MonoBehaviour
    {
        [Space(5)]
        [Header("")]
        public RectTransform rect;
        public Camera uiCamera;

        /// <summary>
        /// Fractions of Screen.height; the defaults of 1 and 0 allow the full height, and e.g. 0.9
        /// keeps the top tenth clear.
        /// </summary>
        public float clampUpperPercentage = 1f;
        public float clampBottomPercentage = 0f;

        Vector3[] corners;
        Vector3 diff0;
        Vector3 diff2;
        Vector3 corner0Screen;
        Vector3 corner2Screen;
        Vector3 clampedScreen;
        Vector3 clampedWorldCorner;

        /// <summary>
        /// Scratch values reused every frame; the offset fields are reset to zero each LateUpdate
        /// so a corner inside the screen adds no movement.
        /// </summary>
        float xMaxValue = 0;
        float yMaxValue = 0;

        float xDiff;
        float yDiff;

        /// <summary>
        /// A missing camera falls back to the game UI's camera, so SWGame must exist by Start.
        /// </summary>
        private void Start()
        {
            if (rect == null)
            {
                rect = GetComponent<RectTransform>();
            }

            if (uiCamera == null)
            {
                uiCamera = Singleton<SWGame>.Instance.UI.uiCamera;
            }
        }

        private void LateUpdate()
        {
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indexes 0
            // and 2 are opposite corners and together bound the rect.
            corners = new Vector3[4];
            rect.GetWorldCorners(corners);

            diff0 = Vector3.zero;
            diff2 = Vector3.zero;

            corner0Screen = uiCamera.WorldToScreenPoint(corners[0]);
            corner2Screen = uiCamera.WorldToScreenPoint(corners[2]);

            if (!IsInScreen(corner0Screen))
            {
                clampedScreen = ClampScreenPosIntoScreen(corner0Screen);
                clampedWorldCorner = uiCamera.ScreenToWorldPoint(clampedScreen);
                // World-space overshoot of this corner; subtracting it later moves the corner onto
                // the clamped edge.
                diff0 = corners[0] - clampedWorldCorner;
            }

            if (!IsInScreen(corner2Screen))
            {
                clampedScreen = ClampScreenPosIntoScreen(corner2Screen);
                clampedWorldCorner = uiCamera.ScreenToWorldPoint(clampedScreen);
                diff2 = corners[2] - clampedWorldCorner;
            }

            xMaxValue = 0;
            yMaxValue = 0;

            // Per axis the larger overshoot wins rather than a sum, e.g. diff0.x of -0.3 and
            // diff2.x of 0 gives -0.3, moving the rect 0.3 right; on a tie diff2 is used.
            if (Mathf.Abs(diff0.x) > Mathf.Abs(diff2.x))
            {
                xMaxValue = diff0.x;
            }
            else
            {
                xMaxValue = diff2.x;
            }

            if (Mathf.Abs(diff0.y) > Mathf.Abs(diff2.y))
            {
                yMaxValue = diff0.y;
            }
            else
            {
                yMaxValue = diff2.y;
            }

            rect.position -= new Vector3(xMaxValue, yMaxValue, 0);
        }

        /// <summary>
        /// Edges count as inside; the vertical test uses the percentage band while the horizontal
        /// test uses the full width.
        /// </summary>
        private bool IsInScreen(Vector3 screenCoords)
        {
            return screenCoords.x <= Screen.width && screenCoords.x >= 0 &&
            screenCoords.y <= Screen.height * clampUpperPercentage && screenCoords.y >= Screen.height * clampBottomPercentage;
        }

        /// <summary>
        /// Gives the signed overshoot per axis against the full screen, ignoring the percentages,
        /// e.g. x of -20 gives -20 and x of width + 5 gives 5.
        /// </summary>
        private Vector2 OutDiff(Vector3 screenCoords)
        {
            xDiff = 0;

            yDiff = 0;

            if (screenCoords.x < 0)
            {
                xDiff = screenCoords.x;
            }
            else if (screenCoords.x > Screen.width)
            {
                xDiff = screenCoords.x - Screen.width;
            }

            if (screenCoords.y < 0)
            {
                yDiff = screenCoords.y;
            }
            else if (screenCoords.y > Screen.height)
            {
                yDiff = screenCoords.y - Screen.height;
            }

            return new Vector2(xDiff, yDiff);
        }

        /// <summary>
        /// z is kept so ScreenToWorldPoint projects back at the corner's own depth.
        /// </summary>
        private Vector3 ClampScreenPosIntoScreen(Vector3 _screenCoords)
        {
            return new Vector3(
                Mathf.Clamp(_screenCoords.x, 0, Screen.width),
                Mathf.Clamp(_screenCoords.y, Screen.height * clampBottomPercentage, Screen.height * clampUpperPercentage),
                _screenCoords.z);
        }
    }
}
