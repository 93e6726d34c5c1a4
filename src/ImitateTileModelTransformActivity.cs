using UnityEngine;

/// <summary>
/// Mirrors the active state of the sibling tile's model in the visibility of this object.
/// </summary>
public class ImitateTileModelTransformActivity : MonoBehaviour {

	GameObject objectToImitate;
	bool shown = true;

	void Start () {
		// includeInactive is true so the tile is found even while it is hidden.
		objectToImitate = transform.parent.GetComponentInChildren<AbstractTile>(true).tileModelTransform.gameObject;
	}
	
	void Update () {
		if(objectToImitate == null || gameObject == null)
			return;

		if(objectToImitate.activeSelf && !shown)
		{
			SetShown(true);
			return;
		}
		else if(!objectToImitate.activeSelf && shown)
		{
			SetShown(false);
			return;
		}
	}

	private void SetShown(bool value) {
		shown = value;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = value;
	}
}
