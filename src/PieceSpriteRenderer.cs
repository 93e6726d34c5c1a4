/*
 * Holds one SpriteRenderer, taken from this GameObject at init when none is assigned.
 */
using UnityEngine;

public class PieceSpriteRenderer : PieceRenderer {

	public SpriteRenderer spriteRenderer;

	public override void InitComponent() {
		if(spriteRenderer == null)
		Reset();
	}

	/// <summary>
	/// Unity also calls Reset in the editor when the component is added or reset.
	/// </summary>
	void Reset(){
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
}
