/*
 * Draws a battle tile as four quarter sprites. Each quarter picks a rounded, bordered, plain or
 * corner sprite, plus flips and rotation, by comparing this piece's owner with the owners of the
 * neighbours beside it. Awake fills the slot array, and InitComponent refreshes the neighbours and
 * builds the slots at once. Every owner change raised by any battle piece rebuilds the slots a
 * frame later from the cached neighbours. The SetXSprite methods only swap the material on all
 * four quarters.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Components
/// Gameobject :: TOPLEFT,  TOPRIGHT,  BOTTOMLEFT,  BOTTOMRIGHT
/// Material     :: enemy,     player,     empty
/// Method List:
/// protected void Awake() {
/// public override void InitComponent() {
/// protected override void UpdateRenderer() {
/// private void OnDestroy() {
/// private void BattleBoardPiece_OnBattelBoardPieceOwnerChanged(BattleBoardPiece battlePiece) {
/// public void SetPlayerOwnedSprite() {
/// public void SetEnemyOwnedSprite() {
/// public void SetEmptySprite() {
/// private void AssignMaterial(Material mat) {
/// private IEnumerator CreateSlotNextFrame() {
/// private void CreateSlot() {
/// private bool IsSameOwner(LinkSense sense) {
/// private void SetSlotSprite(PieceSlot _type, ref SpriteRenderer spriteRenderer) {
/// </summary>
public class BattleBoardPieceRenderer : BoardPieceRenderer
{
	[Header ("Battle Materials")]
	public Material enemyMat;
	public Material playerMat;
	public Material emptyMat;
	[Header ("Piece Slots")]
	public Sprite rounded;
	public Sprite normalBorder;
	public Sprite normal;
	public Sprite corner;

	/// <summary>
	/// Indexes 0 to 3 hold the TopLeft, TopRight, BottomLeft and BottomRight children, and
	/// CreateSlot depends on this order.
	/// </summary>
	SpriteRenderer[] slotsRenderer = new SpriteRenderer[4];

	/// <summary>
	/// Must run before AssignMaterial or CreateSlot, both of which write to these renderers.
	/// </summary>
	protected void Awake ()
	{
		slotsRenderer [0] = transform.FindChild ("TopLeft").GetComponent<SpriteRenderer> ();
		slotsRenderer [1] = transform.FindChild ("TopRight").GetComponent<SpriteRenderer> ();
		slotsRenderer [2] = transform.FindChild ("BottomLeft").GetComponent<SpriteRenderer> ();
		slotsRenderer [3] = transform.FindChild ("BottomRight").GetComponent<SpriteRenderer> ();
	}

	public override void InitComponent ()
	{
		base.InitComponent ();

		// Runs the full refresh right away so nearPieces is filled before the slots read it.
		UpdateRenderer ();

		// The event is static, so each instance rebuilds on any piece's owner change, not only a
		// neighbour's. OnDestroy removes the handler.
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged += BattleBoardPiece_OnBattelBoardPieceOwnerChanged;
	}

	protected override void UpdateRenderer ()
	{
		base.UpdateRenderer ();

		CreateSlot ();
	}

	void OnDestroy ()
	{
		BattleBoardPiece.OnBattelBoardPieceOwnerChanged -= BattleBoardPiece_OnBattelBoardPieceOwnerChanged;
	}

	void BattleBoardPiece_OnBattelBoardPieceOwnerChanged (BattleBoardPiece battlePiece)
	{
		StartCoroutine (CreateSlotNextFrame ());
	}

	public void SetPlayerOwnedSprite ()
	{
		AssignMaterial (playerMat);
	}

	public void SetEnemyOwnedSprite ()
	{
		AssignMaterial (enemyMat);
	}

	public void SetEmptySprite ()
	{
		AssignMaterial (emptyMat);
	}

	private void AssignMaterial (Material mat)
	{
		// The same material goes on all four quarters, so they end up sharing one material.
		foreach (SpriteRenderer sr in slotsRenderer) {
			sr.material = mat;
		}
	}

	IEnumerator CreateSlotNextFrame ()
	{
		// Waits one frame before rebuilding. Neighbours are not searched again; only their owners
		// are re-read from nearPieces.
		yield return null;

		CreateSlot ();
	}

	private void CreateSlot ()
	{
		SetSlotSprite (PieceSlot.TOPLEFT, ref slotsRenderer [0]);
		SetSlotSprite (PieceSlot.TOPRIGHT, ref slotsRenderer [1]);
		SetSlotSprite (PieceSlot.BOTTOMLEFT, ref slotsRenderer [2]);
		SetSlotSprite (PieceSlot.BOTTOMRIGHT, ref slotsRenderer [3]);
	}

	bool IsSameOwner (LinkSense sense)
	{
		// False when the neighbour is missing, off the board or not a battle piece. Otherwise true
		// only when both ownedBy values are equal.
		bool isSameOwner = false;

		AbstractBoardPiece nearPiece = GetNearPiece (sense);

		if (nearPiece != null) {
			BattleBoardPiece pieceS = boardPiece as BattleBoardPiece;
			BattleBoardPiece pieceN = nearPiece as BattleBoardPiece;

			if (pieceN != null) {
				isSameOwner = pieceN.ownedBy == pieceS.ownedBy;
			}
		}

		return isSameOwner;
	}

	private void SetSlotSprite (PieceSlot _type, ref SpriteRenderer spriteRenderer)
	{ 
		// Each slot looks at its two side neighbours. If neither has the same owner, it gets the
		// rounded sprite. If only the vertical one (top or bottom) does, it gets normalBorder as
		// drawn; if only the horizontal one does, normalBorder turned 90 degrees. If both do, the
		// diagonal decides: the same owner gives normal, another gives corner. Flips mirror the
		// art into the right quadrant, and every branch sets both flips and the rotation, so
		// values from a previous pass are overwritten.
		switch (_type) {

		case PieceSlot.TOPLEFT:
			{
				bool leftIsSameOwner = IsSameOwner (LinkSense.LEFT);
				bool topIsSameOwner = IsSameOwner (LinkSense.TOP);

				if (!leftIsSameOwner && !topIsSameOwner) {
					spriteRenderer.sprite = rounded;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (!leftIsSameOwner && topIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (leftIsSameOwner && !topIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					// The rotation keeps the current x and y Euler angles and only replaces z; top
					// slots turn to -90 and bottom slots to 90. Example: left neighbour same owner
					// and top neighbour not gives normalBorder at z = -90.
					Vector3 rot = spriteRenderer.transform.rotation.eulerAngles;
					rot.z = -90;
					spriteRenderer.transform.rotation = Quaternion.Euler (rot);
				} else if (leftIsSameOwner && topIsSameOwner) {
					bool thisIsSameOwner = IsSameOwner (LinkSense.TOP_LEFT);

					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					spriteRenderer.transform.rotation = Quaternion.identity;
					if (thisIsSameOwner) {
						spriteRenderer.sprite = normal;
					} else {
						spriteRenderer.sprite = corner;
					}
				}

				break;
			}
		case PieceSlot.TOPRIGHT:
			{
				bool rightIsSameOwner = IsSameOwner (LinkSense.RIGHT);
				bool topIsSameOwner = IsSameOwner (LinkSense.TOP);

				if (!rightIsSameOwner && !topIsSameOwner) {
					spriteRenderer.sprite = rounded;
					spriteRenderer.flipX = true;
					spriteRenderer.flipY = false;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (!rightIsSameOwner && topIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = true;
					spriteRenderer.flipY = false;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (rightIsSameOwner && !topIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					Vector3 rot = spriteRenderer.transform.rotation.eulerAngles;
					rot.z = -90;
					spriteRenderer.transform.rotation = Quaternion.Euler (rot);
				} else if (rightIsSameOwner && topIsSameOwner) {
					// Both sides match, so the top-right diagonal decides: the same owner fills in
					// with normal, otherwise corner is mirrored on x.
					bool thisIsSameOwner = IsSameOwner (LinkSense.TOP_RIGHT);

					if (thisIsSameOwner) {
						spriteRenderer.sprite = normal;
						spriteRenderer.flipX = false;
						spriteRenderer.flipY = false;
						spriteRenderer.transform.rotation = Quaternion.identity;
					} else {
						spriteRenderer.sprite = corner;
						spriteRenderer.flipX = true;
						spriteRenderer.flipY = false;
						spriteRenderer.transform.rotation = Quaternion.identity;
					}
				}

				break;
			}
		case PieceSlot.BOTTOMLEFT:
			{
				bool leftIsSameOwner = IsSameOwner (LinkSense.LEFT);
				bool bottomIsSameOwner = IsSameOwner (LinkSense.BOTTOM);

				if (!leftIsSameOwner && !bottomIsSameOwner) {
					spriteRenderer.sprite = rounded;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = true;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (!leftIsSameOwner && bottomIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (leftIsSameOwner && !bottomIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					Vector3 rot = spriteRenderer.transform.rotation.eulerAngles;
					rot.z = 90;
					spriteRenderer.transform.rotation = Quaternion.Euler (rot);
				} else if (leftIsSameOwner && bottomIsSameOwner) {
					// The bottom-left corner is the top-left corner art mirrored on y.
					bool thisIsSameOwner = IsSameOwner (LinkSense.BOTTOM_LEFT);

					if (thisIsSameOwner) {
						spriteRenderer.sprite = normal;
						spriteRenderer.flipX = false;
						spriteRenderer.flipY = false;
						spriteRenderer.transform.rotation = Quaternion.identity;
					} else {
						spriteRenderer.sprite = corner;
						spriteRenderer.flipX = false;
						spriteRenderer.flipY = true;
						spriteRenderer.transform.rotation = Quaternion.identity;
					}
				}


				break;
			}
		case PieceSlot.BOTTOMRIGHT:
			{
				bool rightIsSameOwner = IsSameOwner (LinkSense.RIGHT);
				bool bottomIsSameOwner = IsSameOwner (LinkSense.BOTTOM);

				if (!rightIsSameOwner && !bottomIsSameOwner) {
					spriteRenderer.sprite = rounded;
					spriteRenderer.flipX = true;
					spriteRenderer.flipY = true;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (!rightIsSameOwner && bottomIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = true;
					spriteRenderer.flipY = false;
					spriteRenderer.transform.rotation = Quaternion.identity;
				} else if (rightIsSameOwner && !bottomIsSameOwner) {
					spriteRenderer.sprite = normalBorder;
					spriteRenderer.flipX = false;
					spriteRenderer.flipY = false;
					Vector3 rot = spriteRenderer.transform.rotation.eulerAngles;
					rot.z = 90;
					spriteRenderer.transform.rotation = Quaternion.Euler (rot);
				} else if (rightIsSameOwner && bottomIsSameOwner) {
					// Bottom-right uses both flips for the corner, mirroring the top-left art into
					// the opposite quadrant.
					bool thisIsSameOwner = IsSameOwner (LinkSense.BOTTOM_RIGHT);

					if (thisIsSameOwner) {
						spriteRenderer.sprite = normal;
						spriteRenderer.flipX = false;
						spriteRenderer.flipY = false;
						spriteRenderer.transform.rotation = Quaternion.identity;
					} else {
						spriteRenderer.sprite = corner;
						spriteRenderer.flipX = true;
						spriteRenderer.flipY = true;
						spriteRenderer.transform.rotation = Quaternion.identity;
					}
				}


				break;
			}
		}
	}

	/// <summary>
	/// Selects the quarter inside SetSlotSprite; the array element is passed separately.
	/// </summary>
	enum PieceSlot
	{
		TOPLEFT,
		TOPRIGHT,
		BOTTOMLEFT,
		BOTTOMRIGHT
	}
}
