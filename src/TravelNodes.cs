/*
 * Pairs entry and exit screen positions and forwards each request to ScreenCoords, using either
 * the board camera or the layout camera.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

[System.Serializable]
public class TravelNodes
{
    public ScreenCoords entryCoords;
    public ScreenCoords exitCoords;

    public Vector2 GetEntryNodeBoardPosition()
    {
        return entryCoords.GetBoardPosition();
    }

    public Vector2 GetExitNodeBoardPosition()
    {
        return exitCoords.GetBoardPosition();
    }

    public Vector2 GetEntryNodeLayoutPosition()
    {
        return entryCoords.GetLayoutPosition();
    }

    public Vector2 GetExitNodeLayoutPosition()
    {
        return exitCoords.GetLayoutPosition();
    }
}
