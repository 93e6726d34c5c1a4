/*
 * Stores a position as percentages of the screen size and converts it to world points through the
 * board camera or the middle-ground camera.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

[System.Serializable]
public class ScreenCoords
{
    /// <summary>
    /// Values outside 0–100 place points off-screen. For example, 50 on a 1080-wide screen gives
    /// 540, and -50 gives -540.
    /// </summary>
    [Range(-50.0f, 150.0f)]
    public float widthPercentage;
    [Range(-50.0f, 150.0f)]
    public float heightPercentage;

    /// <summary>
    /// The cast to int truncates the fraction.
    /// </summary>
    public int GetWidthScreenCoord()
    {
        return (int)(Screen.width * (widthPercentage / 100));
    }

    public int GetHeightScreenCoord()
    {
        return (int)(Screen.height * (heightPercentage / 100));
    }

    float GetWidthScreenCoordInFloat()
    {
        return (Screen.width * (widthPercentage / 100));
    }

    float GetHeightScreenCoordInFloat()
    {
        return (Screen.height * (heightPercentage / 100));
    }

    /// <summary>
    /// Uses z 0 as the camera distance. Returns zero when no manager exists.
    /// </summary>
    public Vector2 GetBoardPosition()
    {
        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            return Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(new Vector3(GetWidthScreenCoordInFloat(), GetHeightScreenCoordInFloat()));
        }

        return Vector3.zero;

    }

    /// <summary>
    /// The caller sets the camera distance. Returns zero when no game instance exists.
    /// </summary>
    public Vector2 GetLayoutPosition(float distFromCamera = 0)
    {
        if (Singleton<SWGame>.IsInstanceValid)
        {
            return SWGame.Instance.worldMiddleGroundCamera.ScreenToWorldPoint(new Vector3(GetWidthScreenCoordInFloat(), GetHeightScreenCoordInFloat(), distFromCamera));
        }
        return Vector3.zero;
    }
}
