using UnityEngine;

/// <summary>
/// Copies the active state of the sibling tile's model onto this object.
/// </summary>
public class ImitateTileModelTransformActivity : MonoBehaviour {

	GameObject objectToImitate;

	void Start () {
		// includeInactive is true so the tile is found even while it is hidden.
		objectToImitate = transform.parent.GetComponentInChildren<AbstractTile>(true).tileModelTransform.gameObject;
	}
	
	void Update () {
		if(objectToImitate == null || gameObject == null)
			return;

		if(objectToImitate.activeSelf && !gameObject.activeSelf)
		{
			gameObject.SetActive(true);
			return;
		}
		else if(!objectToImitate.activeSelf && gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			return;
		}
	}
}
