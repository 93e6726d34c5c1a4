/*
 * Base for piece renderers; each subclass supplies its own InitComponent setup.
 */
using UnityEngine;

public abstract class PieceRenderer : MonoBehaviour {

	public abstract void InitComponent();
	}
