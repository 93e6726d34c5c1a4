/*
 * A blocker tile that sets up its renderer once its graphics have loaded, then passes hits and
 * regeneration to that renderer. Initialization starts a coroutine that checks AreGraphicsLoaded
 * once per frame, then resets the renderer's rotation and hands it the layer and regen settings.
 * Regeneration waits until a renderer component exists before asking it to regenerate.
 */
using UnityEngine;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

public class MetalBlockerTile : BlockerTile
{
	public override void InitComponent ()
	{
		base.InitComponent ();

		StartCoroutine (GetRenderer());
	}

	private System.Collections.IEnumerator GetRenderer ()
	{
		while(!tileGraphicController.AreGraphicsLoaded) {
			yield return null;
		}

		tileGraphicController.GetRendererComponent ().transform.localEulerAngles = Vector3.zero;
		tileGraphicController.GetRendererComponent ().Init (NumLayers, canStopRegen, finishRegenAt, this);
	}

	public override void HittingTile ()
	{
		base.HittingTile ();

		TileSpriteRenderer renderer = tileGraphicController.GetRendererComponent ();
		if (renderer != null) {
			if (renderer is AbstractBlockerRenderer) {
				((AbstractBlockerRenderer)renderer).HitBlocker ();	
			}
		}
	}

	public override void RegenTile ()
	{
		base.RegenTile ();

		if (isRegenerating) {
			StartCoroutine (DoWhenGraphicsAvailable (this, () => {
				((AbstractBlockerRenderer)tileGraphicController.GetRendererComponent ()).RegenBlocker ();
				// Cleared only after the renderer call runs, so isRegenerating stays true for the
				// whole wait.
				isRegenerating = false;
			}));
		}
	}

	protected System.Collections.IEnumerator DoWhenGraphicsAvailable (AbstractTile tile, System.Action action)
	{
		yield return new WaitWhile(() => tile.tileGraphicController.GetRendererComponent() == null);
		action.Invoke ();
	}
}
