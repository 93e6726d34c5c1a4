/*
 * Forwards trigger entries on its collider to a static event while the component is enabled, and
 * picks sprites for four corner renderers from neighbour flags. IrregularCagePanel passes in flags
 * built from its cell grid and filters the event by boxCollider.
 */
using UnityEngine;

[RequireComponent (typeof (Collider))]
public class IrregularPanelTriggerListener : MonoBehaviour
{
	#region Delegate
	
	public static event System.Action<IrregularPanelTriggerListener, Collider> OnIrregularPanelTriggerEnter;

	#endregion

	#region VARIABLES

	[HideInInspector] public BoxCollider boxCollider;
	public SpriteRenderer topLeft;
	public SpriteRenderer topRight;
	public SpriteRenderer bottomLeft;
	public SpriteRenderer bottomRight;

	public Sprite [] sprites;
	public enum spriteEnum {Round, Full, Top};

	#endregion

	private void Awake ()
	{
		// Stays null if the required collider is not a BoxCollider.
		boxCollider = GetComponent<BoxCollider> ();
	}

	private void OnTriggerEnter (Collider other)
	{
		if (!enabled)
			return;

		if (OnIrregularPanelTriggerEnter != null)
			OnIrregularPanelTriggerEnter (this, other);
	}

	public void SetGraphicConfiguration (bool [] neighBors)
	{
		// Only flags 0 to 3 are read, and each corner combines two of them. For topLeft, flag 0
		// alone gives an unrotated Top sprite, flag 1 alone a Top sprite rotated 90, both give
		// Full and neither gives Round.
		CheckPosition (topLeft, !neighBors [0] && !neighBors [1],  !neighBors [0] && neighBors [1],  neighBors [0] && !neighBors [1],  neighBors [0] && neighBors [1], 90);
		CheckPosition (topRight, !neighBors [2] && !neighBors [1],  !neighBors [2] && neighBors [1],  neighBors [2] && !neighBors [1],  neighBors [2] && neighBors [1], -90);
		CheckPosition (bottomLeft, !neighBors [0] && !neighBors [3],  !neighBors [0] && neighBors [3],  neighBors [0] && !neighBors [3],  neighBors [0] && neighBors [3], -90);
		CheckPosition (bottomRight, !neighBors [2] && !neighBors [3],  !neighBors [2] && neighBors [3],  neighBors [2] && !neighBors [3],  neighBors [2] && neighBors [3], 90);
	}

	/// <summary>
	/// Exactly one of the four booleans is true, since they are the four combinations of two flags.
	/// The sprites array must follow the Round, Full, Top order.
	/// </summary>
	private void CheckPosition (SpriteRenderer renderer, bool rounded, bool left, bool top, bool full, int rotation)
	{
		if (rounded)
			renderer.sprite = sprites [(int)spriteEnum.Round];
		else if (left) {
			renderer.sprite = sprites [(int)spriteEnum.Top];
			renderer.transform.Rotate (new Vector3 (0, 0, rotation));
		}
		else if (top)
			renderer.sprite = sprites [(int)spriteEnum.Top];
		else if (full)
			renderer.sprite = sprites [(int)spriteEnum.Full];
	}
}
