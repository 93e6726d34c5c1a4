/*
 * On Start, moves this object to a chosen screen corner of the game camera while keeping its
 * planar offset from cornerReference, so a layout built around the reference follows that corner
 * on any screen size. The depth is taken from the active board, so Match3Manager and its board
 * must exist when Start runs.
 */
using ElmeNex.Core.Utils;

using UnityEngine;

public class AnchorToAScreenCorner : MonoBehaviour 
{
    public Transform cornerReference;
    public Corner cornerToAnchorTo;


    void Start()
    {
        this.AnchorToCorner();
    }

    private void AnchorToCorner()
    {
        // Offset from the reference in x and y only; e.g. an object 1 unit right of the reference
        // ends up 1 unit right of the corner.
        Vector3 cornerDistance = this.transform.position - cornerReference.position;
        cornerDistance.z = 0;

        Vector3 cornerPoisition = this.GetCornerPos();

        Vector3 position = cornerPoisition + cornerDistance;
        position.z = Match3Manager.Instance.ActiveBoard.transform.position.z;
        transform.position = position;
    }

    private Vector3 GetCornerPos()
    {
        // Stays at the origin if the field holds a value outside the four named corners.
        Vector3 cornerPosition = Vector3.zero;

        switch (cornerToAnchorTo)
        {
            case Corner.TopLeft:
                cornerPosition = Match3Manager.Instance.gameCamera.ScreenToWorldPoint(new Vector3(0,
                    Match3Manager.Instance.gameCamera.pixelHeight));
                break;
            case Corner.TopRight:
                cornerPosition = Match3Manager.Instance.gameCamera.ScreenToWorldPoint(new Vector3(
                    Match3Manager.Instance.gameCamera.pixelWidth,
                    Match3Manager.Instance.gameCamera.pixelHeight));
                break;
            case Corner.BottomRight:
                cornerPosition = Match3Manager.Instance.gameCamera.ScreenToWorldPoint(new Vector3(
                    Match3Manager.Instance.gameCamera.pixelWidth, 0));
                break;
            case Corner.BottomLeft:
                cornerPosition = Match3Manager.Instance.gameCamera.ScreenToWorldPoint(new Vector3(
                    0, 0));
                break;

        }

        return cornerPosition;
    }


    // Corners available for the stick to anchor to.
    public enum Corner 
    {
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft
    }
}
