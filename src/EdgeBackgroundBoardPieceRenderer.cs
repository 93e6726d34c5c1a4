/*
 * Shows or hides the five sprites of one tile edge: two outer corners, the straight line and two
 * inverted corners. Awake finds them by child name, so ShowEdge works only after Awake has run.
 */
using UnityEngine;

/// <summary>
/// Method List :
/// private void Awake ()
/// public void ShowEdge (bool showCorner1, bool showLine, bool showCorner2, bool showInverted1 = false, bool showInverted2 = false)
/// </summary>

public class EdgeBackgroundBoardPieceRenderer : MonoBehaviour
{
    private SpriteRenderer corner1;
    private SpriteRenderer corner2;
    private SpriteRenderer corner1Inv;
    private SpriteRenderer corner2Inv;
    private SpriteRenderer line;


    private void Awake ()
	{
		corner1 = transform.FindChild ("Corner1").GetComponent<SpriteRenderer> ();
		line = transform.FindChild ("Line").GetComponent<SpriteRenderer> ();
		corner2 = transform.FindChild ("Corner2").GetComponent<SpriteRenderer> ();
		corner1Inv = transform.FindChild ("Corner1Inv").GetComponent<SpriteRenderer> ();
		corner2Inv = transform.FindChild ("Corner2Inv").GetComponent<SpriteRenderer> ();
	}

	/// <summary>
	/// Each flag maps straight to one child's active state, and the inverted corners stay hidden
	/// when their flags are omitted.
	/// </summary>
	public void ShowEdge(bool showCorner1, bool showLine, bool showCorner2, bool showInverted1 = false, bool showInverted2 = false)
	{
		corner1.gameObject.SetActive (showCorner1);
		line.gameObject.SetActive (showLine);
		corner2.gameObject.SetActive (showCorner2);
		corner1Inv.gameObject.SetActive (showInverted1);
		corner2Inv.gameObject.SetActive (showInverted2);
	}
}
